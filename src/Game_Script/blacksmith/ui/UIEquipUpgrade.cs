/*
 * Runs the equipment star-upgrade screen. The player picks an equipment item from a sorted list,
 * then picks materials whose summed experience previews the resulting star, coin cost and
 * attribute changes, and can then send an upgrade request to the server. SetEquip is the hub: with
 * null it hides the upgrade container and slides the equipment list back in. With an item it
 * clones the item into _equipAfter, works out the experience ceiling and rebuilds the materials,
 * then SetUpgradeProgress and SetProperties refresh the preview from the shared _goodsUsed list.
 * Update animates the progress bar star by star toward that preview, and a server reply comes back
 * in through SetEquipUpgradeResult.
 */
using System.Collections.Generic;
using UnityEngine;
using proto;

public class UIEquipUpgrade : UISubBase {
    /// <summary>
    /// Set when the panel activates and cleared when it deactivates, so it is non-null only while
    /// the panel is active.
    /// </summary>
    public static UIEquipUpgrade Instance;
    public UIStars Stars;
    public TextMesh Property_Desc, Property_Before, Property_After;
    public UIGoodsItem EquipIcon;
    public TextMesh EquipName;
    public GridLayout Materials;
    public tk2dUIProgressBar Progress;
    public tk2dTextMesh ProgressText;
    public TextMesh CostText;
    public tk2dUIItem ButtonUpgrade;
    public GameObject Container;
    public GridLayout EquipList;
    public UIMoving EquipListPanel, MaterialListPanel;
    public tk2dUIItem ButtonCancel;
    public GameObject Arrow;
    public TextMesh EquipLocation;
    /// <summary>
    /// The selected item as owned; _equipAfter is a clone whose Star is raised to preview the
    /// result, and it is null whenever nothing is selected, which also stops Update.
    /// </summary>
    private GoodsNode _equipBefore;
    private GoodsNode _equipAfter;
    private int _expAdded;
    /// <summary>
    /// _expTotal is the banked exp plus the material exp; _expAddable is the exp still needed to
    /// reach the highest configured star, read by MaterialAddable.
    /// </summary>
    private int _expTotal, _expAddable;
    private float _progress;
    private int _cost;
    /// <summary>
    /// Star and bar fraction the progress animation currently shows; Update moves them toward
    /// _equipAfter.Star and _progress.
    /// </summary>
    private int _effectStar;
    private float _effectProgress;
    /// <summary>
    /// Highest star that has an upgrade config for the selected item's color, found in SetEquip; 5
    /// until an item is chosen.
    /// </summary>
    private int _starMax;
    private UIEffect effect;

    private readonly List<IGridDataHolder> _data = new List<IGridDataHolder>();
    /// <summary>
    /// Material entries the player has clicked; only entries with UsedCount above zero add exp or
    /// go into the request.
    /// </summary>
    private readonly List<UIBlacksmithUpgradeData> _goodsUsed = new List<UIBlacksmithUpgradeData>();
    private readonly List<IGridDataHolder> _list = new List<IGridDataHolder>();
    /// <summary>
    /// Hex RGBA colors indexed by the hero config's color value, used to tint the hero name in the
    /// location text; index 0 is an empty string.
    /// </summary>
    private string[] _heroColors = new string[]{"",  "ffffffff", "199409ff", "0a77a4ff", "990fb2ff", "e9640cff"};

    protected override void _Awake() {
        base._Awake();
        // Plays a fill from 0 to 5 stars once at startup; SetEquip later resets the maximum for
        // each item.
        _starMax = Stars.MaxValue = 5;
        Stars.SetValueWithoutAnimation(0);
        Stars.SetValue(5);
        Materials.OnItemClick += OnMaterialClick;
        ButtonUpgrade.OnClick += OnButtonClick;
        EquipList.OnItemClick += OnEquipItemClick;
        ButtonCancel.OnClick += OnCancelClick;
    }

    private void OnCancelClick() {
        SetEquip(null);
    }

    private void OnEquipItemClick(UIGridItem obj) {
        if (IsShow) {
            var item = obj as UIBlacksmithEquipItem;
            SetEquip(item.GoodsNode);
        }
    }

    protected override void _SetShow() {
        gameObject.SetActive(true);
        ActiveUI();
    }

    protected override void _SetHide() {
        gameObject.SetActive(false);
        DeactiveUI();
    }

