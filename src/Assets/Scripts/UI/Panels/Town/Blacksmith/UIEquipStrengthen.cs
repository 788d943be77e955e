/*
 * Runs the equipment strengthen tab: it lists the player's equipment, shows the selected piece's
 * attributes now and one strengthen level later, and sends single or one-key strengthen requests.
 * _SetUpdate rebuilds and sorts the list from the goods manager and reselects the current piece;
 * SetEquip builds a preview one level higher from the strengthen table, fills the cost texts and
 * calls SetProperties. When a server reply reaches SetEquipStrenthenResult, the piece is reloaded
 * by id, an effect plays on success and the content refreshes. _equipBefore and _equipAfter are
 * both null when nothing is selected.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using proto;
using Misc.Core.Signals;
public class UIEquipStrengthen : UISubBase
{
    public TextMesh Property_Desc;
    public TextMesh Property_Before;
    public TextMesh Property_After;
    public GameObject Arrow;
    public UIGoodsItem Equip; 
    public tk2dUIItem Button_Strength;
    public tk2dUIItem Button_Onekey;
    public TextMesh Cost_OneTime;
    public TextMesh Cost_OneKey;
    public GridLayout EquipList;
    public TextMesh EquipName;
    public TextMesh EquipLocation;
    public GameObject Container;
    public UIMoving EquipListPanel;
    public GameObject Available;
    public GameObject Unavailable;
    /// <summary>
    /// Grid data rebuilt by _SetUpdate; it holds only GoodsNode instances, which Comparar casts
    /// back.
    /// </summary>
    readonly List<IGridDataHolder> _list = new List<IGridDataHolder>();

    GoodsNode _equipBefore;
    /// <summary>
    /// Preview one strengthen level higher; null when nothing is selected or the table has no next
    /// level, and both buttons act only when it is set.
    /// </summary>
    GoodsNode _equipAfter;
    bool _buttonEnabled;
   
    UIEffect effect;

    /// <summary>
    /// Rich-text colour codes indexed by hero colour value; index 0 is empty.
    /// </summary>
    string[] _heroColors = new string[] { string.Empty, "ffffffff", "199409ff", "0a77a4ff", "990fb2ff", "e9640cff" };
    protected override void _Awake()
    {
        base._Awake();
        Button_Strength.OnClickUIItem += OnButtonClick;
        Button_Onekey.OnClickUIItem += OnButtonClick;
        EquipList.OnItemClick += OnEquipItemClick;
    }
    /// <summary>
    /// Clicks are ignored while this tab is hidden.
    /// </summary>
    void OnEquipItemClick(UIGridItem obj)
    {
        if (IsShow)
        {
            UIBlacksmithEquipItem item = obj as UIBlacksmithEquipItem;
            SetEquip(item.GoodsNode);
        }
    }
    protected override void _SetShow()
    {
        gameObject.SetActive(true);
        ActiveUI();
    }
    protected override void _SetHide()
    {
        gameObject.SetActive(false);
        DeactiveUI();
    }
    protected override void _OnActived()
    {
        base._OnActived();
        EquipListPanel.Show();
        EquipListPanel.MoveTo(EquipListPanel.OriginPosition);
        // Activation starts with no equipment selected and the list panel moved to its origin.
        SetEquip(null);
    }
    protected override void _OnDeactived()
    {
        base._OnDeactived();
        SetEquip(null);
        _list.Clear();
    }

    protected override void _SetUpdate()
    {
        _list.Clear();
        mySingleton<MyGoodsManager>.Instance.ForEach(AddEquips);
        _list.Sort(Comparar);

        EquipList.SetData(_list);
        // Reselects the previous piece so its cost and preview are recomputed from fresh data.
        SetEquip(_equipBefore);
    }
    /// <summary>
    /// Called by the goods manager's ForEach for each owned item.
    /// </summary>
    void AddEquips(GoodsNode node)
    {
        //装备并不是饰品
        if (node.Config.type == GoodsType.Equip && node.Config.subtype != (int)EquipType.Accessory && node.Config.subtype != (int)EquipType.Talisman)
        {
            _list.Add(node);
        }
    }
    /// <summary>
    /// Sort order, first to last: worn before unworn; among pieces worn by different heroes, higher
    /// hero level first; then higher colour; then higher TypeId. A colour 5 unworn piece sorts
    /// after every worn one.
    /// </summary>
    int Comparar(IGridDataHolder xx, IGridDataHolder yy)
    {
        GoodsNode x = xx as GoodsNode;
        GoodsNode y = yy as GoodsNode;

        int value = (y.LocateHero != null ? 2 : 1) - (x.LocateHero != null ? 2 : 1);
        if (value==0&&y.LocateHero != null&&x.LocateHero!=y.LocateHero)
        {
            value = y.LocateHero.heroData.level - x.LocateHero.heroData.level;
        }
        if (value == 0)
        {
            value = y.Config.color - x.Config.color;
        }
        if(value==0)
        {
            value = y.TypeId - x.TypeId;
        }
        return value;
    }

    /// <summary>
    /// Both buttons do nothing when no next strengthen level exists.
    /// </summary>
    void OnButtonClick(tk2dUIItem item)
    {
        if (_equipAfter != null)
        {
            // A single strengthen sends the id and the preview's Strengthen, the current level
            // plus one.
            if (item == Button_Strength)
            {
                //这里先强化一次
                mySingleton<MyNetManager>.Instance.goodsController.GoodsStrengthen(_equipAfter.Id, _equipAfter.Strengthen);
            }
            else if (item == Button_Onekey)
            {
                // When the current VIP config has stren_one_action 0 and a config for that
                // function is found, a box names that VIP level, offers the charge panel, and no
                // request is sent.
                VipConfig vipinfo = mySingleton<MyChargeManager>.Instance.GetVipConfig(mySingleton<PlayerInfo>.Instance.vip_level);
                VipConfig nextvipinfo = mySingleton<MyChargeManager>.Instance.GetVipConfigForFunc("stren_one_action", 1);
                if (vipinfo != null && vipinfo.stren_one_action == 0 && nextvipinfo!=null)
                {
                    mySingleton<MyUIManager>.Instance.ShowMessageBox(string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("charge_vip_tint"), mySingleton<MyLanguageManager>.Instance.GetSysText("vip_tint_stren_onkey"), nextvipinfo.level), UIMessageBoxType.OkCancel,
                        (type) =>
                        {
                            if (type == UIMessageBoxConfirmType.OK)
                            {
                                mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Charge);
                            }
                        });
                    return;
                }
                // One-key sends the player level, the same upper bound the one-key cost sum in
                // SetEquip uses.
                mySingleton<MyNetManager>.Instance.goodsController.GoodsStrengthen(_equipAfter.Id,mySingleton<PlayerInfo>.Instance.level);
            }
        }
    }

    public void SetEquip(GoodsNode equip)
    {
        // Null clears the preview and hides the details container; otherwise the preview and all
        // texts are rebuilt.
        _equipBefore = equip;
        
        if (_equipBefore == null)
        {
            _equipAfter = null;
     
            Container.SetActive(false);
            return;
        }
        Container.SetActive(true);
        _equipAfter = GetEquipAfterStrengthen(equip);
        //设置装备名称   
        EquipName.text = StringUtil.WarpWord(_equipBefore.Config.name, 18);
        if (_equipBefore.LocateHero == null)
        {
            EquipLocation.text = mySingleton<MyLanguageManager>.Instance.GetSysText("equip_unequipped");
        }
        else
        {
            // The wearer's name is coloured from _heroColors, so the hero colour value must be
            // within 0 to 5.
            EquipLocation.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("equip_equipped"), string.Format("<color=#{0}>{1}</color>", _heroColors[(int)_equipBefore.LocateHero.heroConfig.color], _equipBefore.LocateHero.heroConfig.name));
        }
        Equip.SetData(_equipBefore);
        if (_equipAfter != null)
        {
            // Cost of the next level, looked up at the preview's Strengthen.
            StrengthenNode nextStrengthenNode = mySingleton<MyAttributesManager>.Instance.GetStrengthenNode(_equipAfter.Config.subtype, _equipAfter.Config.color, _equipAfter.Strengthen);
            int myLevel=mySingleton<PlayerInfo>.Instance.level;
            
            Available.SetActive(true);
            Unavailable.SetActive(false);
          
            //强化花费
            int costCoin = nextStrengthenNode.coin;
            // Red when the player has fewer coins than the cost.
            Cost_OneTime.color = costCoin > mySingleton<PlayerInfo>.Instance.coin ? UnityEngine.Color.red : UnityEngine.Color.white;
            Cost_OneTime.text = costCoin.ToString();
            Cost_OneKey.color = UnityEngine.Color.white;
            //强化等级小于等于玩家等级时才进行一键强化
            if (_equipAfter.Strengthen <= myLevel)
            {
                //一键强化花费，需多次计算知道强化到等级最大
                for (int i = _equipAfter.Strengthen + 1; i <= myLevel; i++)
                {
                    // Adds each level's cost from current plus two up to the player level,
                    // stopping at the first level missing from the table; with strengthen 3 and
                    // player level 5 the total is cost(4) plus cost(5).
                    nextStrengthenNode = mySingleton<MyAttributesManager>.Instance.GetStrengthenNode(_equipAfter.Config.subtype, _equipAfter.Config.color, i);
                    if (nextStrengthenNode == null)
                    {
                        break;
                    }
                    costCoin += nextStrengthenNode.coin;
                }
                Cost_OneKey.color = costCoin > mySingleton<PlayerInfo>.Instance.coin ? UnityEngine.Color.red : UnityEngine.Color.white;
                Cost_OneKey.text = costCoin.ToString();
            }
            else
            {
                // When the preview level is already above the player level, one-key shows 0.
                Cost_OneKey.text = "0";
            }
        }
        else
        {
            Available.SetActive(false);
            Unavailable.SetActive(true);
        }
        SetProperties();
    }
    /// <summary>
    /// Builds one text line per nonzero attribute type, reading the before and after arrays by the
    /// same index; the description text gets name and current value, and the after text gets the
    /// preview value, green when it rises.
    /// </summary>
    void SetProperties()
    {
        string attr = string.Empty;
        string valueBefore = string.Empty;
        string valueAfter = string.Empty;
        int[] attrTypes = _equipBefore.FinalAttrs.attr_type;
        int[] attrValues = _equipBefore.FinalAttrs.attr_value;
        int[] attrValuesAfter = null;
        if(_equipAfter!=null)
        {
            attrValuesAfter = _equipAfter.FinalAttrs.attr_value;
        }
        int length = attrTypes.Length;
        for (int i = 0; i < length; ++i)
        {
            int type = attrTypes[i];
            // Type 0 marks an empty slot and produces no line.
            if (type == 0)
            {
                continue;
            }
            int value = attrValues[i];
            if (string.IsNullOrEmpty(attr))
            {
                attr = mySingleton<MyAttributesManager>.Instance.DescribeAttribute(type) + ":" + string.Format("<color=#ffffffff>{0}</color>", mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(type, value));
                valueBefore = mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(type, value);
                if (attrValuesAfter != null)
                {
                    if (attrValuesAfter[i] > value)
                    {
                        valueAfter = "<color=#1d7506ff>" + mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(type, attrValuesAfter[i]) + "</color>";
                    }
                    else
                    {
                        valueAfter = mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(type, attrValuesAfter[i]);
                    }
                }
            }
            else
            {
                attr += "\n" + mySingleton<MyAttributesManager>.Instance.DescribeAttribute(type) + ":"+string.Format("<color=#ffffffff>{0}</color>",mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(type, value));
                valueBefore += "\n" + mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(type, value);
                if (attrValuesAfter != null)
                {
                    if (attrValuesAfter[i] > value)
                    {
                        valueAfter += "\n<color=#1d7506ff>" + mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(type, attrValuesAfter[i])+"</color>";
                    }
                    else
                    {
                        valueAfter += "\n" + mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(type, attrValuesAfter[i]);
                    }
                }
            }
        }
        Property_Desc.text = attr;
        Property_Before.text = string.Empty;
        Property_After.text = valueAfter;
        if (_equipAfter != null)
        {
            Property_After.gameObject.SetActive(true);
            // Moves the arrow down by half the rendered height of the before-value text, keeping
            // its x and z.
            Arrow.transform.localPosition = new Vector3(Arrow.transform.localPosition.x, -Property_Before.renderer.bounds.size.y / 2, Arrow.transform.localPosition.z);
        }
        else
        {
            Property_After.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Returns null when the table has no next level; Strengthen is incremented on the result of
    /// Clone(), not on equip itself.
    /// </summary>
    GoodsNode GetEquipAfterStrengthen(GoodsNode equip)
    {
        StrengthenNode nextStrengthenNode = mySingleton<MyAttributesManager>.Instance.GetStrengthenNode(equip.Config.subtype, equip.Config.color, equip.Strengthen + 1);
        if (nextStrengthenNode == null)
        {
            return null;
        }
        //克隆一个装备实例并进行强化
        GoodsNode newEquip = equip.Clone();
        newEquip.Strengthen += 1;
        Debug.Log(equip.Config.subtype + " " + equip.Config.color + " " + (equip.Strengthen + 1) + " " + nextStrengthenNode.coin);
        return newEquip;
    }
    
    public void SetEquipStrenthenResult(m_goods_strengthen_toc message)
    {
        // Reloads by the selected id so the display reflects the manager's updated node.
        GoodsNode currentEquip = mySingleton<MyGoodsManager>.Instance.Get(_equipBefore.Id);
        //这里刷新到强化后的装备信息

        SetEquip(currentEquip);
        //强化成功时播放UI
        if (message.result == 1)
        {
            // A previous effect is destroyed first so only one plays at a time.
            if (effect != null)
            {
                effect.Destroy();
                effect = null;
            }
            effect = UIFactory.Instance.CreateUIEffect(UIEffectType.equip_strengthen);
            effect.Play(Equip.transform, new Vector3(0f, 0f, 0f));
        }
        //再更新ui
        UpdateContent();
    }
}
