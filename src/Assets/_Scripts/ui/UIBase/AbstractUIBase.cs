/*
 * ActiveUI and DeactiveUI set the activation flag before calling their hooks, so overrides already
 * see the new IsActived value; Dispose clears the flag without calling _OnDeactived.
 */
using UnityEngine;

public abstract class AbstractUIBase : AbstractDisplayBase {

	protected bool _isActived = false;

	public bool IsActived{get{return _isActived;}}


	public virtual void Dispose()
	{
		_isActived = false;
	}
	
	protected virtual void _OnActived(){}
	protected virtual void _OnDeactived(){}

	public void ActiveUI()
	{
		_isActived = true;
		_OnActived();
	}
	
	public void DeactiveUI()
	{
		_isActived = false;
		_OnDeactived();
	}
}
