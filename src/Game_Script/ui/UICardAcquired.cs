/*
 * Shows hero cards the player has acquired, one at a time from a queue. A tap at the card stage
 * sends a card-use request. ShowHero or ShowHeroStones then moves _step to the hero stage (name
 * art plus an animated avatar) or the stones stage, and the button or a tap then closes the panel.
 * While cards remain queued, closing shows the next card instead of closing. ShowCardAcquired
 * filters out goods ids already in the current card, in the queue or queued before. The panel also
 * registers two tutorial triggers on its tap area and its button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Misc.Networking.Rpc;
using Misc.Networking.Rpc.Multiplicators;
using UnityEngine;

public class UICardAcquired : UIPanelBase, ITutorialActivator {
    public tk2dSlicedSprite Background;
    public HeroCard Card;
    public tk2dUIItem UIItem, Button;
    public SpriteRenderer NameSprite;
    public GameObject AvatarContainer, HeroContainer;
    public GameObject StoneContainer;
    public TextMesh StoneDesc;
    public tk2dUIItem SimulateItem;
    private GoodsNode _current;
    private ProgressStep _step;
    private bool _cardUsed;
    private Hero _heroAvatar;
    private HeroInfo _heroInfo;
    private string _namePath;
    /// <summary>
    /// Loads the hero name sprite bundle; unloaded on close and dispose.
    /// </summary>
    private BundleLoaderBase _loader = new BundleLoaderBase() { Connector = mySingleton<MyHttpConnector>.Instance.NativeConnector };
    private Queue<GoodsNode> _queue = new Queue<GoodsNode>();
    /// <summary>
    /// Every goods id ever queued; it is not cleared here, so a repeated nonzero id closes the
    /// panel instead of queueing.
    /// </summary>
    private List<int> _usedGoodsIdList = new List<int>();

    protected override void _Awake() {
        Background.dimensions = GameUtility.GetUIAdaptResolution(gameObject);
        Card.OnCardCompleted += OnCardCompleted;
        UIItem.OnClick += OnScreenClick;
        Button.OnClick += OnButtonClick;
        SimulateItem.OnClick += OnScreenClick;
    }

    protected override void _OnActived() {
        base._OnActived();
        _cardUsed = false;
        if (_queue.Count > 0) {
            ShowCard(_queue.Dequeue());
        }
        mySingleton<MyTutorialManager>.Instance.RegisterTutorialUI(this);
    }

    /// <summary>
    /// Close is intercepted while cards remain, so the panel stays open and starts the next card.
    /// </summary>
    protected override void _SetClose() {
        _cardUsed = false;
        _loader.UnloadAll(true);
        if (_queue.Count > 0) {
            ShowCard(_queue.Dequeue());
        } else {
            base._SetClose();
        }
    }

    public override void Dispose() {
        base.Dispose();
        HideCard();
        HideHero();
        HideStones();
        _cardUsed = false;
        _loader.UnloadAll(true);
        mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
        mySingleton<MyChestManager>.Instance.CheckChestFree();
    }

    protected override void _OnDeactived() {
        base._OnDeactived();
        mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
    }

    protected override void _OnMaskClick() {
        // do not allow close.
    }

    /// <summary>
    /// Scales the card from 0 to full size and unrotates it over 0.5s after a 0.5s delay; taps are
    /// accepted only once SimulateItem is enabled at the end.
    /// </summary>
    private void OnCardCompleted(HeroCard card) {
        Card.gameObject.SetActive(true);
        HOTween.To(Card.transform, .5f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Prop("localRotation", Quaternion.identity).Ease(EaseType.EaseOutQuint).OnComplete(OnCardMotionCompleted).Delay(.5f));
    }

    private void OnCardMotionCompleted() {
        SimulateItem.gameObject.SetActive(true);
    }

    /// <summary>
    /// Nonzero ids that are already pending are ignored, and ones seen before close the panel; an
    /// id of 0 is always queued. Queued cards wait for activation or the next close.
    /// </summary>
    public void ShowCardAcquired(GoodsNode node) {
        if (node.Id != 0 && IsPending(node.Id)) {
            return;
        }
        if (node.Id != 0 && _usedGoodsIdList.Contains(node.Id)) {
            Close();
            return;
        }
        _queue.Enqueue(node);
        _usedGoodsIdList.Add(node.Id);
    }

    private bool IsPending(int goodsId) {
        // The current card counts as pending only while it is still at the card step.
        if (_current != null && _current.Id == goodsId && _step == ProgressStep.Card) {
            return true;
        }
        foreach (var item in _queue) {
            if (item.Id == goodsId) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Resets the card to zero scale at the origin, adds a 180 degree turn and tints the background
    /// by hero color. The card and the tap area stay inactive until OnCardCompleted's tween ends.
    /// </summary>
    private void ShowCard(GoodsNode node) {
        _step = ProgressStep.Card;
        HideStones();
        HideHero();
        _current = node;
        _cardUsed = false;
        Card.gameObject.SetActive(true);
        HOTween.Kill(Card.transform);
        Card.transform.localScale = new Vector3(0, 0, 1);
        Card.transform.localPosition = Vector3.zero;
        Card.transform.Rotate(0, 0, 180);
        // Card goods carry the hero config id in other_data.
        var conf = mySingleton<MyHeroManager>.Instance.GetHeroConfig(_current.Config.other_data);
        Card.SetHero(conf);
        Background.color = OutlineColors.cardAcquiredBg[(int)conf.color];
        Card.gameObject.SetActive(false);
        SimulateItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// Taps are ignored during a tween or before SimulateItem is active. At the card step only the
    /// first tap sends the use request; the hero step waits for the button; the stones step closes.
    /// </summary>
    private void OnScreenClick() {
        if (HOTween.IsTweening(Card.transform)) {
            return;
        }
        if (!SimulateItem.gameObject.activeInHierarchy) {
            return;
        }
        switch (_step) {
            case ProgressStep.Card:
                if (!_cardUsed) {
                    mySingleton<MyNetManager>.Instance.heroController.HeroCardUse(_current.Id, _current.TypeId);
                }
                _cardUsed = true;
                break;
            case ProgressStep.Hero:
                break;
            case ProgressStep.Stones:
                Close();
                break;
        }
    }

    private void OnButtonClick() {
        if (HOTween.IsTweening(Card.transform)) {
            return;
        }
        switch(_step) {
            case ProgressStep.Hero:
                Close();
                break;
        }
    }

    private void HideCard() {
        Card.Dispose();
        Card.gameObject.SetActive(false);
        _cardUsed = false;
    }

    enum ProgressStep {
        Card,
        Stones,
        Hero
    }

    /// <summary>
    /// Lets outside code set the flag that blocks a repeated use request.
    /// </summary>
    public void SetCardUsed(bool value) {
        _cardUsed = value;
    }

    public GoodsNode Current { get { return _current; } }

    /// <summary>
    /// Spawns the avatar at once if its unit bundle is cached; otherwise it downloads the bundle
    /// and spawns in the callback.
    /// </summary>
    public void LoadAvatar() {
        if (_heroInfo != null) {
            if (UnitFactory.Instance.IsCache(_heroInfo.heroConfig.icon)) {
                SetAvatar();
            } else {
                UnitFactory.Instance.AssetBundleDownload(_heroInfo.heroConfig.icon, GameUtility.AssetBundleType.Unit, SetAvatar);
            }
        }
    }

    public void ClearAvatar() {
        if (_heroAvatar != null) {
            UnitFactory.Instance.DestroyUnitAnim(_heroAvatar.gameObject, _heroInfo.heroConfig.icon);
            _heroAvatar = null;
        }
    }

    /// <summary>
    /// Skipped if the panel went inactive during the download. The avatar is scaled 2x, put on
    /// layer 8 with sorting layer 1 and order 10, and plays run; exceptions are logged, not thrown.
    /// </summary>
    private void SetAvatar(UnitResource resource = null) {
        ClearAvatar();
        if (this.gameObject.activeInHierarchy) {
            try {
                GameObject go = UnitFactory.Instance.CreateUnitAnim(_heroInfo.heroConfig.id);
                _heroAvatar = go.GetComponent<Hero>();
                _heroAvatar.transform.parent = AvatarContainer.transform;
                _heroAvatar.transform.localPosition = Vector3.zero;
                _heroAvatar.transform.localScale = new Vector3(2, 2, 1);
                GameObject g = _heroAvatar.GetComponentInChildren<SmoothMoves.BoneAnimation>().gameObject;
                _heroAvatar.gameObject.layer = 8;
                g.gameObject.layer = 8;
                g.renderer.sortingLayerID = 1;
                g.renderer.sortingOrder = 10;
                _heroAvatar.PlayByName("run");
            } catch (Exception e) {
                Debug.LogError(e.Message);
            }
        }
    }

    public void ShowHero(HeroInfo heroinfo) {
        _step = ProgressStep.Hero;
        HideCard();
        HeroContainer.SetActive(true);
        _heroInfo = heroinfo;

        // The bundle path is built from the hero icon, and the sprite inside it is loaded under
        // the icon's name.
        string rawPath = "textures/hero_getname/" + _heroInfo.heroConfig.icon + ".unity3d";
        _namePath = NativePath.GetRealResPath(rawPath) + rawPath;
        _loader.Load(_namePath, OnNameLoaded);

        LoadAvatar();
    }

    private void OnNameLoaded(object obj) {
        var req = obj as AsyncToken;
        Sprite sprite = (Sprite)req.Response.assetBundle.Load(_heroInfo.heroConfig.icon.ToString(), typeof(Sprite));

        NameSprite.sprite = sprite;
    }

    private void HideHero() {
        HeroContainer.SetActive(false);
        ClearAvatar();
    }

    /// <summary>
    /// Shrinks the card to 0.85 and lifts it 50 units in 0.1s; the text shows the hero's star and
    /// the stone count.
    /// </summary>
    public void ShowHeroStones(int typeid, int number) {
        _step = ProgressStep.Stones;
        HideHero();
        HOTween.Kill(Card.transform);
        HOTween.To(Card.transform, .1f, new TweenParms().Prop("localScale", new Vector3(.85f, .85f, 1)).Prop("localRotation", Quaternion.identity).Prop("localPosition", new Vector3(0, 50, 0)).Ease(EaseType.EaseOutQuint));
        HeroConfig conf = mySingleton<MyHeroManager>.Instance.GetHeroConfig(_current.Config.other_data);
        StoneDesc.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("card_acquired_desc"), conf.star, number);
        StoneContainer.SetActive(true);
        _cardUsed = false;
    }

    private void HideStones() {
        StoneContainer.SetActive(false);
    }

    public TutorialActivatorID ActivatorID { get { return TutorialActivatorID.CardAcquired; } }

    /// <summary>
    /// Registers UI triggers for whichever of the first two tutorial items are unfinished: item 0
    /// on the tap area, item 1 on the button. config.items needs at least two entries.
    /// </summary>
    public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e) {
        Debug.Log("ActiveTutorialUI");
        int count = 0;
        TutorialTrigger_UI trigger;
        if (!mySingleton<MyTutorialManager>.Instance.IsFinishedTrigger(config.items[count])) {
            trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[count]);
            trigger.UIItem = SimulateItem;
            mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
        }
        count++;
        if (!mySingleton<MyTutorialManager>.Instance.IsFinishedTrigger(config.items[count])) {
            trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[count]);
            trigger.UIItem = Button;
            mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
        }
        return true;
    }

    public void DeactiveTutorialUI() {
    }
}
