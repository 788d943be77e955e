/*
 * Manages the UI as a stack of layers. Each UILayer keeps its screens sorted so that its last
 * entry is the top, and only that top stays active. ShowUI builds a screen through the factory,
 * then does one of three things based on Index and Type: adds it to the current layer, replaces
 * the current top, or pushes a new layer. Emptied layers unwind back to the default layer created
 * in Awake. Changes only set a dirty flag; Update turns that into one UpdateCurrents pass per
 * frame, which reactivates the top, picks the main view's mode and refreshes the mask and main
 * menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Misc.Core.Signals;
using proto;

/// <summary>
/// ui_ArenaRank shares the value of ui_Arena_rank, and ui_None is -1, outside the sequential range.
/// </summary>
public enum UIConfig
{
    ui_BgMask,

    ui_MainMenu,
    ui_Main,
    ui_RollTitle,

    ui_Login,
    ui_Gateway,
    ui_Select,
    
    ui_Signing,

    ui_Stage_Base,
    ui_Stage_Select,
	ui_Stage_AttackEvaluation,

    ui_TaskList,
    ui_TaskNotice,

    ui_Mailbox,
    ui_MailboxContent,

    ui_Equip_Select,
    ui_Equip_Upgrade,
    ui_Equip_Star,
    ui_Equip_Advanced,

    ui_Egg_Select,
    ui_Egg_Result,

    ui_Arena,
    ui_Arena_rank,
    ui_Arena_result,

    ui_EliteDuplicate,

    ui_GemSeal,
    ui_Gem,
    ui_Gem_Upgrade,
    ui_Gem_Seal,

    ui_Activity,
    AdViewUI,
    ActivityPersonInfo,
    ActivityLucky,
    Activity_exLucky,

    ui_Shadow,
    ui_ShadowResult,

    ui_ForgottenWar,
    ui_ForgottenWar_noEnemy,

    ui_StartFirstBattle,
    ui_GetNewHero,
    ui_GetNewHeroSkill,
    ui_ShowBattleCue,

    ui_Recruit,
    ui_ShowHeroUI,
    ui_Page,

    ui_Tower,
    ui_Tower_Warmap,
    ui_Tower_Backup,

    ui_GuildDuplicate_Select,
    ui_GuildDuplicate_Result,

    ui_AddPower,

    ui_Shop,

    ui_ForceWeakNotice,
    ui_NeedhelpNotice,

    ui_NewOpen,

    ui_Setting,
	ui_Demo_Title,
    ui_EnterGame,
    ui_CreateRole,
    ui_FriendList,
    ui_RankList,
    ui_NoticeList,
    ui_TextType,
    ui_AcquireWay,
    ui_BasicStat,
    ui_ChangeName,

    ui_Loading,
    ui_AddCoin,
    ui_matrix,
    ui_Charge,
    ui_ConsumableHeroList,
    ui_HeroEquipList,
    ui_CardAcquired,
    ui_Blacksmith,
    ui_HeroDetail,
    ui_Embattle,
    ui_DungeonEntry,
    ui_DropQuery,
    ui_BattleSucc,
    ui_BattleFailed,
    ui_TowerIntro,
    ui_ToDoList,
    ui_Shop_Tower,
    ui_ShopPop,
    ui_ServerNotice,
    ui_QueryDungeons,
    ui_Heroes,
    ui_HeroSkillUnlock,
    ui_GoodsSell,
    ui_DungeonFarmResult,
    ui_DungeonDifficulty,
    ui_ChestOpen,
    ui_ChangeAvatar,
    ui_BattleMenu,
    ui_BattleHeroList,
    ui_BattleHeroItem,
    ui_AwardPanel,
    ui_ArenaRecord,
    ui_PlayerPanel,
    ui_FirstCharge,
    ui_LevelUp,
    ui_Backpack,
    ui_Fragments,
    ui_Dungeons,
    ui_Chest,
    ui_ArenaRank = ui_Arena_rank,
    ui_None = -1,

}

/// <summary>
/// Pop shares the value of Popup; ShowUI distinguishes only Panel from everything else.
/// </summary>
public enum UIType
{
    Panel,
    Fixed,
    Popup,
    Common,
    Custom2,
    Pop = Popup,
}

public class UIControl : MonoBehaviour
{
    /// <summary>
    /// Emitted with the new current layer after CreateLayer, RemoveLayer and RemoveAll.
    /// </summary>
    public readonly Signal<UILayer> LayerChangeSignal = new Signal<UILayer>();
    public readonly Signal<UIBase> UIChangeSignal = new Signal<UIBase>();

    /// <summary>
    /// When true, the default layer keeps the main view in Full mode even with screens on it, and
    /// the main menu's visibility is saved on leaving the default layer and restored on returning.
    /// </summary>
    public bool CustomDefault;
    /// <summary>
    /// When false, a Panel shown on an empty current layer gets a fresh layer instead of joining
    /// it.
    /// </summary>
    public bool DefaultShowPanel;

    /// <summary>
    /// The stack holds the layers below _current, each with its GameObject deactivated. _default is
    /// the bottom layer; RemoveLayer and RemoveAll clear it but never destroy it.
    /// </summary>
    private Stack<UILayer> _layerStack;
    private UILayer _current;
    private UILayer _default;
    private List<UIBase> _messageLayer;

    private int AwakeSceneID;

    private void Awake()
    {
        AwakeSceneID = Application.loadedLevel;
        _layerStack = new Stack<UILayer>();
        // Creating the default layer here means every other member assumes Awake has run. _current
        // and _default are both null at this point, so the first CreateLayer pushes nothing.
        _default = CreateLayer();
    }

    /// <summary>
    /// Set by any layer or screen change. Update consumes it once per frame, so several changes in
    /// one frame lead to a single UpdateCurrents.
    /// </summary>
    private bool _layerChanged;

    private void Update()
    {
        if (_layerChanged)
        {
            UpdateCurrents();
            _layerChanged = false;
            MyTutorialManager.Instance.DelayRefresh(2);
        }
    }

    /// <summary>
    /// Every layer, stacked or current, drops its screens flagged for disposal on level load and
    /// deactivates the rest; the layers themselves survive.
    /// </summary>
    public void OnSceneLoading()
    {
        foreach (var layer in _layerStack)
        {
            layer.RemoveOnSceneLoading();
        }
        _current.RemoveOnSceneLoading();
    }

    public void UpdateCurrents()
    {
        // An empty non-default layer is popped and the check repeats on the layer below, so
        // several empty layers unwind in one call. The default layer ends the recursion with Full
        // mode.
        if (_current.NumUI == 0)
        {
            if (!IsDefaultLayer)
            {
                RemoveLayer();
                UpdateCurrents();
                return;
            }

            if (MyUIManager.Instance.UI_Main != null)
            {
                MyUIManager.Instance.UI_Main.SetMode(UIMainMode.Full);
            }
            MyUIManager.Instance.UpdateMaskAndMainMenu();
        }
        else
        {
            // GetTop sorts, which also deactivates every screen below the top, so only the top is
            // reactivated here.
            UIBase top = _current.GetTop();
            if (top != null && !top.IsActived)
            {
                top.ActiveUI();
            }

            if (CustomDefault && IsDefaultLayer)
            {
                if (MyUIManager.Instance.UI_Main != null)
                {
                    MyUIManager.Instance.UI_Main.SetMode(UIMainMode.Full);
                }
            }
            else
            {
                if (MyUIManager.Instance.UI_Main != null)
                {
                    UIBase[] list = _current.GetUIList();
                    // Scans from the top down; the first screen whose mode is not Undefined
                    // decides the main view mode, and if none has one the mode is left unchanged.
                    for (int i = list.Length - 1; i >= 0; i--)
                    {
                        var item = list[i];
                        if (item.UIMainMode != UIMainMode.Undefined)
                        {
                            MyUIManager.Instance.UI_Main.SetMode(item.UIMainMode);
                            break;
                        }
                    }

                }
            }
			MyUIManager.Instance.UpdateMaskAndMainMenu();
        }
    }
    /// <summary>
    /// Unsubscribes itself so it runs once per name popup. If a name was set, up to five heroes
    /// that have hero data are sent as arena defenders, strongest battle_force first, and the arena
    /// is opened. With 3 such heroes the array has length 3; with 8, only the top 5 go.
    /// </summary>
    private void OnChangeNameClose (UIBase ui){
        (ui as UIChangeName).OnClose -= OnChangeNameClose;
        if(!string.IsNullOrEmpty(PlayerInfo.Instance.playerName)){
            List<HeroInfo> effListHero = new List<HeroInfo>();
            foreach (HeroInfo info in MyHeroManager.Instance.GetHeroList().Values) {
                if(info.heroData!=null){
                    effListHero.Add(info);
                }
            }

            int[] defHeroIds = new int[Mathf.Min(5,effListHero.Count)];
            effListHero.Sort((HeroInfo hx, HeroInfo hy) => {
                // Descending battle_force: a positive result places hx after hy.
                return hy.heroData.battle_force - hx.heroData.battle_force;
            });
            for(int i=0;i<defHeroIds.Length;++i){
                defHeroIds[i] = effListHero[i].heroData.id;
            }
            MyNetManager.Instance.arenaController.ChangeDefender(defHeroIds);
            MyUIManager.Instance.UI_Control.ShowUI(UIConfig.ui_Arena);
        }
    }
    public UIBase ShowUI(UIConfig key)
    {
		// A locked feature shows a tint with its description and required level and returns null
		// without creating anything.
		if(!MyFeatureManager.Instance.CheckFeatureEnabled(key,0)){
			FeatureConfig featureConfig = MyFeatureManager.Instance.GetFeatureConfig(key,0);
			MyUIManager.Instance.UI_TextTint.Show(string.Format(MyLanguageManager.Instance.GetSysText("feature_locked_tint"),featureConfig.desc,featureConfig.level));
			return null;
		}
        // Opening the arena without a name shows a message box instead. Its OK opens the name
        // popup, whose close handler sets defenders and reopens the arena.
        if(key == UIConfig.ui_Arena && string.IsNullOrEmpty(PlayerInfo.Instance.playerName)){
            MyUIManager.Instance.ShowMessageBox(MyLanguageManager.Instance.GetSysText("changename_tint_null"), UIMessageBoxType.SingleOK, (type)=>{(MyUIManager.Instance.UI_Control.ShowUI(UIConfig.ui_ChangeName) as UIChangeName).OnClose+=OnChangeNameClose;});
            return null;
        }
        GameObject go = UIFactory.Instance.CreateUI(key);
        UIBase usi = go.GetComponent<UIBase>();


        // check
        UIBase Last = _current.GetTop();
        // Placement rule against the current top T. A new Index above T's gets a new layer; an
        // equal-Index Panel replaces T unless T is Irreplaceable, in which case it also gets a new
        // layer; anything else joins the current layer. E.g. with T at Index 3, Index 7 opens a
        // new layer while Index 2 joins and becomes the top.
        if (Last == null)
        {
            if (usi.Type == UIType.Panel && DefaultShowPanel == false)
            {
                CreateLayer();
            }
        }
        else
        {
            if (usi.Index > Last.Index)
            {
                CreateLayer();
            }
            else if (usi.Index == Last.Index)
            {
                if (usi.Type == UIType.Panel)
                {
                    if ((Last as UIPanelBase).Irreplaceable)
                    {
                        CreateLayer();
                    }
                    else
                    {
                        Last.Close();
                    }
                }
            }
        }


        // Added after any CreateLayer, so it lands on the new current layer; activating the top is
        // left to UpdateCurrents.
        _current.Add(usi);
        usi.Show();

        _layerChanged = true;

        return usi;
    }

    /// <summary>
    /// A screen that is still showing is closed through its own Close; otherwise it is only dropped
    /// from the current layer's list, and the layer is marked changed.
    /// </summary>
    public void Remove(UIBase ui)
    {
        if (ui.IsShow)
        {
            ui.Close();
        }
        else
        {
            _current.RemoveFromList(ui);
            _layerChanged = true;
        }
    }

    /// <summary>
    /// Pushes the current layer, deactivates its top and hides it, then adds a new child layer
    /// named by depth. The first call, from Awake, yields UILayer_1, the next UILayer_2, and so on.
    /// </summary>
    public UILayer CreateLayer()
    {
        if (_current != null)
        {
            _layerStack.Push(_current);
            UIBase usi = _current.GetTop();
            if (usi!=null && usi.IsActived)
            {
                usi.DeactiveUI();
            }
            _current.gameObject.SetActive(false);
        }

        // This runs before _current is replaced, so it records the menu visibility of the layer
        // being left when that layer is the default one.
        if (MyUIManager.Instance.UI_MainMenu!=null&&IsDefaultLayer && CustomDefault)
        {
            _defaultShowMainMenu = MyUIManager.Instance.UI_MainMenu.Show;
        }

        GameObject go = new GameObject("UILayer_" + (1 + _layerStack.Count), new Type[] { typeof(UILayer) });
        go.transform.parent = transform;
        go.transform.localPosition = Vector3.zero;
        _current = go.GetComponent<UILayer>();

        LayerChangeSignal.Emit(_current);
        _layerChanged = true;

        return _current;
    }

    /// <summary>
    /// On the default layer this only destroys its screens. Otherwise it destroys the current layer
    /// and its screens, reactivates the layer below, and under CustomDefault restores the saved
    /// menu visibility on the default layer or hides the menu elsewhere.
    /// </summary>
    public void RemoveLayer()
    {
        if (_current != null)
        {
            if (_current == _default)
            {
                _current.RemoveAll();
                return;
            }

            _current.RemoveAll();
            Destroy(_current.gameObject);
            _current = null;
            _current = _layerStack.Pop();
            _current.gameObject.SetActive(true);

			MyUIManager.Instance.UpdateMaskAndMainMenu();

            LayerChangeSignal.Emit(_current);

            if (MyUIManager.Instance.UI_MainMenu != null && CustomDefault)
            {
                if (IsDefaultLayer)
                {
                    MyUIManager.Instance.UI_MainMenu.Show = _defaultShowMainMenu;
                }
                else
                {
                    MyUIManager.Instance.UI_MainMenu.Show = false;
                }
            }


            _layerChanged = true;
        }        
    }

    /// <summary>
    /// Destroys every layer above the default one, then clears the default layer's screens, leaving
    /// the default layer current and empty.
    /// </summary>
    public void RemoveAll()
    {
        if (_current == null)
        {
            return;
        }

        while (_current != _default)
        {
            _current.RemoveAll();
            Destroy(_current.gameObject);
            _current = null;
            _current = _layerStack.Pop();
            _current.gameObject.SetActive(true);
        }

        _current.RemoveAll();

        MyUIManager.Instance.UpdateMaskAndMainMenu();

        LayerChangeSignal.Emit(_current);

        if (MyUIManager.Instance.UI_MainMenu != null && CustomDefault)
        {
            if (IsDefaultLayer)
            {
                MyUIManager.Instance.UI_MainMenu.Show = _defaultShowMainMenu;
            }
            else
            {
                MyUIManager.Instance.UI_MainMenu.Show = false;
            }
        }

        _layerChanged = true;
    }

    public UILayer CurrentLayer
    {
        get
        {
            return _current;
        }
    }

    public bool IsDefaultLayer
    {
        get
        {
            return _current == _default;
        }
    }

    private bool _defaultShowMainMenu;

    private bool _removeOnSceneloading;
}

/// <summary>
/// Screens of one layer, sorted lazily. Add and removals mark the list dirty, and the next GetTop,
/// GetBottom or GetUIList sorts it and deactivates every entry except the last.
/// </summary>
public class UILayer : MonoBehaviour
{
    private readonly List<UIBase> _pool = new List<UIBase>();
    private bool _sortingDirty = true;

    public void Add(UIBase ui)
    {
        ui.transform.parent = transform;
        // Keeps the screen's own z depth but zeroes x and y relative to the layer.
        ui.transform.localPosition = new Vector3(0f,0f,ui.transform.localPosition.z);

        _pool.Add(ui);

        _sortingDirty = true;
    }

    public void RemoveFromList(UIBase ui)
    {
        if (_pool.Contains(ui))
        {
            _pool.Remove(ui);
            _sortingDirty = true;
        }
    }   

    public int NumUI
    {
        get { return _pool.Count; }
    }

    public UIBase GetTop()
    {
        Sort();

        int Count = _pool.Count;

        if (Count > 0)
        {
            return _pool[_pool.Count - 1];
        }

        return null;
    }

    private void Sort()
    {
        if (_sortingDirty)
        {
            _pool.Sort(ComparisonFunc);

            //Ensure only the top ui is active

           
            int Count = _pool.Count;
            UIBase ui;
            // Starting at Count - 2 skips the last entry, which is the top.
            for (int i = Count - 2; i >= 0; --i)
            {
                ui = _pool[i];
                if (ui.IsActived)
                {
                    ui.DeactiveUI();
                }
            }

            _sortingDirty = false;
        }
    }

    public UIBase GetBottom()
    {
        Sort();

        if (_pool.Count > 0)
        {
            return _pool[0];
        }

        return null;
    }

    private int ComparisonFunc(UIBase x, UIBase y)
    {
        // Descending Index, so the lowest Index ends up last and is the top; Index 5 and 3 sort as
        // [5, 3], and GetTop returns 3.
        return (int)y.Index - (int)x.Index;
    }

    public UIBase[] GetUIList()
    {
        Sort();

        return _pool.ToArray();
    }

    /// <summary>
    /// Returns the first match in the current list order, or null; it does not sort first.
    /// </summary>
    public UIBase GetUIByName(UIConfig name)
    {
        UIBase back = null;
        foreach (UIBase usi in _pool)
        {
            if (usi.Name == name )
            {
                back = usi;
                break;
            }
        }
        return back;
    }

    public void RemoveAll()
    {
        foreach (UIBase usi in _pool)
        {
            usi.DestroyUI();
        }
        _sortingDirty = true;
        _pool.Clear();
    }

    /// <summary>
    /// Reused scratch list. Removals are collected first and applied after the scan, because
    /// removing from _pool during enumeration would invalidate the enumerator.
    /// </summary>
    private readonly List<UIBase> _removed = new List<UIBase>();
    public void RemoveOnSceneLoading()
    {
        var enumerator = _pool.GetEnumerator();
        _removed.Clear();
        while (enumerator.MoveNext())
        {
            if (enumerator.Current.DisposeWhenLevelLoading)
            {
                _removed.Add(enumerator.Current);
                continue;
            }
            if (enumerator.Current.IsActived)
            {
                enumerator.Current.DeactiveUI();
            }
        }
        enumerator = _removed.GetEnumerator();
        while (enumerator.MoveNext())
        {
            _pool.Remove(enumerator.Current);
            enumerator.Current.Dispose();
            Destroy(enumerator.Current.gameObject);
        }

        _sortingDirty = true;
    }
}
public class UILayerMask : MonoBehaviour
{
    private const float DefaultMaskZAxis = -99f;
    private const float OffsetZ = 1f;

    public UILayerIndex Index;
    public tk2dUIItem UIItem;
    public BoxCollider Collider;

    private void Awake()
    {
        MyUIManager.Instance.RegisterLayerMask(this);
        if (UIItem == null)
        {
            UIItem = GetComponent<tk2dUIItem>();
        }
        if (Collider == null)
        {
            Collider = GetComponent<BoxCollider>();
        }

        // A non-default mask is moved to z -99, and its collider center is offset so it sits at
        // Index + 1 relative to the parent at unit scale. An Index of value 10 gives a center z of
        // 10 + 1 + 99 = 110, placing the collider at -99 + 110 = 11.
        if (Index != UILayerIndex.Layer_Default)
        {
            Vector3 pos = transform.localPosition;
            pos.z = DefaultMaskZAxis;
            transform.localPosition = pos;

            pos = Collider.center;
            pos.z = (float)Index + OffsetZ - DefaultMaskZAxis;
            Collider.center = pos;
        }

        // Masks start hidden until the UI manager turns them on.
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // Unregisters by Index, so the entry for this Index is the one removed.
        MyUIManager.Instance.UnregisterLayerMask(Index);
    }
}
