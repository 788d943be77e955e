/*
 * Popup that steps through the hero manager's skill-unlock queue. Activation shows the first
 * entry, each press anywhere dequeues the next one, and the popup closes once the queue is empty.
 */
using UnityEngine;

public class UIHeroSkillUnlock : UIPopBase
{
	public UIHeroSkillUnlockItem UnlockItem;
	
	protected override void _OnActived ()
	{
		base._OnActived ();
		
		tk2dUIManager.Instance.OnAnyPress += OnAnyPress;
		OnAnyPress();
	}
	
	void OnAnyPress()
	{
		HeroSkillUnlockData data = null;
		if(mySingleton<MyHeroManager>.Instance.SkillUnlockDataList.Count > 0)
		{
			data = mySingleton<MyHeroManager>.Instance.SkillUnlockDataList.Dequeue();
			UnlockItem.SetData(data);
		}
		else
		{
			Close();
		}
	}

	protected override void _OnDeactived ()
	{
		base._OnDeactived ();
		
		tk2dUIManager.Instance.OnAnyPress -= OnAnyPress;
	}
	
	public override void Dispose ()
	{
		base.Dispose ();
		
		tk2dUIManager.Instance.OnAnyPress -= OnAnyPress;
	}
	
	/// <summary>
	/// Left empty, so a mask click does nothing and only OnAnyPress moves through the queue.
	/// </summary>
	protected override void _OnMaskClick ()
	{
	}

}
