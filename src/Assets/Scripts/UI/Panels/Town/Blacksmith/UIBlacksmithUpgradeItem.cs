/*
 * Shows one upgrade material in a grid cell and lets the player change how many of it are used:
 * tapping the item adds one, tapping its remove button takes one away, and holding either repeats
 * the step. UsedCount lives on the data given to DoSetData and stays between 0 and the goods'
 * Number; each change refreshes the count text and raises the grid's OnClick so the owner can
 * react. Adding happens only while UIEquipUpgrade.Instance exists and reports MaterialAddable.
 */
using UnityEngine;

public class UIBlacksmithUpgradeItem : UIGridItem
{
    public GameObject CornerMask;
    public tk2dSprite FragmentTag; 
    public tk2dSprite Icon;
    public tk2dSprite Color;
    public tk2dTextMesh Count;
    public tk2dUIItem UIItem;
    public tk2dUIItem ButtonUIItem;
    public UIStars Stars;
    public tk2dTextMesh Strengthen;
    UIBlacksmithUpgradeData _goods;
    string _colorPrefix;
    /// <summary>
    /// Item currently held down, or null; drives the repeat in FixedUpdate.
    /// </summary>
    tk2dUIItem _currentDownItem;
    /// <summary>
    /// FixedUpdate ticks left before the next repeated step.
    /// </summary>
    int _updateCount;
    Vector3 _mouseDown;
    void Awake()
    {
        UIItem.OnDownUIItem += OnUIItemDown;
        UIItem.OnUp += OnUIItemUp;
        UIItem.OnClickUIItem += OnUIItemClick;

        ButtonUIItem.OnDownUIItem += OnUIItemDown;
        ButtonUIItem.OnUp += OnUIItemUp;
        ButtonUIItem.OnClickUIItem += OnUIItemClick;
    }
    /// <summary>
    /// Hold to repeat: a press sets the count to 20, so the first repeat comes on the 21st tick;
    /// each repeat resets it to 6, giving one step every 7th tick after that.
    /// </summary>
    void FixedUpdate()
    {
        if (_currentDownItem != null)
        {
            if (_updateCount > 0)
            {
                _updateCount--;
                return;
            }
            _updateCount = 6;
            if (_currentDownItem == UIItem)
            {
                OnGoodsClick();
            }
            else
            {
                OnRemoveClick();
            }
        }
    }
    void OnUIItemDown(tk2dUIItem item)
    {
        _currentDownItem = item;
        _updateCount = 20;
        _mouseDown = Input.mousePosition;
    }
    void OnUIItemUp()
    { 
        if (_currentDownItem == UIItem)
        {
        }
        else
        {
        }
        // Releasing stops the repeat for both items.
        _currentDownItem = null;
    }
    /// <summary>
    /// A click on the item also clears _currentDownItem so the repeat stops; a click on the remove
    /// button leaves that to OnUIItemUp.
    /// </summary>
    void OnUIItemClick(tk2dUIItem uiitem)
    {
        if (uiitem == UIItem)
        {
            OnGoodsClick();
            _currentDownItem = null;
        }
        else
        {
            OnRemoveClick();
        }  
    }
    protected override void DoSetData(IGridDataHolder data)
    {
        _goods = data as UIBlacksmithUpgradeData;
        if (_goods == null)
        {
            return;
        }
        // Fragments and soul stones use the fragment frame and show the corner mask; other goods
        // use the equip frame with the mask hidden.
        if (_goods.Goods.Config.type == GoodsType.Fragments)
        {   
            _colorPrefix = "fragment_frame_";
            if (FragmentTag != null)
            {
                FragmentTag. SetSprite("fragment_tag");
            }
            if (CornerMask != null)
            {
                CornerMask.gameObject.SetActive(true);
            }
        }
        else if (_goods.Goods.Config.type == GoodsType.SoulStones)
        {
            if (FragmentTag != null)
            {
                FragmentTag.SetSprite("equip_soulstone_tag");
            }
            _colorPrefix = "fragment_frame_";
            if (CornerMask != null)
            {
                CornerMask.gameObject.SetActive(true);
            }
        }
        else
        {
            _colorPrefix = "equip_frame_";
            if (CornerMask != null)
            {
                CornerMask.gameObject.SetActive(false);
            }
        }
        // The frame sprite name ends in the colour number, e.g. colour 3 on equipment gives
        // "equip_frame_3".
        Color.SetSprite(_colorPrefix+(ushort)_goods.Goods.Config.color);
        if(_goods.Goods.Config.type==GoodsType.SoulStones)
        {
            // Soul stones take their icon from the hero head atlas at 0.77 scale; other goods use
            // the goods atlas with an "Item" prefix at normal scale.
            Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(),""+_goods.Goods.Config.icon);
            Icon.transform.localScale = new Vector3(0.77f, 0.77f, 1f);
        }
        else
        {
            Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetGoodsAtlas(), "Item" + _goods.Goods.Config.icon);
            Icon.transform.localScale = Vector3.one;
        }
        if (Stars != null)
        {
            // Stars show only for equipment above one star, with Star minus 1 filled, so Star 3
            // shows 2.
            Stars.gameObject.SetActive(_goods.Goods.Config.type == GoodsType.Equip&&_goods.Goods.Star>1);
            Stars.SetValueWithoutAnimation(_goods.Goods.Star-1);
        }
        if (Strengthen != null)
        {
            Strengthen.text = _goods.Goods.Config.type == GoodsType.Equip ? "+"+_goods.Goods.Strengthen : string.Empty;
        }
        SetCount();
    }
    public UIBlacksmithUpgradeData GoodsData
    {
        get { return _goods; }
    }
    void SetCount()
    {

        if (Count != null)
        {
            // Shows used over owned, e.g. 2/5; the remove button is visible only while at least
            // one is used.
            Count.text = _goods.UsedCount + "/" + _goods.Goods.Number;
            ButtonUIItem.gameObject.SetActive(_goods.UsedCount>0);
        }
    }
    void OnRemoveClick()
    {
        // Clamped at 0, so holding remove past zero keeps 0 yet still raises OnClick each step.
        _goods.UsedCount = Mathf.Max(0,_goods.UsedCount - 1);
        SetCount();
        if (OnClick != null)
        {
            OnClick(this);
        }
    }
    void OnGoodsClick()
    {
        if (UIEquipUpgrade.Instance != null && UIEquipUpgrade.Instance.MaterialAddable)
        {
            // Clamped to the owned Number, so with Number 5 and UsedCount 5 it stays 5.
            _goods.UsedCount = Mathf.Min(_goods.Goods.Number, _goods.UsedCount + 1);
            SetCount();
            if (OnClick != null)
            {
                OnClick(this);
            }
        }
    }
}
