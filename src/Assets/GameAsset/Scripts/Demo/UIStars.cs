/*
 * Builds a row of star items under this object and shows a rating on them. SetValue and
 * SetValueWithoutAnimation only record the value and raise a change flag. Update first grows or
 * shrinks the item list to MaxValue, cloning Template and placing each star at Step times its
 * index. It then applies the flag by switching each star on or off.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStars : MonoBehaviour {
	public Vector2		Step;
	public UIStarItem	Template;
	public int			MaxStars;

	public int SortingLayerID;
	public int SortingOrder;
	public string SortingLayerName;

	public int MaxValue{
		get{ return _maxValue; }
		set{ 
			_maxValue = value;
			// Size spans the first to the last star position: Step (30,0) with MaxValue 5 gives
			// (120,0), and a MaxValue of 0 or 1 clamps to zero.
			_size.Set(Mathf.Max(0, Step.x * (_maxValue-1)), Mathf.Max(0, Step.y * (_maxValue-1)));
		}
	}

	private int			_maxValue;

	private bool		_animation;
	private int			_value;
	private int			_curValue;
	private bool		_changed;

	private readonly List<UIStarItem> _items = new List<UIStarItem>();

	private Vector2 _size = new Vector2();

	void Awake(){
		if(MaxValue == 0){
			MaxValue = (MaxStars > 0 ? MaxStars : 5);
		}
	}

	private void SetMyStar(){
		SetValue(5);
	}

	public void Update () {
		if(_items.Count != MaxValue){
			for(int i = 0; i < MaxValue; ++i){
				UIStarItem item;
				if(i < _items.Count){
					item = _items[i];
				}else{
					item = Instantiate(Template) as UIStarItem;
					item.transform.parent = transform;
					item.transform.localScale = Vector3.one;
					item.transform.localPosition = Vector3.zero;
					item.SetSorting(SortingLayerID, SortingOrder);
					_items.Add(item);
				}

				item.transform.localPosition = Step * i;
			}

			while(_items.Count > MaxValue){
				Destroy(_items[_items.Count-1].gameObject);
				_items.RemoveAt(_items.Count-1);
			}
		}

		if(_changed){
			_changed = false;
			for(int i = 0; i < MaxValue; ++i){
				UIStarItem item = _items[i];
				item.WithAnimation = _animation;
				if(i < _value){
					// Stars already lit before the change get no delay; rising from 2 to 4 gives
					// star 2 a delay of 0 and star 3 a delay of 0.2.
					item.Delay = Mathf.Max(0, (i-_curValue)*.2f);
					item.SetState(UIStarItemState.On);
				}else{
					item.SetState(UIStarItemState.Off);
				}
			}
		}
	}

	public int Value{
		get{ return _value; }
	}

	public void SetValue(int value){
		_curValue = _value;
		_value = value;
		_changed = true;

		// Only a rise sets the animation flag passed to each star.
		_animation = _curValue < _value;
	}

	public void SetValueWithoutAnimation(int value){
		_curValue = value;
		_value = value;
		_changed = true;

		_animation = false;
	}

	public Vector2 Size{
		get{ return _size; }
	}
}