    protected override void _OnActived() {
        base._OnActived();
        EquipListPanel.Show();
        EquipListPanel.MoveTo(EquipListPanel.OriginPosition, null);
        MaterialListPanel.Hide();
        MaterialListPanel.transform.localPosition = new Vector3(MaterialListPanel.OriginPosition.x + 1000, MaterialListPanel.OriginPosition.y);
        // Starts with nothing selected, which shows the equipment list and leaves the material
        // panel off screen.
        SetEquip(null);
        Instance = this;
    }

    protected override void _OnDeactived() {
        base._OnDeactived();
        Instance = null;
    }

    public void SetEquip(GoodsNode equip) {
        SetEquip(equip, false);
    }

    /// <summary>
    /// The animation flag only decides whether the star-up effect is spawned on the icon; the stars
    /// are reset without animation in both branches.
    /// </summary>
    public void SetEquip(GoodsNode equip, bool animation) {
        _equipBefore = equip;
        if (_equipBefore == null) {
            _equipAfter = null;
            Container.SetActive(false);
            // The material panel slides 1000 units right of its origin and hides when the move
            // ends.
            if (MaterialListPanel.IsShow) {
                var p = MaterialListPanel.OriginPosition;
                p.x += 1000;
                MaterialListPanel.MoveTo(p, MaterialListPanel.Hide);
            }
            if (!EquipListPanel.IsShow) {
                EquipListPanel.Show();
                EquipListPanel.MoveTo(EquipListPanel.OriginPosition, null);
            }
            ButtonCancel.gameObject.SetActive(false);
            return;
        }
        ButtonCancel.gameObject.SetActive(true);
        Container.SetActive(true);
        // Working on a clone leaves the owned item untouched while the preview raises the clone's
        // star.
        _equipAfter = _equipBefore.Clone();
        EquipIcon.SetData(_equipBefore);
        EquipName.text = StringUtil.WarpWord(_equipBefore.Config.name, 18);
        if (_equipBefore.LocateHero == null) {
            EquipLocation.text = mySingleton<MyLanguageManager>.Instance.GetSysText("equip_unequipped");
        } else {
            EquipLocation.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("equip_equipped"), string.Format("<color=#{0}>{1}</color>", _heroColors[(int)_equipBefore.LocateHero.heroConfig.color], _equipBefore.LocateHero.heroConfig.name));
        }

        _expAddable = 0;
        // Sums config.num for every star above the current one until no config is returned.
        // Example: at star 2, with configs for stars 3, 4 and 5 needing 100, 200 and 300, the loop
        // adds 600 and stops at s = 6, so _starMax becomes 5.
        var s = _equipBefore.Star + 1;
        _effectStar = _equipBefore.Star;
        GoodsUpgradeConfig config;

        while ((config = mySingleton<MyAttributesManager>.Instance.GetGoodsUpgradeConfig(_equipBefore.Config.color, s)) != null) {
            _expAddable += config.num;
            s++;
        }
        _starMax = s - 1;

        // Subtracting the exp already banked toward the next star gives the exp still needed to
        // max out; with 40 banked in the example above, that is 560.
        _expAddable -= _equipBefore.Exp;
        EquipName.text = StringUtil.WarpWord(_equipBefore.Config.name, 18);
        config = mySingleton<MyAttributesManager>.Instance.GetGoodsUpgradeConfig(_equipBefore.Config.color, _equipBefore.Star + 1);
        // Fraction of the next star already filled; 1 when the item is at its highest configured
        // star.
        _effectProgress = config == null ? 1f : (float)_equipBefore.Exp / config.num;

        // The star widget shows an item's stars as Star - 1 throughout, so its maximum is also one
        // below _starMax.
        Stars.MaxValue = _starMax - 1;
        Progress.Value = _effectProgress;

