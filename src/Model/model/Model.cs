/*
 * Base for the server-reply models: setData fills a model, Update applies it, and the delay fields
 * decide when it may run. ImmediatelyRun is true only when no delay remains and the immediate flag
 * is set. With the defaults, true and 0, it is true. UpdateDelayTime counts the delay down on each
 * call: 0.5 with 0.2 per frame gives 0.3, then 0.1, then -0.1, so it returns true on the third
 * call.
 */
using UnityEngine;
namespace model
{
	/// <summary>
	/// 基本set和调用.
	/// </summary>
	public abstract class Model
	{
		protected Model ()
		{

		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		public abstract bool Update ();

		protected bool _bImmediatelyRun = true;
		protected bool _bUseGlobalTime;
		protected float _fDelayTime;


		/// <summary>
		/// MemberwiseClone makes a shallow copy, so reference fields are shared with the original.
		/// </summary>
		public Model Copy ()
		{
			return (Model)this.MemberwiseClone ();
		}

		public bool ImmediatelyRun ()
		{
			if (_fDelayTime <= 0.0f && _bImmediatelyRun)
				return true;
			else
				return false;
		}

		public virtual void setData (byte[] pData)
		{
		}

		public virtual void setData (System.IO.MemoryStream stream)
		{
			
		}
		public bool UpdateDelayTime ()
		{
			// Takes the frame time from MySystemManager when _bUseGlobalTime is set, and from
			// Unity's Time.deltaTime otherwise.
			if(_bUseGlobalTime)
				_fDelayTime -= MySystemManager.Instance.DeltaTime;
			else
				_fDelayTime-=Time.deltaTime;
			  
			return _fDelayTime <= 0.0f;
		}

		public bool m_bCloseBox=true;
	}

}
