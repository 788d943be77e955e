/*
 * A chest on a dungeon chapter map that shows locked, current or passed art and opens when
 * clicked. SetNodeData stores the chest state and drives SetState, which picks the look. Only the
 * current state creates a looping effect, and the locked and passed states destroy it. A click on
 * a locked chest of type Chest_0 or above shows a reward preview tip. A click on the current chest
 * plays the effect once and then asks the server to open it.
 */
using UnityEngine;

public class UIDungeonChapterChest : AbstractUIBase
{
	public int ID;
	public DungeonChapterChestType ChestType;

	public tk2dSpriteCollectionData SpriteCollection;
	public tk2dSprite Body;
	public tk2dSprite Halo;

	public string Body_Locked;
	public string Body_Current;
	public string Body_Passed;

	public string Halo_Current;
	public string Halo_Passed;

	UIDungeonChapterNodeState _state;
	public UIDungeonChapterNodeState State
	{
		get { return _state; }
	}

	public tk2dUIItem UIItem;

	public void SetNodeData(DungeonChestState data)
	{
		_data = data;
		_opening = false;
		// A null chest state is shown as passed, and setting new data also clears any pending
		// open.
		SetState(_data == null ? UIDungeonChapterNodeState.Passed : _data.state);
	}

	public void SetState(UIDungeonChapterNodeState state)
	{
		_state = state;
		switch (_state)
		{
			case UIDungeonChapterNodeState.Locked:
				SetLocked();
				break;
			case UIDungeonChapterNodeState.Current:
				SetCurrent();
				break;
			case UIDungeonChapterNodeState.Passed:
				SetPassed();
				break;
			// None is drawn the same way as Passed.
			case UIDungeonChapterNodeState.None:
				SetPassed();
				break;
			default:
				break;
		}
	}

	protected override void _OnEnable()
	{
		if (UIItem == null)
		{
			UIItem = base.GetComponent<tk2dUIItem>();
		}

		if (UIItem != null)
		{
			// The handler is added on enable and removed on disable, so re-enabling does not
			// subscribe it twice.
			UIItem.OnClick += OnItemClick;
			UIItem.UpdateParent();
		}
	}

	protected override void _OnDisable()
	{
		if (UIItem != null)
		{
			UIItem.OnClick -= OnItemClick;
			UIItem.RemoveParent();
		}
	}

	void OnItemClick()
	{
		if (_data == null) return;

		// The effect exists only in the current state, so a missing effect means the chest is
		// locked or passed.
		if (_effect == null)
		{
			//显示tips~
			if (_state == UIDungeonChapterNodeState.Locked && ChestType >= DungeonChapterChestType.Chest_0)
			{
				if (_tips == null)
				{
					// The tip is created once and reused for later clicks.
					_tips = UIFactory.Instance.CreateTipInstance<ChapterChestTips>(TipsType.tip_ChapterChest);
					var cam = tk2dUIManager.Instance.GetUICameraForControl(_tips.gameObject);
					_tips.transform.position = cam.transform.position;
				}
				var config = _data.config;
				// The reward arrays are cloned, so the tip gets copies rather than the config's
				// own arrays.
				AwardData award = new AwardData()
				{
					goods_tid = config.goods_tid.Clone() as int[],
					goods_num = config.goods_num.Clone() as int[],
				};

				_tips.Show();
				_tips.SetAwards(award);
			}
		}
		else
		{
			// _opening blocks repeat taps until the effect's callback has sent the open request.
			if (_state == UIDungeonChapterNodeState.Current && !_opening)
			{
				_opening = true;
				_effect.Play(this.transform, Vector3.zero, 1, SendOpen);

			}
		}
	}

	void SendOpen(UIEffect effect)
	{
		_opening = false;
		mySingleton<MyNetManager>.Instance.dungeonController.ChestOpen(_data.config.id);
	}

	protected virtual void SetPassed()
	{
		if (Body != null && !string.IsNullOrEmpty(Body_Passed))
		{
			Body.gameObject.SetActive(true);
			Body.SetSprite(Body_Passed);
		}
		if (_effect != null)
		{
			_effect.Destroy();
			_effect = null;
		}
	}

	protected virtual void SetLocked()
	{
		if (Body != null && !string.IsNullOrEmpty(Body_Locked))
		{
			Body.gameObject.SetActive(true);
			Body.SetSprite(Body_Locked);
		}
		if (_effect != null)
		{
			_effect.Destroy();
			_effect = null;
		}
	}

	protected virtual void SetCurrent()
	{
		if (Body != null && !string.IsNullOrEmpty(Body_Current))
		{
			Body.SetSprite(Body_Current);
			// The body sprite is hidden while the effect stands in for it; chest types below
			// Chest_0 get a half-size effect.
			Body.gameObject.SetActive(false);

			if (_effect == null)
			{
				_effect = UIFactory.Instance.CreateUIEffect(UIEffectType.dungeon_chest);
			}
			_effect.transform.localScale = ChestType >= DungeonChapterChestType.Chest_0 ? Vector3.one : new Vector3(0.5f, 0.5f, 1f);
			_effect.Play(this.transform, Vector3.zero);
		}
	}

	Color _colorStep = new Color(0, 0, 0, 0.002f);
	DungeonChestState _data;
	UIEffect _effect;
	ChapterChestTips _tips;
	bool _opening = false;

	public DungeonChestState Data 
	{
		get { return _data; }
	}
}
