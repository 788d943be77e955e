/*
 * Lays out copies of a UIGridItem template in a grid, one per entry of a data list, filling rows
 * of Column items left to right and growing downward. SetData only stores the list and marks it
 * dirty. The rebuild runs on the next Update when AutoUpdate is set, or through ManualUpdate or
 * Refresh. It always goes in the order _ApplyDatas, _Layout, _UpdateActive, because _UpdateActive
 * reads the Row, Col and ContentLength that _Layout writes. Scrolling the attached area reruns
 * only the visibility pass, which activates items in or near the visible window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GridLayout : MonoBehaviour {
	public int		Column;
	public Vector2	ItemSize;
	public Vector2	Gap;
	public Vector2	Offset;
	/// <summary>
	/// Distance between the origins of neighbouring items, ItemSize plus Gap, computed once in
	/// Awake.
	/// </summary>
	private Vector2	ItemStride;

	public UIGridItem Template;

	public tk2dUIScrollableArea ScrollableArea;
	/// <summary>
	/// When set, _Layout leaves the scroll area's ContentLength untouched.
	/// </summary>
	public bool SharedScrollableArea;
	public event System.Action<UIGridItem> OnItemClick;

	private List<UIGridItem> _items = new List<UIGridItem>();
	private List<IGridDataHolder> _datas = new List<IGridDataHolder>();
	private Vector2 _AreaSize = new Vector2();

	private bool _dataDirty;

	/// <summary>
	/// The scroll axis is read once in Awake, so later changes to the area's axes are not seen.
	/// </summary>
	private tk2dUIScrollableArea.Axes _axes;

	public bool AutoUpdate = true;
	
	public bool DoTest = true;

	void Awake(){
		// Column must be nonzero because _Layout and _UpdateActive divide by it; here a zero is
		// only logged.
		if(Column == 0){
			myDebug.LogError("GridController::Awake Column or Row cannot be 0");
		}

		ItemStride = ItemSize + Gap;

		if(ScrollableArea != null){
			_axes = ScrollableArea.scrollAxes;
		}
	}
	
	void Start () {
		// With DoTest, the grid is filled with null entries, roughly 7 to 12 rows' worth.
		if(DoTest){
			_datas = new List<IGridDataHolder>();
			for(int i = 0; i < UnityEngine.Random.Range(Column*7, Column*12); ++i){
				_datas.Add(null);
			}

			SetData(_datas);
		}
	}

	void Update () {
		if(_dataDirty && AutoUpdate){
			ManualUpdate();
		}
	}

	/// <summary>
	/// Rebuilds unconditionally, unlike ManualUpdate, which acts only when the data is dirty and
	/// reports whether it did.
	/// </summary>
	public void Refresh(){
		_ApplyDatas();
		_Layout();
		_UpdateActive();

		_dataDirty = false;
	}

	public bool ManualUpdate(){
		if(_dataDirty){
			_dataDirty = false;
			
			_ApplyDatas();
			_Layout();
			_UpdateActive();

			return true;
		}else{
			return false;
		}
	}

	/// <summary>
	/// Matches the item list to _datas: surplus items are destroyed from the end, missing ones are
	/// created, and surviving ones are rebound. With 5 old items and 3 new entries, items 4 and 3
	/// are destroyed and 0 to 2 are rebound. With 3 old items and 5 new entries, items 3 and 4 are
	/// created and bound here, and 0 to 2 are rebound.
	/// </summary>
	private void _ApplyDatas(){
		int oldCount = _items.Count;
		int newCount = _datas.Count;
		int i=0;
		UIGridItem item;

		if(oldCount > newCount){
			for(i=oldCount-1; i >= newCount; --i){
				item = _items[i];
				_items.RemoveAt(i);
				Destroy(item.gameObject);
			}
		}

		if(newCount > oldCount){
			for(i=oldCount; i < newCount; ++i){
				item = Instantiate(Template) as UIGridItem;
				item.OnClick = OnGridItemClick;
				// Items are children of the grid, so the localPosition values set in _Layout are
				// relative to it.
				item.transform.parent = transform;
                item.Index = i;
				_items.Add(item);

                item.SetData(_datas[i]);
				item.transform.localScale = Vector3.one;
			}
		}


		// Only items that existed before this call need rebinding; new ones were bound when
		// created.
		int minCount = Mathf.Min(_items.Count, oldCount);
        for (i = 0; i < minCount; ++i)
        {
            item = _items[i];
            item.Index = i;
            item.SetData(_datas[i]);
        }
	}

	private void OnGridItemClick(UIGridItem item){
		if(OnItemClick != null){
			OnItemClick(item);
		}
	}


	private void _Layout(){
		int row = 0, col = 0;
		Vector3 pos = new Vector3();

		foreach(var item in _items){
            // Index / Column is integer division. With Column 4, ItemSize (100,50) and Gap
            // (10,10), the stride is (110,60), and index 6 lands in row 1, col 2 at (220, -60)
            // plus Offset.
            row = Mathf.FloorToInt((float)(item.Index / Column));
			col = item.Index % Column;
            item.Col = col;
            item.Row = row;
			pos.x = ItemStride.x * col + Offset.x;
			pos.y = -(ItemStride.y * row) + Offset.y;
			item.transform.localPosition = pos;
		}


		if(_items.Count > 0){
			// Width comes from the last item of the first row and height from the last item, each
			// plus half an item, so item pivots are treated as centred.
			UIGridItem item = _items[Mathf.Min(_items.Count-1, Column-1)];
			float w = Mathf.Abs(item.transform.localPosition.x) + ItemSize.x / 2.0f;
			item = _items[_items.Count-1];
			float h = Mathf.Abs(item.transform.localPosition.y) + ItemSize.y / 2.0f;
			_AreaSize.Set(w, h);
		}else{
			// With no items the area reduces to the offset alone; the clamp below keeps a negative
			// value out of ContentLength.
			_AreaSize.Set(Offset.x, -Offset.y);
		}



		if(!SharedScrollableArea && ScrollableArea != null){
			if(_items.Count > 0){
				if(_axes == tk2dUIScrollableArea.Axes.XAxis){
					ScrollableArea.ContentLength = _AreaSize.x;
				}else if(_axes == tk2dUIScrollableArea.Axes.YAxis){
					ScrollableArea.ContentLength = _AreaSize.y;
				}
			}else{
				if(_axes == tk2dUIScrollableArea.Axes.XAxis){
					ScrollableArea.ContentLength = Mathf.Max(0, _AreaSize.x);
				}else if(_axes == tk2dUIScrollableArea.Axes.YAxis){
					ScrollableArea.ContentLength = Mathf.Max(0, _AreaSize.y);
				}
			}
		}
	}


	/// <summary>
	/// begin is the content offset for the current scroll Value, which runs from 0 to 1; items
	/// outside a window starting there are deactivated.
	/// </summary>
	private void _UpdateActive(){
		if(ScrollableArea == null){
			return;
		}

		if(_axes == tk2dUIScrollableArea.Axes.XAxis){
			float begin = ScrollableArea.Value * (ScrollableArea.ContentLength - ScrollableArea.VisibleAreaLength);
			// endCol counts the visible columns rather than marking an end, so items from startCol
			// through startCol+endCol+1 stay active.
			int startCol = Mathf.FloorToInt((begin - Offset.x)/ItemStride.x);
			int endCol = Mathf.CeilToInt(ScrollableArea.VisibleAreaLength/ItemStride.x);
			int count = _items.Count;
			for(int i= 0; i < count; ++i){
				UIGridItem item = _items[i];

				if(item.Col < startCol){
					_SetActive(item, false);
				}else if(item.Col > endCol + startCol+1){
					_SetActive(item, false);
				}else{
					_SetActive(item, true);
				}
			}

		}else{
			float begin = ScrollableArea.Value * (ScrollableArea.ContentLength - ScrollableArea.VisibleAreaLength);
			// startRow and endRow hold item indices, not rows. For example, stride.y 60, visible
			// length 300, Column 4, begin 130 and Offset.y 0 give startRow 8 and endRow 36, so
			// indices 8 to 39 stay active.
			int startRow = Mathf.FloorToInt((begin + Offset.y)/ItemStride.y) * Column;
			int endRow = (Mathf.FloorToInt(ScrollableArea.VisibleAreaLength/ItemStride.y) + 2) * Column + startRow;
			int count = _items.Count;
			for(int i= 0; i < count; ++i){
				UIGridItem item = _items[i];

				if(item.Index < startRow){
					_SetActive(item, false);
				}else if(item.Index >= endRow + Column){
					_SetActive(item, false);
				}else{
					_SetActive(item, true);
				}
			}
		}
	}
	
	private void _SetActive(UIGridItem item, bool value){
	    item.SetItemActivated(value);
	}



	void OnEnable(){
		if(ScrollableArea != null){
			// Subscribed only while enabled, so a disabled grid ignores scrolling.
			ScrollableArea.OnScroll += _OnScroll;
		}
	}

	void OnDisable(){
		if(ScrollableArea != null){
			ScrollableArea.OnScroll -= _OnScroll;
		}
	}

	private void _OnScroll(tk2dUIScrollableArea scrollableArea){
		_UpdateActive();
	}

	/// <summary>
	/// The list is kept by reference, not copied, so the caller's edits before the rebuild are
	/// picked up, and Clear empties this same list.
	/// </summary>
	public void SetData(List<IGridDataHolder> datas){
		_dataDirty = true;

		_datas = datas;
	}

    public UIGridItem GetItem(int index)
    {
        // An index at or past Count gives null.
        if (index < _items.Count)
            return _items[index];
        return null;
    }

    public List<UIGridItem> Items
    {
        get { return _items; }
    }

	public Vector2 AreaSize{
		get{ return _AreaSize; }
	}

	/// <summary>
	/// Destroys every item and empties the stored data list, but leaves ContentLength and the dirty
	/// flag as they were.
	/// </summary>
	public void Clear(){
		int count = _items.Count;
		
		for(int i=count-1; i >= 0; --i){
			UIGridItem item = _items[i];
			Destroy(item.gameObject);
		}
		
		_items.Clear();
		_AreaSize.Set(0, 0);
		_datas.Clear();
	}
}
