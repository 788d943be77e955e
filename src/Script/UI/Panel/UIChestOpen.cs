/*
 * Shows a chest draw result as a popup: an opening effect plays, then each won item flies from the
 * effect into a grid, and finally the repeat and close buttons appear. SetChestResult stores the
 * message and builds the display at once if the popup is active, otherwise on activation. A
 * HOTween Sequence chains the item tweens and pauses on hero cards while another view is shown.
 * Deactivation marks the display paused, so the next activation resumes the sequence instead of
 * rebuilding it.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using proto;
using System;

public class UIChestOpen : UIPopBase, ITutorialActivator {

    public UIChestGoodsItem Prefab_Item;
    public GameObject ButtonContainer;
    public GameObject EffectContainer;
    public GameObject ItemContainer;
    public tk2dUIItem ButtonOncemore;
    public tk2dUIItem ButtonClose;
	public TextMesh ButtonOncemoreText;
	public TextMesh ButtonCloseText;
	public tk2dSprite CostIcon;
	public TextMesh Cost;
	public float ChestEffectDelay = 1.5f; 
	public Vector3 EffectEndPosition;

	private readonly List<UIChestGoodsItem> _goodslist = new List<UIChestGoodsItem>();
	private proto.m_goods_treasurebox_open_toc _message;
	private ChestConfig _chestConfig;
    private Sequence _sequence;
	private UIEffect _uiEffect;
	private bool _isEffectShowing;
	/// <summary>
	/// Set on every deactivation and cleared only by Dispose or ContinueToShowEffect; it decides
	/// whether activation rebuilds or resumes.
	/// </summary>
	private bool _isPaused;

	protected override void  _Awake()
	{		
        ButtonOncemore.OnClick += OpenOncemore;
        ButtonClose.OnClick += Close;
		ButtonCloseText.text = mySingleton<MyLanguageManager>.Instance.GetSysText("system_close");
	}

   
	protected override void _OnActived()
	{
		if(_isPaused){
			ContinueToShowEffect();
		}else {
			ShowChestResult();
		}
		mySingleton<MyTutorialManager>.Instance.RegisterTutorialUI(this);
	}

    protected override void _OnDeactived()
	{
        _isPaused = true;
		mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
	}

	protected override void _SetClose()
	{	
        RemoveFromView();
		// Closing also requests the backpack goods list again through the net manager.
		mySingleton<MyNetManager>.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);

	}
	
	protected override void _SetShow()
	{
	}

    public override void Dispose()
    {
        // Clearing _isPaused makes the next activation build a fresh display rather than resume
        // the destroyed one.
        _isPaused = false;
        base.Dispose();
        Clear();
		mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
    }

    protected override void _OnMaskClick()
    { 
    }
	
	private void OpenOncemore()
	{
        
        if (_message != null)
        {
            // Repeats the last draw with the chest ID and count from the stored message.
            mySingleton<MyNetManager>.Instance.goodsController.ChestDrawLottery(_message.box_id, _message.times);
        }
	}

	public void SetChestResult(m_goods_treasurebox_open_toc message) {
		this._message = message;
		if(IsActived){
			ShowChestResult();
		}
	}

	private void Clear(){
        if (_sequence != null)
        {
            // The sequence and every item's tweens are killed before the objects are destroyed, so
            // no tween is left targeting a destroyed transform.
            _sequence.Kill();
            _sequence = null;
        }
		if(_uiEffect != null){
			Destroy(_uiEffect.gameObject);
			_uiEffect = null;
		}
		foreach(var item in _goodslist){
			HOTween.Kill(item.transform);
			Destroy(item.gameObject);
		}
		_goodslist.Clear();
	}

	private void ShowChestResult(){
        if (_message == null)
            return;
		Clear();
		_chestConfig = mySingleton<MyChestManager>.Instance.GetChestConfig(_message.box_id);
		CostIcon.SetSprite("money_icon_" + (int)_chestConfig.price_type);
		// Only a count of exactly 1 shows the single price; any other count shows the ten-draw
		// price and label.
		if(_message.times == 1){
			Cost.text = _chestConfig.price_one.ToString();
			ButtonOncemoreText.text = mySingleton<MyLanguageManager>.Instance.GetSysText("chest_once_more");
		}else{
			Cost.text = _chestConfig.price_ten.ToString();
			ButtonOncemoreText.text = mySingleton<MyLanguageManager>.Instance.GetSysText("chest_10times_more");
		}
        ButtonContainer.SetActive(false);
        ItemContainer.SetActive(false);
		EffectContainer.SetActive(true);

		int totalCount = _message.goods_type_list.Count;
		List<p_goods_type_list> goodslist = new List<p_goods_type_list>();
		// Shuffles by moving random entries into a new list; this empties the message's own list,
		// which is why totalCount is read beforehand.
		while(_message.goods_type_list.Count > 0){
			int rand = UnityEngine.Random.Range(0, _message.goods_type_list.Count);
			goodslist.Add(_message.goods_type_list[rand]);
			_message.goods_type_list.RemoveAt(rand);
		}

		bool isFirst = false;
		Vector2 cellSize = new Vector2();
		Vector2 cellGap = new Vector2(10.0f,10.0f);
		int maxColumn = 1;
		// A single item sits alone at the origin; several items use five columns.
		if(totalCount > 1){
			maxColumn = 5;
		}
		Vector3 startOffset = new Vector3(0.0f, 0.0f);
		// Converts the effect's end point from EffectContainer space into ItemContainer space,
		// lifted 80 units, so each item starts at the chest effect.
		Vector3 effectEndPosLocal = ItemContainer.transform.InverseTransformPoint(EffectContainer.transform.TransformPoint(EffectEndPosition));
		effectEndPosLocal.y += 80.0f;
		_sequence = new Sequence(new SequenceParms().OnComplete(ShowButtons).UpdateType(UpdateType.Update));
		for(int i = 0; i < totalCount; i++){
			UIChestGoodsItem p = Instantiate(Prefab_Item) as UIChestGoodsItem;
			if(!isFirst){
				isFirst = true;
				cellSize = p.Size;
				if(totalCount > 1){
					// Shifts the grid left two cells and up half a row so five columns and two
					// rows center on the container; e.g. item 7 is column 2, row 1, landing at x 0
					// and y minus half a row step.
					startOffset.Set(-(cellSize.x + cellGap.x) * 2.0f, (cellSize.y + cellGap.y)/2.0f, 0.0f);
				}
			}
			p.transform.parent = ItemContainer.transform;

			p.EffectStartPosition = effectEndPosLocal;
			p.EffectEndPosition = new Vector3(i % maxColumn * (cellSize.x + cellGap.x), -Mathf.Floor(i / (float)maxColumn) * (cellSize.y + cellGap.y), 0.0f) + startOffset;
			p.transform.localPosition = effectEndPosLocal;
			// Items start at zero scale on the effect point and grow to full size while moving to
			// their cell.
			p.transform.localScale = Vector3.zero;
			p.SetData(goodslist[i]);
			_goodslist.Add(p);
			// Appended tweens run one after another, 0.25 seconds each, and the sequence's
			// completion shows the buttons.
			_sequence.Append(
				HOTween.To(p.transform, 0.25f, new TweenParms().Prop("localPosition", p.EffectEndPosition).Prop("localScale", Vector3.one)
				.Ease(EaseType.EaseOutQuint)
				.OnComplete(OnItemStep, p)
				.UpdateType(UpdateType.Update)));
		}

		// Only Normal and VIP box IDs create an opening effect.
		switch(_message.box_id){
		case (int)ChestType.Normal:
			_uiEffect = UIFactory.Instance.CreateUIEffect(UIEffectType.chest_open1);
			break;
		case (int)ChestType.VIP:
			_uiEffect = UIFactory.Instance.CreateUIEffect(UIEffectType.chest_open2);
			break;
		}

		if(_uiEffect != null){
			_uiEffect.Play(EffectContainer.transform, Vector3.zero, 0, null);
		}
		ShowChest();
	}

	private void ShowChest(){
		if(_uiEffect != null){	
			// After ChestEffectDelay the effect slides to EffectEndPosition over 0.3 seconds, and
			// only then do the items start.
			HOTween.To(_uiEffect.transform, 0.3f, new TweenParms()
				.Prop("localPosition", EffectEndPosition)
				.Delay(ChestEffectDelay)
				.OnComplete(ShowItems));
		}
	}

	private void ShowItems(){
		ItemContainer.SetActive(true);
		_sequence.Play();
		_goodslist.ForEach(
			delegate(UIChestGoodsItem item) {
				// Items whose tween has not yet finished are forced back to zero scale so they
				// stay hidden until their turn.
				if(!item.EffectEnd){
					item.transform.localScale = Vector3.zero;
				}		
			}
		);
	}

	private void OnItemStep(TweenEvent e) {
		UIChestGoodsItem item = e.parms[0] as UIChestGoodsItem;
		item.EffectEnd = true;
		if(item.Goods.Config.type == GoodsType.HeroCard){
			// A hero card halts the chain and hands its goods to the model manager; the sequence
			// resumes through ContinueToShowEffect when this popup is activated again.
			_sequence.Pause();
			mySingleton<MyModelManager>.Instance.AddModel(new model.HeroCardShowModel{HeroCardGoods = item.Goods}, false);
		}
	}

	private void ContinueToShowEffect(){
		_isPaused = false;
		_sequence.Play();
		_goodslist.ForEach(
			delegate(UIChestGoodsItem item) {
				if(!item.EffectEnd){
					item.transform.localScale = Vector3.zero;
				}		
			}
		);
	}

	private void ShowButtons(){
        ButtonContainer.SetActive(true);
	}

    public TutorialActivatorID ActivatorID
    {
        get { return TutorialActivatorID.ChestOpen; }
    }

    public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
    {
        // Only the config's first item is checked; if that trigger is unfinished, a UI trigger is
        // bound to the close button, and true is returned either way.
        if (!mySingleton<MyTutorialManager>.Instance.IsFinishedTrigger(config.items[0]))
        {
            TutorialTrigger_UI uiTrigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            uiTrigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
            uiTrigger.UIItem = ButtonClose;
            mySingleton<MyTutorialManager>.Instance.RegisterTrigger(uiTrigger);
        }

        return true;
    }

    public void DeactiveTutorialUI()
    {
    }
}
