/*
 * Hosts the blacksmith panel's tabbed sub-panels. A toggle group picks an index, and SetContent
 * hides the previous sub-panel, then shows and refreshes the one at that position in SubPanels, so
 * tab order must match array order and each sub-panel's Index. Server replies for strengthening
 * and star upgrading are forwarded only when the matching tab (0 or 1) is current. On activation
 * the panel applies a tab stored earlier by SetTab and registers with the tutorial manager, which
 * can then call ActiveTutorialUI to attach guide triggers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using proto;

public class UIBlacksmith : UIPanelBase,ITutorialActivator, ITabbed
{
    /// <summary>
    /// Indexed by tab position; entry 0 is cast to UIEquipStrengthen by the tutorial code and the
    /// strengthen handler, and entry 1 to UIEquipUpgrade by the upgrade handler.
    /// </summary>
    public UISubBase[] SubPanels;
    public tk2dUIToggleButtonGroup TabButton;
    /// <summary>
    /// Sub-panel currently shown; null before the first SetContent and after Dispose.
    /// </summary>
    UISubBase _current;
    /// <summary>
    /// Tab requested by SetTab for the next activation; reset to 0 once applied, so later
    /// activations open the first tab unless SetTab is called again.
    /// </summary>
    private int _index = 0;

    protected override void _Awake()
    {
        TabButton.OnChange += OnTabChange;
    }
    protected override void _OnActived()
    {
        // The handler is detached while SelectedIndex is set so the change is not handled twice;
        // SetContent is then called directly, which also refreshes a tab that is already current.
        TabButton.OnChange -= OnTabChange;
        TabButton.SelectedIndex = _index;
        _index = 0;
        SetContent(TabButton.SelectedIndex);
        TabButton.OnChange += OnTabChange;
        // The second tab button is visible only when the feature manager reports feature 1 of the
        // blacksmith UI enabled.
        TabButton.ToggleBtns[1].gameObject.SetActive(mySingleton<MyFeatureManager>.Instance.CheckFeatureEnabled(UIConfig.ui_Blacksmith, 1));

        mySingleton<MyTutorialManager>.Instance.RegisterTutorialUI(this);
    }
    protected override void _OnDeactived()
    {
        base._OnDeactived();
        mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
    }
    public override void Dispose()
    {
        base.Dispose();
        if (_current != null)
        {
            _current.Hide();
            _current = null;
        }
        mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
    }
    void OnTabChange(tk2dUIToggleButtonGroup obj)
    {
        SetContent(obj.SelectedIndex);
    }

    void SetContent(int index)
    {
        // Reselecting the current tab only refreshes it, without a hide and show cycle.
        if (_current != null && _current.Index == index)
        {
            _current.UpdateContent();
            return;
        }
        if(_current!=null)
        {
            _current.Hide();
            _current = null;
        }
        
        // index must be a valid position in SubPanels; that panel becomes current and is refreshed
        // right after showing.
        _current = SubPanels[index];
        _current.Show();
        _current.UpdateContent();
    }

    public void SetEquipUpgradeResult(m_goods_upgrade_star_toc message)
    {
        // Replies arriving while another tab is shown are dropped.
        if (_current.Index == 1)
        {
            (_current as UIEquipUpgrade).SetEquipUpgradeResult(message);
        }
    }

    public void SetEquipStrenthenResult(m_goods_strengthen_toc message)
    {
        if (_current.Index == 0)
        {
            (_current as UIEquipStrengthen).SetEquipStrenthenResult(message);
        }
    }

    /// <summary>
    /// Only stores the index; it takes effect on the next activation.
    /// </summary>
    public void SetTab(int index)
    {
        _index = index;
    }

    #region ITutorialActivator Members

    public TutorialActivatorID ActivatorID
    {
        get { return TutorialActivatorID.Blacksmith; }
    }

    public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
    {
        // Strengthen guide: with an empty equipment list it returns false and registers no
        // triggers.
        if (e.Type == TutorialEventType.FeatureEnabled && e.Params == (int)FeatureActionBlacksmith.Strengthen)
        {
            if ((SubPanels[0] as UIEquipStrengthen).EquipList.Items.Count == 0)
            {
                Debug.Log((SubPanels[0] as UIEquipStrengthen).EquipList.Items.Count);
                return false;
            }
            TutorialTrigger_UI trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
            // Copies the grid items and sorts by descending Config.color, so the first step points
            // at the highest-colour equipment; colours 2, 5, 3 give the item with 5.
            List<UIBlacksmithEquipItem> sortingList = new List<UIBlacksmithEquipItem>();
            (SubPanels[0] as UIEquipStrengthen).EquipList.Items.ForEach(item => { sortingList.Add(item as UIBlacksmithEquipItem); });

            sortingList.Sort((x, y) => 
                {
                    return y.GoodsNode.Config.color - x.GoodsNode.Config.color;
                });
            trigger.UIItem = sortingList[0].UIItem;
            mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);

            // Steps two to four use config.items[1] to [3] and all point at the strengthen button,
            // so config.items needs at least four entries here.
            trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[1]);
            trigger.UIItem = (SubPanels[0] as UIEquipStrengthen).Button_Strength;
            mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);

            trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[2]);
            trigger.UIItem = (SubPanels[0] as UIEquipStrengthen).Button_Strength;
            mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);

            trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[3]);
            trigger.UIItem = (SubPanels[0] as UIEquipStrengthen).Button_Strength;
            mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
        }
        else if (e.Type == TutorialEventType.FeatureEnabled && e.Params == (int)FeatureActionBlacksmith.Upgrade)
        {
            // Upgrade guide: a single trigger on the second tab button.
            TutorialTrigger_UI trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
            trigger.UIItem = TabButton.ToggleBtns[1].uiItem;
            mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
        }
        // Returns true for every other case, including event types neither branch handles.
        return true;
    }

    public void DeactiveTutorialUI()
    {
        
    }
    #endregion
}
