/*
 * Shows a popup of dungeon farm results with one card per wave and an optional card for extra
 * drops, revealing the cards one after another. SetResult stores the result and clears old cards;
 * _SetShowComplete then builds the cards from it, merging repeated goods and sorting them. It
 * stacks the cards vertically and appends each card's scale-in tweens to one shared HOTween
 * Sequence. As each card starts to appear, the scroll content grows and scrolls to the end.
 * Closing stays blocked until the sequence completes, which shows the close button, re-enables
 * swiping and invokes the caller's callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using proto;
using System;

public class UIDungeonFarmItem : MonoBehaviour
{
    public enum ItemType
    {
        NormalDrop,
        ExtraDrop
    }

    public int Index;
    public List<Transform> AnimationItemList;
    public GameObject ItemContainer;
    public tk2dSlicedSprite ItemBgTemplate;
    public UIGoodsItem DropItemTemplate;
    public Vector2 Size;
    public float AreaWidth;
    public Vector2 ItemSize;
    public Vector2 ItemGap;
    public Vector2 ItemOffset;
    public int ItemColumn;
    public TextMesh Title;
    public ItemType Type;
    public TextMesh TextExp;
    public TextMesh TextCoin;

	public Action<UIDungeonFarmItem> OnShowStart;
	public Action<UIDungeonFarmItem> CompleteCallback;
    private readonly List<UIGoodsItem> _drops = new List<UIGoodsItem>();
    private readonly List<tk2dSlicedSprite> _dropBgs = new List<tk2dSlicedSprite>();

    /// <summary>
    /// Appends this card's tweens to the shared sequence in order: each AnimationItemList transform
    /// for 0.3s, then each drop for 0.1s. Only the first tween's OnStart activates the card, hides
    /// the drops and raises OnShowStart, so the scroll follow-up fires once per card.
    /// </summary>
    public void PushSequence(Sequence sequence)
    {
		bool isFirst = true;
		foreach(var item in AnimationItemList){
			// Starting at zero scale keeps each part hidden until its own tween runs.
			item.localScale = Vector3.zero;
			if(isFirst){
				isFirst = false;
				sequence.Append(
					HOTween.To(item.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one)
				    .Ease(EaseType.EaseInOutQuint)
					.OnStart(delegate{
					    gameObject.SetActive(true);
						foreach(var drop in _drops){
							drop.transform.localScale = Vector3.zero;
						}
						if(OnShowStart != null){
							OnShowStart(this);
						}
					})
				    .UpdateType(UpdateType.Update)));	
			}else{
				sequence.Append(HOTween.To(item.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one)
				    .Ease(EaseType.EaseInOutQuint)
				    .UpdateType(UpdateType.Update)));	
			}			
		}
		foreach(var drop in _drops){
			drop.transform.localScale = Vector3.zero;
			sequence.Append(HOTween.To(drop.transform, 0.1f, new TweenParms().Prop("localScale", Vector3.one)
				 .Ease(EaseType.EaseOutBack)
				.UpdateType(UpdateType.Update)));	
		}

		// Pauses one second after this card before the next card's tweens begin.
		sequence.AppendInterval(1.0f);
    }

    /// <summary>
    /// The new drop is neither parented nor positioned here; UpdateDrops must be called after all
    /// drops are added.
    /// </summary>
    public void AddDrops(GoodsNode goods)
    {
        UIGoodsItem p = Instantiate(DropItemTemplate) as UIGoodsItem;
        p.gameObject.SetActive(true);
        p.SetData(goods);
        _drops.Add(p);
    }

    /// <summary>
    /// Lays drops out in rows of ItemColumn, each row on its own background. ItemColumn must be
    /// positive, since i % 0 throws.
    /// </summary>
    public void UpdateDrops()
    {
        int totalCount = _drops.Count;
        tk2dSlicedSprite bg = null;
        for (int i = 0; i < totalCount; i++)
        {
            UIGoodsItem drop = _drops[i];
            // With ItemColumn 4, i = 5 gives row 1 and column 1, so x = ItemOffset.x + (ItemSize.x
            // + ItemGap.x).
            int line = Mathf.FloorToInt((float)i / (float)ItemColumn);
            // Rows that already exist are reused, so a repeat call does not duplicate backgrounds.
            if (line >= _dropBgs.Count)
            {
                bg = Instantiate(ItemBgTemplate) as tk2dSlicedSprite;
                bg.transform.parent = ItemContainer.transform;
                // Each row sits 5 units below the previous one.
                bg.transform.localPosition = new Vector3(0, -line * (bg.dimensions.y + 5), 0);
                _dropBgs.Add(bg);
            }
            else
            {
                bg = _dropBgs[line];
            }
            int column = i % ItemColumn;
            drop.transform.parent = bg.transform;
            drop.transform.localPosition = new Vector3(ItemOffset.x + column * (ItemSize.x + ItemGap.x), ItemOffset.y);
        }
        // Height is the container's offset plus the bottom of the last row. A container at y -40
        // and a last row at y -80 with height 75 give 40 + 80 + 75 = 195. With no drops, only the
        // offset counts.
        Size.y = -ItemContainer.transform.localPosition.y;
        if (bg != null)
        {
            Size.y = Size.y - bg.transform.localPosition.y + bg.dimensions.y;
        }
    }

    /// <summary>
    /// Drops were parented to the row backgrounds, so destroying the backgrounds removes them as
    /// well.
    /// </summary>
    public void Dispose()
    {
        foreach (var item in _dropBgs)
        {
            Destroy(item.gameObject);
        }
        _drops.Clear();
        _dropBgs.Clear();
    }
}

public class UIDungeonFarmResult : UIPopBase
{
    public tk2dUIScrollableArea ScrollArea;
    public GameObject Container;
    public tk2dUIItem ButtonClose;
    private readonly List<UIDungeonFarmItem> _items = new List<UIDungeonFarmItem>();
    private Sequence _tweenSequence;
    private float _height;
    private proto.m_dungeon_farm_toc _farmResult;
    /// <summary>
    /// Gates closing, both through the mask and through the button, until the whole reveal has
    /// played.
    /// </summary>
    private bool _effectCompleted;
	private System.Action _callback;

    protected override void _Awake()
    {
        _height = 0f;
        ButtonClose.OnClick += OnButtonCloseClick;
    }

    protected override void _OnActived()
    {
		Debug.Log("_OnActived " + this.name);
        // The close button stays hidden while the reveal is still running.
        ButtonClose.gameObject.SetActive(_effectCompleted);
        if (_tweenSequence != null)
        {
            _tweenSequence.Play();
            // Swiping is off during playback because OnItemShowStart drives the scroll position.
            ScrollArea.allowSwipeScrolling = false;
        }
    }

    protected override void _OnMaskClick()
    {
        if (!_effectCompleted)
            return;
        Close();
    }

    protected override void _OnDeactived()
    {
        if (_tweenSequence != null)
        {
            // The sequence is paused, not killed, so reactivating the popup resumes it where it
            // stopped.
            _tweenSequence.Pause();
        }
    }

    protected override void _SetShowComplete()
    {
        if (_farmResult != null)
        {
            foreach (var item in _farmResult.drops)
            {
                AddDrops(item);
            }
			// The extra card is built only when extra drops exist.
			if(_farmResult.drops_extra.Count > 0){
				AddDropExtra(_farmResult.drops_extra);
			}

            // Any earlier sequence is killed so that two reveals never run at once.
            if (_tweenSequence != null)
            {
                _tweenSequence.Kill();
                _tweenSequence.Clear();
                _tweenSequence = null;
            }
            ScrollArea.allowSwipeScrolling = false;
            _tweenSequence = new Sequence(new SequenceParms().OnComplete(OnResultShowComplete));
            // Layout appends to _tweenSequence, so it must run after the sequence is created.
            Layout();
            _effectCompleted = false;
            if (IsActived)
            {
                _tweenSequence.Play();
            }
        }
    }

    private void OnButtonCloseClick()
    {
        Close();
    }

    /// <summary>
    /// Only stores the data and removes previous cards. The cards are built later, in
    /// _SetShowComplete.
    /// </summary>
    public void SetResult(proto.m_dungeon_farm_toc result, System.Action callback)
    {
        _farmResult = result;
		_callback = callback;
        Clear();
    }

    private void AddDrops(proto.p_dungeon_dungeon_drops drops)
    {
        GameObject container = UIFactory.Instance.CreateDungeonFarmItem((int)UIDungeonFarmItem.ItemType.NormalDrop);
        UIDungeonFarmItem item = container.GetComponent<UIDungeonFarmItem>();
        item.TextExp.text = drops.exp.ToString();
        item.TextCoin.text = drops.coin.ToString();
        item.transform.parent = Container.transform;
        item.gameObject.SetActive(true);

        // Merges entries by goods_tid. Entries for tid 100 with num 2 and num 3 become one node
        // with Number 5.
        Dictionary<int, GoodsNode> merge = new Dictionary<int, GoodsNode>();
        foreach (var goods in drops.drops)
        {
            GoodsNode node;
            if (merge.TryGetValue(goods.goods_tid, out node))
            {
                node.Number += goods.num;
            }
            else
            {
				merge.Add(goods.goods_tid, new GoodsNode().Init(1, goods.goods_tid, goods.num, 0, 1, 0, mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(goods.goods_tid), -1));
            }
        }
		List<GoodsNode> goodslist = new List<GoodsNode>();
		foreach(var goods in merge.Values){
			goodslist.Add(goods);
		}
		// Sorts by descending TypeId.
		goodslist.Sort(delegate(GoodsNode gx, GoodsNode gy) {
			return gy.TypeId - gx.TypeId;
		});

        foreach (var goods in goodslist)
        {
            item.AddDrops(goods);
        }
        item.UpdateDrops();
        // Index is the number of cards before this one, so the title of the first wave shows 1.
        item.Index = _items.Count;
		item.Title.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeonfarm_waves"), item.Index + 1);
        _items.Add(item);
    }

	private void AddDropExtra(List<proto.p_dungeon_drops> drops)
    {
        GameObject container = UIFactory.Instance.CreateDungeonFarmItem((int)UIDungeonFarmItem.ItemType.ExtraDrop);
        UIDungeonFarmItem item = container.GetComponent<UIDungeonFarmItem>();
        item.transform.parent = Container.transform;
        item.gameObject.SetActive(true);

        Dictionary<int, GoodsNode> merge = new Dictionary<int, GoodsNode>();
		foreach (var goods in drops)
        {
            GoodsNode node;
            if (merge.TryGetValue(goods.goods_tid, out node))
            {
                node.Number += goods.num;
            }
            else
            {
				merge.Add(goods.goods_tid, new GoodsNode().Init(1, goods.goods_tid, goods.num, 0, 1, 0, mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(goods.goods_tid), -1));
            }
        }
		List<GoodsNode> goodslist = new List<GoodsNode>();
		foreach(var goods in merge.Values){
			goodslist.Add(goods);
		}
		goodslist.Sort(delegate(GoodsNode gx, GoodsNode gy) {
			return gy.TypeId - gx.TypeId;
		});

		foreach (var goods in goodslist)
        {
            item.AddDrops(goods);
        }
        item.UpdateDrops();
        item.Index = _items.Count;
        // The extra card still gets an Index, but its title carries no wave number.
        item.Title.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("dungeonfarm_extra"));
        _items.Add(item);
    }

    private void Layout()
    {
        _height = 0f;
        foreach (var item in _items)
        {
            // Stacks the cards downward with a 15 unit offset. A first card at -15 with Size.y 195
            // puts the next card at -210.
            item.transform.localPosition = new Vector3(0, -_height - 15.0f, 0);
            _height += item.Size.y;
			item.OnShowStart = OnItemShowStart;
            item.PushSequence(_tweenSequence);
        }
    }

    public void Clear()
    {
        if (_tweenSequence != null)
        {
            _tweenSequence.Kill();
            _tweenSequence.Clear();
            _tweenSequence = null;
        }
        _height = 0f;
        ScrollArea.SetScrollPercentWithoutEvent(0f);
        // Walking backward keeps RemoveAt from shifting items that have not been visited yet.
        for (int i = _items.Count - 1; i >= 0; i--)
        {
            UIDungeonFarmItem item = _items[i];
            item.Dispose();
            UIFactory.Instance.DestroyDungeonFarmItem(item.gameObject,(int)item.Type);
            _items.RemoveAt(i);
        }
    }

    /// <summary>
    /// Runs once the whole sequence has finished, unlocking closing and scrolling.
    /// </summary>
    private void OnResultShowComplete()
    {
		ButtonClose.gameObject.SetActive(true);
        _effectCompleted = true;
        ScrollArea.allowSwipeScrolling = true;
		if(_callback != null){
			_callback();
		}
    }

	private void OnItemShowStart(UIDungeonFarmItem item){
		// Extends the content to the bottom of the card that is starting, then tweens the scroll
		// to the end. A card at y -210 with Size.y 195 gives a length of 405.
		ScrollArea.ContentLength = -item.transform.localPosition.y + item.Size.y;
		HOTween.To(ScrollArea, 0.3f, new TweenParms().Prop("Value", 1.0f));
	}
}