        if (animation) {
            Stars.SetValueWithoutAnimation(_equipBefore.Star - 1);
            if (effect != null) {
                effect.Destroy();
                effect = null;
            }
            effect = UIFactory.Instance.CreateUIEffect(UIEffectType.equip_starup);
            effect.Play(EquipIcon.transform, new Vector3(0, 0, 0));
        } else {
            Stars.SetValueWithoutAnimation(_equipBefore.Star - 1);
        }
        // Order matters: SetUpgradeMaterials clears _goodsUsed before SetUpgradeProgress sums it,
        // and SetProperties compares against the star that SetUpgradeProgress just set on the
        // clone.
        SetUpgradeMaterials();
        SetUpgradeProgress();
        SetProperties();
        // The material panel slides in from 1000 units to the right while the equipment list
        // slides out the same way.
        if (!MaterialListPanel.IsShow) {
            var p = MaterialListPanel.OriginPosition;
            MaterialListPanel.Show();
            MaterialListPanel.transform.localPosition = new Vector3(MaterialListPanel.OriginPosition.x + 1000, MaterialListPanel.OriginPosition.y, 0);
            MaterialListPanel.MoveTo(p, null);
        }
        if (EquipListPanel.IsShow) {
            var p = new Vector3(EquipListPanel.OriginPosition.x + 1000, EquipListPanel.OriginPosition.y, 0);
            EquipListPanel.MoveTo(p, EquipListPanel.Hide);
        }
    }

    /// <summary>
    /// Rebuilds the equipment list from all owned goods on each update.
    /// </summary>
    protected override void _SetUpdate() {
        _list.Clear();
        mySingleton<MyGoodsManager>.Instance.ForEach(AddEquips);
        _list.Sort(Comparar);
        EquipList.SetData(_list);
    }

    private void AddEquips(GoodsNode node) {
        // Subtypes 14 and 15 are left out here and from the material list alike.
        if (node.Config.type == GoodsType.Equip && node.Config.subtype != 15 && node.Config.subtype != 14) {
            _list.Add(node);
        }
    }

    /// <summary>
    /// Sorts in descending order by returning y minus x. Equipped items come first; items on
    /// different heroes are ordered by higher hero level; then higher color, then higher TypeId.
    /// </summary>
    private int Comparar(IGridDataHolder xx, IGridDataHolder yy) {
        var x = xx as GoodsNode;
        var y = yy as GoodsNode;
        var r = (y.LocateHero != null ? 2 : 1) - (x.LocateHero != null ? 2 : 1);
        if (r == 0 && y.LocateHero != null) {
            if (x.LocateHero != y.LocateHero) {
                r = y.LocateHero.heroData.level - x.LocateHero.heroData.level;
            }
        }
        if (r == 0) {
            r = (int)y.Config.color - (int)x.Config.color;
        }
        if (r == 0) {
            r = y.TypeId - x.TypeId;
        }
        return r;
    }

    private void OnButtonClick() {
        if (_goodsUsed.Count == 0) {
            return;
        }
        // The selection is cleared before the checks below, so a request that shows a tint message
        // also drops the picked materials.
        if (_equipBefore == null) {
            return;
        }
        var req = new m_goods_upgrade_star_tos();
        req.goods_id = _equipBefore.Id;
        foreach (var item in _goodsUsed) {
            if (item.UsedCount > 0) {
                req.goods_list.Add(new p_goods_list() { goods_id = item.Goods.Id, num = item.UsedCount });
            }
        }
        _goodsUsed.Clear();
        // An id of 0 counts as an invalid item and an empty list as no material; each shows a tint
        // message instead of sending.
        if (req.goods_id == 0) {
            mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("equip_upgrade_invaildequip"));
        } else if (req.goods_list.Count == 0) {
            mySingleton<MyUIManager>.Instance.UI_TextTint.Show(mySingleton<MyLanguageManager>.Instance.GetSysText("equip_upgrade_invaildmaterial"));
        } else {
            mySingleton<MyNetManager>.Instance.goodsController.GoodsUpgrade(req);
        }
    }

    /// <summary>
    /// Adds the clicked entry to the selection only once, but recomputes the preview on every click
    /// from each entry's current UsedCount.
    /// </summary>
    private void OnMaterialClick(UIGridItem item) {
        var u = (item as UIBlacksmithUpgradeItem).GoodsData;
        if (!_goodsUsed.Contains(u)) {
            _goodsUsed.Add(u);
        }
        SetUpgradeProgress();
        SetProperties();
    }

    /// <summary>
    /// Sums the material exp, then raises the clone's star while the total covers the next star's
    /// requirement, adding each step's coin cost.
    /// </summary>
    private void SetUpgradeProgress() {
        GoodsUpgradeConfig config = null;
        _expAdded = 0;

        foreach (var item in _goodsUsed) {
            if (item.UsedCount > 0) {
                var tp = item.Goods.Config.type;
                if (tp == GoodsType.Equip) {
                    config = mySingleton<MyAttributesManager>.Instance.GetGoodsUpgradeConfig(item.Goods.Config.color, item.Goods.Star);
                    // An equipment material is worth the config num for its own color and star
                    // plus its banked exp, multiplied by its count.
                    _expAdded += (config.num + item.Goods.Exp) * item.UsedCount;
                } else {
                    _expAdded += item.Goods.Config.exp * item.UsedCount;
                }
            }
        }

        _expTotal = _expAdded + _equipBefore.Exp;
        _equipAfter.Star = _equipBefore.Star;
        var E = _expTotal;
        _cost = 0;
        // Example: 40 banked plus 300 added gives E = 340; with stars 3 and 4 needing 100 and 200,
        // the loop leaves E = 40, raises the star by 2 and adds both consume values, and config
        // then holds star 5's entry.
        for (config = mySingleton<MyAttributesManager>.Instance.GetGoodsUpgradeConfig(_equipAfter.Config.color, _equipAfter.Star + 1); config != null && E >= config.num; config = mySingleton<MyAttributesManager>.Instance.GetGoodsUpgradeConfig(_equipAfter.Config.color, _equipAfter.Star + 1)) {
            E -= config.num;
            _cost += config.consume_value;
            _equipAfter.Star++;
        }
        // Raising the preview animates the stars; lowering it snaps them.
        if (Stars.Value < _equipAfter.Star - 1) {
            Stars.SetValue(_equipAfter.Star - 1);
        } else if (Stars.Value > _equipAfter.Star - 1) {
            Stars.SetValueWithoutAnimation(_equipAfter.Star - 1);
        }
        // Shown in red when the cost is above the player's coins.
        CostText.text = _cost > mySingleton<PlayerInfo>.Instance.coin ? string.Format("<color=#ee1111ff>{0}</color>", _cost) : _cost.ToString();
        // Marks the clone's base data dirty after its star changed, before SetProperties reads its
        // FinalAttrs.
        _equipAfter.SetBaseDirty();
        // A non-null config means a next star exists, so progress is the leftover exp over its
        // need, for example 40/300; null means the loop ran out of stars and the bar shows MAX.
        if (config != null) {
            _progress = (float)E / config.num;
            ProgressText.text = string.Format("{0}/{1}", E, config.num);
        } else {
            _progress = 1;
            ProgressText.text = "MAX";
        }
    }

    /// <summary>
    /// Lists every good not on a hero that is a subtype-13 consumable, a fragment, or another
    /// equipment item outside subtypes 14 and 15; the selected item itself is skipped.
    /// </summary>
    private void SetUpgradeMaterials() {
        _data.Clear();
        _goodsUsed.Clear();
        if (_equipBefore == null) {
            return;
        }
        mySingleton<MyGoodsManager>.Instance.ForEach(node => {
            if (node.HeroID > 0) {
                return;
            }
            if (node.Config.type == GoodsType.Consumable && node.Config.subtype == 13) {
                _data.Add(new UIBlacksmithUpgradeData(){ Goods = node });
            } else if (node.Config.type == GoodsType.Fragments) {
                _data.Add(new UIBlacksmithUpgradeData(){ Goods = node });
            } else if (node.Config.type == GoodsType.Equip && node.Id != _equipBefore.Id && node.Config.subtype != 14 && node.Config.subtype != 15) {
                _data.Add(new UIBlacksmithUpgradeData(){ Goods = node });
            }
        });
        // Ascending by color, then by type; equipment ties go by Strengthen, then Star; the final
        // tie goes by TypeId.
        _data.Sort((x, y) => {
            var a = x as UIBlacksmithUpgradeData;
            var b = y as UIBlacksmithUpgradeData;
            var r = (int)a.Goods.Config.color - (int)b.Goods.Config.color;
            if (r == 0) {
                r = (int)a.Goods.Config.type - (int)b.Goods.Config.type;
            }
            if (r == 0 && a.Goods.Config.type == GoodsType.Equip) {
                r = a.Goods.Strengthen - b.Goods.Strengthen;
                if (r == 0) {
                    r = a.Goods.Star - b.Goods.Star;
                }
            }
            if (r == 0) {
                r = a.Goods.TypeId - b.Goods.TypeId;
            }
            return r;
        });
        Materials.SetData(_data);
    }

    /// <summary>
    /// Builds one line for each attribute with a type above zero: the name with its current value,
    /// and the previewed value, in green when it grows. Lines are joined with newlines so the
    /// columns stay aligned.
    /// </summary>
    private void SetProperties() {
        string descText = string.Empty, beforeText = string.Empty, afterText = string.Empty;
        var attrTypes = _equipBefore.FinalAttrs.attr_type;
        var valuesBefore = _equipBefore.FinalAttrs.attr_value;
        int[] valuesAfter = null;
        valuesAfter = _equipAfter.FinalAttrs.attr_value;
        var len = attrTypes.Length;

        for (var i = 0; i < len; i++) {
            var attr = attrTypes[i];
            var val = valuesBefore[i];

            if (attr <= 0) {
                continue;
            }
            if (string.IsNullOrEmpty(descText)) {
                descText = mySingleton<MyAttributesManager>.Instance.DescribeAttribute(attr) + string.Format(":<color=#ffffffff>{0}</color>", mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(attr, val));
                beforeText = mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(attr, val);
                if (valuesAfter != null) {
                    if (valuesAfter[i] > val) {
                        afterText = "<color=#1d7506ff>" + mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(attr, valuesAfter[i]) + "</color>";
                    } else {
                        afterText = mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(attr, valuesAfter[i]);
                    }
                }
            } else {
                descText += "\n" + mySingleton<MyAttributesManager>.Instance.DescribeAttribute(attr) + string.Format(":<color=#ffffffff>{0}</color>", mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(attr, val));
                beforeText += "\n" + mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(attr, val);
                if (valuesAfter != null) {
                    if (valuesAfter[i] > val) {
                        afterText += "\n<color=#1d7506ff>" + mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(attr, valuesAfter[i]) + "</color>";
                    } else {
                        afterText += "\n" + mySingleton<MyAttributesManager>.Instance.DescribeAttributeValue(attr, valuesAfter[i]);
                    }
                }
            }
        }
        Property_Desc.text = descText;
        Property_Before.text = string.Empty;
        Property_After.text = afterText;
        if (_equipAfter != null) {
            // The after column shows only when the preview gains a star.
            Property_After.gameObject.SetActive(_equipAfter.Star != _equipBefore.Star);

            // Sets the arrow's y to minus half the rendered height of Property_Before.
            Arrow.transform.localPosition = new Vector3(Arrow.transform.localPosition.x, -Property_Before.renderer.bounds.size.y / 2, Arrow.transform.localPosition.z);
        } else {
            Property_After.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the bar one star at a time. When it trails, the bar fills to 1, then _effectStar
    /// advances and the bar restarts at 0 unless it is at _starMax. When it leads, the bar drains
    /// to 0 (or stays at 1 at _starMax), then steps back a star at full. On the previewed star it
    /// eases to _progress.
    /// </summary>
    private void Update() {
        if (_equipAfter == null) {
            return;
        }
        var d = 1f;
        if (_effectStar < _equipAfter.Star) {
            d = 1f;
            if (_effectProgress == d) {
                _effectStar++;
                if (_effectStar != _starMax) {
                    _effectProgress = 0;
                }
                Progress.Value = _effectProgress;
                return;
            }
        } else if (_effectStar > _equipAfter.Star) {
            if (_effectStar != _starMax) {
                d = 0f;
            }
            if (_effectProgress == d) {
                d = 1f;
                _effectProgress= 1f;
                _effectStar--;
                Progress.Value = _effectProgress;
                return;
            }
        } else {
            d = _progress;
        }
        // Within 0.01 the value snaps to the target, which lets the equality checks above succeed.
        // Otherwise it lerps at a rate that grows with the star gap: two stars away gives 12 times
        // deltaTime.
        if (Mathf.Abs(d - _effectProgress) <= 0.01f) {
            _effectProgress = d;
        } else {
            _effectProgress = Mathf.Lerp(_effectProgress, d, Time.deltaTime * (Mathf.Abs(_effectStar - _equipAfter.Star) + 1) * 4);
        }
        if (Progress.Value != _effectProgress) {
            Progress.Value = _effectProgress;
        }
    }

    /// <summary>
    /// Server reply to an upgrade: selects the item again by its id with the star-up effect, then
    /// refreshes the content.
    /// </summary>
    public void SetEquipUpgradeResult(m_goods_upgrade_star_toc message) {
        SetEquip(mySingleton<MyGoodsManager>.Instance.Get(message.goods_id), true);
        UpdateContent();
    }

    public override void Dispose() {
        base.Dispose();
        Materials.Clear();
        _data.Clear();
        _goodsUsed.Clear();
    }

    /// <summary>
    /// True while the selected material exp is still below what reaches the highest star.
    /// </summary>
    public bool MaterialAddable { get { return _expAddable - _expAdded > 0; } }

    public bool MaterialAdded { get { return _expAdded > 0; } }
}

/// <summary>
/// One material row: the good and how many of it are selected.
/// </summary>
public class UIBlacksmithUpgradeData : IGridDataHolder {
    public GoodsNode Goods;
    public int UsedCount;
}
