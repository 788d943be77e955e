/*
 * Shows a story dialogue panel that steps through a StoryTalkConfig line by line. SetContent
 * resets the position and shows the first line, and each Next call moves to the following one. For
 * each line, SetTalk works out the speaking hero, wraps the text, places the name plate on one
 * side and loads the portrait sprite from an asset bundle through one loader that queues requests.
 * The panel slides up from y = -200 when shown and back down when hidden.
 */
using System;
using System.Text.RegularExpressions;
using Holoville.HOTween;
using Misc.Networking.Rpc;
using Misc.Networking.Rpc.Multiplicators;
using UnityEngine;
using System.Collections.Generic;

public class TutorialStory : TutorialDisplayBase
{
	public tk2dCameraAnchor Anchor;
	public tk2dUILayout Layout;
	public tk2dSlicedSprite Background;
	public tk2dSprite HeroNameBg;
	public TextMesh HeroName;
	public GameObject HeroContainer;
	public TextMesh Content;
	public SpriteRenderer Portrait;

	protected override void _Awake()
	{
		var pos = Layout.transform.localPosition;
		_size = GameUtility.GetUIAdaptResolution(gameObject);
		// The bounds span the full adapted width, from the bottom edge up to the layout's own y. A
		// size of 1136×640 with pos.y 200 gives (-568,-320) to (568,-120).
		Layout.SetBounds(new Vector3(-_size.x / 2,-_size.y/2), new Vector3(_size.x/2,-_size.y/2 + pos.y, 0));

		Anchor.AnchorCamera = tk2dUIManager.Instance.GetUICameraForControl(gameObject);
		// _x is the name plate's inset from the left or right edge, used by SetTalk.
		_x = 240f;
	}

	protected override void _SetHide()
	{
		HOTween.Kill(transform);
		TweenParms tempParms = new TweenParms();
		tempParms.OnComplete(OnTweenComplete);
		tempParms.Prop("localPosition", new Vector3(0, -200, transform.localPosition.z));
		tempParms.Ease(EaseType.EaseInQuint);
		HOTween.To(transform, 0.1f, tempParms);
        // The portrait is released at once, before the 0.1 s slide-down ends.
        ClearAvatar();
	}
	
	private void OnTweenComplete()
	{
		gameObject.SetActive(false);
	}
	
	protected override void _SetShow()
	{
		HOTween.Kill(transform);
		gameObject.SetActive(true);

        // Snaps below the screen first, so each show slides up the same 200 units.
        transform.localPosition = new Vector3(0, -200, transform.localPosition.z);
		HOTween.To(transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0, 0, transform.localPosition.z)).Ease(EaseType.EaseOutQuint));
	}

    private StoryTalkConfig _config;
    private int _index;
    private HeroConfig _heroConfig;
    private List<Hero> _heroes;

    public void SetContent(StoryTalkConfig config)
    {
        _config = config;
        // -1 means the first Next call moves to index 0.
        _index = -1;
        _heroes = mySingleton<MyBattleManager>.Instance.leftHeros;
        Next();
    }

    public void SetTriggerHero(int hero_id)
    {
        _trigger_hero = hero_id;
    }

	public bool Next()
    {
        _index++;

        // An item_id of 0 ends the sequence early, as does running past the array. content and
        // param are read at the same index.
        if (_index < _config.item_id.Length && _config.item_id[_index] != 0) {
            SetTalk(_config.item_id[_index], _config.content[_index], _config.param[_index]);
            return true;
        } else {
            return false;
        }
    } 

    private void SetTalk(int item_id, string content, int param)
    {
        // -1 picks a random hero from the left side (Random.Range has an exclusive upper bound for
        // ints) and uses its icon id. -2 uses the id given to SetTriggerHero.
        if (item_id == -1)
        {
            item_id = _heroes[UnityEngine.Random.Range(0, _heroes.Count)].heroFightInfo.icon;
        }
        else if (item_id == -2)
        {
            item_id = _trigger_hero;
        }
        _heroConfig = mySingleton<MyHeroManager>.Instance.GetHeroConfig(item_id);

		
		content = Regex.Unescape(content);
		Content.text = StringUtil.WarpWord(content, 50);
        // A missing config is only logged: the text and layout are still updated, but no portrait
        // is loaded.
        if (_heroConfig == null) {
            Debug.LogError("heroconfig not found:" + item_id);
        }

		Vector3 HeroNameBgPos = HeroNameBg.transform.localPosition;
		_dir = param;
		// A param of 1 puts the plate at x = 240 and leaves the hero unturned. Any other value
		// puts it at size.x - 240, for example 1136 - 240 = 896, and turns the hero 180°.
		if (_dir == 1) {
			HeroNameBgPos.x = _x;
			HeroContainer.transform.localRotation = Quaternion.AngleAxis(0, Vector3.up);
		} else {
			HeroNameBgPos.x = _size.x - _x;
			HeroContainer.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
		}
		HeroNameBg.transform.localPosition = HeroNameBgPos;
		ClearAvatar ();
					//设置英雄头像
        if (_heroConfig != null) {
            HeroName.text = _heroConfig.name;
	        string portrait_file = "textures/portrait/"+_heroConfig.icon + ".unity3d";
	        string portrait_path = NativePath.GetRealResPath(portrait_file) + portrait_file;
	        // Remembered so OnBundleLoaded acts only on the most recently requested portrait.
	        _path_portrait = portrait_path;

	        _loader.Load(portrait_path, OnBundleLoaded);
        }
    }

	private string _path_portrait;
	public void ClearAvatar()
	{
		if (Portrait.sprite != null)
		{
			// The sprite is unloaded so repeated talks don't keep old portraits in memory.
			Resources.UnloadAsset(Portrait.sprite);
			Portrait.sprite = null;
		}
	}

	private void OnBundleLoaded(object result)
	{
		var token = result as AsyncToken;
		// If a newer talk has changed _path_portrait, the check uses that path, so an older bundle
		// never replaces the current portrait.
		if (_loader.HasLoaded(_path_portrait))
		{
			ClearAvatar();
			Sprite sp = (Sprite)_loader.Get(_path_portrait).Load(_heroConfig.icon.ToString(), typeof(Sprite));
			Portrait.sprite = sp;
		}

		_loader.UnloadAll (false);
	}

	private Vector2 _size;
	private float _x;
	private int _trigger_hero;

	/// <summary>
	/// One request at a time, served first in, first out.
	/// </summary>
	private BundleLoaderBase _loader = new BundleLoaderBase
	{
		Connector = new HttpConnector
		{
			MaxConcurrentRequests = 1,
			ConcurencyMode = ConcurencyMode.FifoQueued
		}
	};

	private int _dir;
	private Hero _heroAvatar;
}
