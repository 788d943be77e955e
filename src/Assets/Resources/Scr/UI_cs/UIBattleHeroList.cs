/*
 * Holds battle hero item objects keyed by an integer index, parents each one under Container and
 * re-centres the whole row every time one is added. While the panel is active it is registered
 * with the tutorial manager. When a tutorial step targets it, the panel finds the item whose
 * UIBattleHero typeId equals the event parameter. Unless the step's first trigger is already
 * finished, it then registers a UI trigger on that item's UIItem.
 */
using UnityEngine;
using System.Collections.Generic;
using proto;

public class UIBattleHeroList : UIPanelBase,ITutorialActivator
{
    public GameObject Container;
    public GameObject gameObj;
    public tk2dUIItem item;
    private Dictionary<int, GameObject> games = new Dictionary<int, GameObject>();

    protected override void _OnActived()
    {
        MyTutorialManager.Instance.RegisterTutorialUI(this);
    }

    protected override void _OnDeactived()
    {
        MyTutorialManager.Instance.UnregisterTutorialUI(this);   
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public void AddHeroUI(GameObject gameObj, int i)
    {//没配置顺序
        gameObj.transform.parent = Container.transform;
        // Dictionary.Add throws on a duplicate index. layout reads games[0] to games[Count-1], so
        // the indices must run from 0 with no gaps.
        games.Add(i, gameObj);
        layout();
    }

    private void layout()
    {
        int allCount = games.Count;
        float allWidth = 790f;
        // Each slot is 150 wide, and halfOfEdge is the leftover margin on either side of the
        // 790-wide strip.
        float edge = allCount * 150;
        float half = allWidth * 0.5f;
        float halfOfEdge = (allWidth - edge) * 0.5f;
        for (int i = allCount - 1; i >= 0; i--)
        {
            GameObject go = games[i];
            
            // With 3 items, half is 395 and halfOfEdge is 170, so x is -150 for index 2, 0 for
            // index 1 and 150 for index 0. Index 0 ends up rightmost.
            go.transform.localPosition = new Vector3((allCount - 1 - i) * 150 - half + 75 + halfOfEdge, 0f, 0f);
        }
    }

    #region ITutorialActivator Members

    public TutorialActivatorID ActivatorID
    {
        get { return TutorialActivatorID.BattleHeroList; }
    }

    public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
    {
        UIBattleHero ui = null;
        foreach (var kv in games)
        {
            ui = kv.Value.GetComponent<UIBattleHero>();
            if (ui.typeId == e.Params)
                break;
            // Cleared on a mismatch so that ui is non-null after the loop only when a match broke
            // out of it.
            ui = null;
        }
        if (ui == null)
        {
            Debug.LogError("UIBattleHeroList:hero item not found " + e.Params);
            // Returns true even when no item matches, after logging the missing typeId.
            return true;
        }
        if (!mySingleton<MyTutorialManager>.Instance.IsFinishedTrigger(config.items[0]))
        {
            TutorialTrigger_UI trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
            trigger.UIItem = ui.UIItem;
            mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
        }
        return true;
    }

    public void DeactiveTutorialUI()
    {
    }

    #endregion
}
