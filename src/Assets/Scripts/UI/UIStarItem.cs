/*
 * One star made of an on sprite and an off sprite. SetSorting layers them so the on sprite draws
 * above the off one. SetState swaps their visibility and, when WithAnimation is set, pops the on
 * sprite up from zero scale after Delay.
 */
using UnityEngine;
using Holoville.HOTween;

public class UIStarItem : MonoBehaviour {
	public tk2dSprite OnState;
	public tk2dSprite OffState;
	
	public bool WithAnimation;
	public float Delay;
	
	UIStarItemState _state;
	
	
	public void SetSorting(int sortingLayerId, int order)
	{
		if(OffState != null)
		{
			OffState.renderer.sortingLayerID = sortingLayerId;
			OffState.SortingOrder = order;
		}
		
		if(OnState != null)
		{
			OnState.renderer.sortingLayerID = sortingLayerId;
			OnState.SortingOrder = order + 1;
		}
	}
	
	public void SetState(UIStarItemState state)
	{
		// _state starts at the enum's default value, so a first call with that value changes
		// nothing.
		if(_state == state)
			return;
		
		_state = state;
		
		switch(_state)
		{
		case UIStarItemState.Off:
			if(OnState != null)
				OnState.gameObject.SetActive(false);
			
			if(OffState != null)
				OffState.gameObject.SetActive(true);
			break;
		case UIStarItemState.On:
			if(OnState != null)
				OnState.gameObject.SetActive(true);
			if(OffState != null)
				OffState.gameObject.SetActive(false);
			break;
		default:
			// Unknown states return before any scale change is made.
			return;
		}
		
		if(OnState != null)
		{
			if(WithAnimation)
			{
				// Any running tween on the sprite is killed first so it cannot overwrite the new
				// scale.
				if(HOTween.IsTweening(OnState.transform))
					HOTween.Kill(OnState.transform);
				
				OnState.transform.localScale = Vector3.zero;
				HOTween.To(OnState.transform, 
					0.25f, 
					new TweenParms().Prop("localScale", Vector3.one).Delay(Delay).Ease(EaseType.EaseOutBack)
				);
			}
			else
			{
				if(HOTween.IsTweening(OnState.transform))
					HOTween.Kill(OnState.transform);
				
				OnState.transform.localScale = Vector3.one;
			}
		}
	}
}
