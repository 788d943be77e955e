/*
 * Panel listing chests. Each child UIChestItem is found once and keyed by its ChestID. Activation
 * fills the items from the chest manager, then asks the server for fresh chest info. While active,
 * the panel is registered with the tutorial manager, which can ask it to point UI triggers at
 * chest buttons. Dispose resets every item and unregisters the panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIChest : UIPanelBase, ITutorialActivator
{
	private readonly Dictionary<int, UIChestItem> _chestItems = new Dictionary<int, UIChestItem>();	
	
    protected override void _Awake()
    {
        base._Awake();
        
        UIChestItem[] items = GetComponentsInChildren<UIChestItem>();
        foreach (UIChestItem item in items)
        {
            // If two children share a ChestID, the later one in GetComponentsInChildren order
            // replaces the earlier.
            _chestItems[item.ChestID] = item;
        }
    }
	
	protected override void _OnMaskClick ()
	{
		base._OnMaskClick ();
		Close();
	}
	
	protected override void _OnActived ()
	{
		base._OnActived ();
		// Items first show the info already cached in the chest manager; the server request comes
		// after.
		UpdateChests();
		
		mySingleton<MyNetManager>.Instance.goodsController.GetChestInfo();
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
		
        foreach (UIChestItem item in _chestItems.Values)
        {
			item.Reset();
        }

        mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
    }
	
	public void UpdateChests()
	{
		foreach (UIChestItem item in _chestItems.Values)
		{
			item.SetChestInfo(mySingleton<MyChestManager>.Instance.GetChestInfo(item.ChestID));
		}
	}

    public TutorialActivatorID ActivatorID
    {
        get { return TutorialActivatorID.Chest; }
    }

    /// <summary>
    /// A FirstChestAvail event targets chest 1, and any other event targets chest 2.
    /// config.items[0] becomes a trigger on the open button and config.items[1] a trigger on the
    /// first times button, each only if not finished yet. The chest key must exist and items must
    /// hold at least two entries, or the lookups throw. The result is true in every case.
    /// </summary>
    public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
    {
        int index = 0;
        UIChestItem item;
        if (e.Type == TutorialEventType.FirstChestAvail)
        {
            item = this._chestItems[1];
            if (!mySingleton<MyTutorialManager>.Instance.IsFinishedTrigger(config.items[index]))
            {
                TutorialTrigger_UI trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
                trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[index]);
                trigger.UIItem = item.ButtonOpen;
                mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
            }

            index++;

            if (!mySingleton<MyTutorialManager>.Instance.IsFinishedTrigger(config.items[index]))
            {
                TutorialTrigger_UI trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
                trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[index]);
                trigger.UIItem = item.ButtonTimes1;
                mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
            }
        }
        else
        {
            item = this._chestItems[2];
            if (!mySingleton<MyTutorialManager>.Instance.IsFinishedTrigger(config.items[index]))
            {
                TutorialTrigger_UI trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
                trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[index]);
                trigger.UIItem = item.ButtonOpen;
                mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
            }

            index++;

            if (!mySingleton<MyTutorialManager>.Instance.IsFinishedTrigger(config.items[index]))
            {
                TutorialTrigger_UI trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
                trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[index]);
                trigger.UIItem = item.ButtonTimes1;
                mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
            }
        }
        return true;
    }

    public void DeactiveTutorialUI()
    {
    }
}
