/*
 * Runs the server selection screen and several hero-related UI pieces. UIGateway downloads a
 * bundle from the gateway URL and parses its JSON rules into sections grouped by type. It restores
 * the last chosen server from PlayerPrefs, lets the player switch section and server, and on Enter
 * passes the chosen address to the network layer. The static SERVER_ID and SECTION are read by the
 * gateway and section row items to draw their highlights. HeroCard assembles a card from two art
 * bundles, HeroDetailSubUI slides a panel in and out, and UIConsumableHerolist tallies item use
 * per hero and sends it in one request when disposed.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Misc.Networking.Rpc.Multiplicators;
using proto;

public class UIGateway : AbstractUIBase {

	/// <summary>
	/// Shared selection state, written by SetServerID and SetGateways; SERVER_CONFIG stays null
	/// until a server id resolves, and EnterGame does nothing while it is null.
	/// </summary>
	public static int SERVER_ID;
	public static GatewaySectionConfig SECTION;
	public static GatewayConfig SERVER_CONFIG;

	/// <summary>
	/// Raised at the end of OnBundleLoaded, after the gateway data is parsed and an initial server
	/// has been selected.
	/// </summary>
	public event Action OnGatewayInit;

	public GameObject Container_List;
	public GameObject Container_Selected;

	public UIGatewayItem Selected;
	public tk2dUIItem SelectedUIItem;

	public UIGatewayItem Current;

	public GridLayout GatewayList;
	public GridLayout GatewaySectionList;

	public tk2dUIProgressBar Progress;
	public TextMesh ProgressDesc;

	public tk2dUIItem ButtonEnter;

	public string Account { get; set;}

	/// <summary>
	/// Null until OnBundleLoaded parses it; GetServer and UpdateGateways dereference it, so they
	/// can only run after the load.
	/// </summary>
	private GatewayJsonData _gatewayJsonData;

	[AssetBundleAttribute("","",AssetBundleAttribute.AssetType.UNITYOBJECT)]
	public UpdateUtil update;

	private string _url = string.Empty;
	
	/// <summary>
	/// Ends up as the id of the last rule, in file order, whose state is not maintaining; stays -1
	/// if every rule is in maintenance.
	/// </summary>
	private int _lastAvailServerID = -1;

	/// <summary>
	/// Handle of the pending gateway download, polled by CheckProgress and cancelled and cleared on
	/// timeout or fault.
	/// </summary>
	private Misc.Networking.Rpc.AsyncToken _token;
	public TextMesh Label_LastLogin;
	public TextMesh Label_AllServer;

	/// <summary>
	/// Both lists are handed to the grids by reference; _list_sections is filled once, and its
	/// emptiness tells _OnActived whether the gateway data still needs loading.
	/// </summary>
	private List<IGridDataHolder> _list_gateways = new List<IGridDataHolder>();
	private List<IGridDataHolder> _list_sections = new List<IGridDataHolder>();

	/// <summary>
	/// Shares the connector of the MyHttpConnector singleton, so the handlers hooked in _Awake sit
	/// on that shared connector until OnBundleLoaded restores them.
	/// </summary>
	private Misc.Networking.Rpc.Multiplicators.BundleLoaderBase _loader = new Misc.Networking.Rpc.Multiplicators.BundleLoaderBase()
		{
			Connector = mySingleton<MyHttpConnector>.Instance.NetworkConnector
		};

	protected override void _Awake ()
	{
		GatewaySectionList.OnItemClick += OnSeccionItemClick;
		GatewayList.OnItemClick += OnGatewayItemClick;
		// Plain assignment rather than +=, so tapping the current-server row behaves exactly like
		// tapping a row in the list.
		Current.OnClick = OnGatewayItemClick;
		SelectedUIItem.OnClick += ShowGateways;
		ButtonEnter.OnClick += EnterGame;

		// Timeouts and any other fault both lead to the retry dialog.
		_loader.Connector.OnTimeout.Connect(OnConnectTimeout);
		_loader.Connector.FaultHandler = (obj) => {OnConnectTimeout();};
	}

	protected override void _Start ()
	{
		base._Start();
		ProgressDesc.text = mySingleton<MyLanguageManager>.Instance.GetSysText("gateway_loaddesc");
		Label_LastLogin.text = mySingleton<MyLanguageManager>.Instance.GetSysText("gateway_lastlogin");
		Label_AllServer.text = mySingleton<MyLanguageManager>.Instance.GetSysText("gateway_allserver");
	}

	/// <summary>
	/// Cancels and disposes the connector, then shows a fatal message whose retry button calls
	/// _OnActived; because _list_sections is still empty, that call starts a fresh download.
	/// </summary>
	private void OnConnectTimeout(params object[] parameters)
	{
		_loader.Connector.Cancel(_token);
		_loader.Connector.Dispose();
		_token = null;

		mySingleton<MyUIManager>.Instance.UI_FatalMessage.Message(
			mySingleton<MyLanguageManager>.Instance.GetSysText("gateway_failed"), 
			mySingleton<MyLanguageManager>.Instance.GetSysText("gateway_retry"), 
			() => {
				_OnActived();
			});
	}

	private void EnterGame()
	{
		Account = mySingleton<UserInfo>.Instance.accid;  // 测试sdk获取accid再设置。
		// The server is entered only when an account id and a resolved server config both exist;
		// otherwise the tap is silently ignored.
		if ( !string.IsNullOrEmpty(Account) && Account.Length > 0 &&SERVER_CONFIG != null )
		{
			mySingleton<MyNetManager>.Instance.ip = SERVER_CONFIG.ip;
			mySingleton<MyNetManager>.Instance.port = SERVER_CONFIG.port;
			mySingleton<MyModelManager>.Instance.AddModel( new model.ConnectServerModel( SERVER_CONFIG.ip, SERVER_CONFIG.port ) );
			mySingleton<UserInfo>.Instance.server_id = SERVER_CONFIG.id;
			MySoundManager.Instance.AssetBundleDownload("mainbgm", null);
		}

	}
	
	private void ShowGateways()
	{
		Container_List.SetActive(true);
		Container_Selected.SetActive(false);
	}
	
	private void HideGateways()
	{
		Container_List.SetActive(false);
		Container_Selected.SetActive(true);
	}

	/// <summary>
	/// Hides both containers while loading; HideProgress afterwards reveals only the
	/// selected-server view, not the list.
	/// </summary>
	private void ShowProgress()
	{
		Progress.gameObject.SetActive(true);
		Container_List.SetActive(false);
		Container_Selected.SetActive(false);
	}
	
	private void HideProgress()
	{
		Progress.gameObject.SetActive(false);
		Container_List.SetActive(false);
		Container_Selected.SetActive(true);
	}
	
	private void OnGatewayItemClick(UIGridItem obj)
	{
		SetServerID( (obj as UIGatewayItem).Data.id );
		HideGateways();
	}
	
	private void OnSeccionItemClick(UIGridItem obj )
	{
		SetGateways( (obj as UIGatewaySectionItem).Data );
	}

	/// <summary>
	/// Downloads only while no sections are known, so reactivating after a successful load just
	/// shows the screen again. CheckProgress stays connected to the update signal until
	/// OnBundleLoaded disconnects it.
	/// </summary>
	protected override void _OnActived ()
	{
		_url = URL.GetGateway();
		Debug.Log(_url);
		if( _list_sections.Count == 0 )
		{
			ShowProgress();
			_token = _loader.Load(_url, OnBundleLoaded);
			MySystemManager.Instance.UpdateSignal.Connect(CheckProgress);
		}
		gameObject.SetActive(true);
	}

	private void CheckProgress(params object[] parameters)
	{
		if( _token != null )
			Progress.Value = _token.Progress;
	}
	
	/// <summary>
	/// Publishes the chosen id, config and section in the statics, then re-sets both grids so every
	/// row redraws its highlight. The id is persisted under player_server_id so UpdateGateways can
	/// restore it next time; an unknown id leaves SERVER_CONFIG null.
	/// </summary>
	private void SetServerID(int server_id)
	{
		GatewaySectionConfig section;
		SERVER_CONFIG = GetServer(server_id, out section);
		SECTION = section;
		SERVER_ID = server_id;
		GatewayList.SetData(_list_gateways);
		GatewaySectionList.SetData(_list_sections);
		Current.SetData(SERVER_CONFIG);
		Selected.SetData(SERVER_CONFIG);
		PlayerPrefs.SetInt("player_server_id", server_id);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// The break leaves only the inner loop, so scanning goes on through later sections. If the
	/// same id appears in two sections, the later section's entry is returned. Returns null with a
	/// null section when nothing matches.
	/// </summary>
	private GatewayConfig GetServer(int server_id, out GatewaySectionConfig section )
	{
		GatewayConfig ret = null;
		section = null;
		foreach (var sectionConfig in _gatewayJsonData.list) {
			foreach (var gateway in sectionConfig.list) {
				if( gateway.id == server_id )
				{
					ret = gateway;
					section = sectionConfig;
					break;
				}
			}
		}
		return ret;
	}

	private void OnBundleLoaded(object result)
	{
		// Restores the default fault handler and drops the timeout hook, so later failures on the
		// shared connector no longer open this screen's retry dialog.
		_loader.Connector.FaultHandler = Misc.Networking.Rpc.HttpConnector.DefaultFaultHandler;
		_loader.Connector.OnTimeout.Disconnect(OnConnectTimeout);
		AssetBundle bundle = (result as Misc.Networking.Rpc.AsyncToken).Response.assetBundle;
		// The gateway JSON is the text asset named by the platform id; the version text asset from
		// the same bundle goes to the update manager.
		TextAsset txt = (result as Misc.Networking.Rpc.AsyncToken).Response.assetBundle.Load(URL.PlatformID, typeof(TextAsset)) as TextAsset;
		TextAsset versionConfig = (result as Misc.Networking.Rpc.AsyncToken).Response.assetBundle.Load("version", typeof(TextAsset)) as TextAsset;
		mySingleton<MyUpdateManager>.Instance.InitConfig(versionConfig.text);

		Debug.Log(txt.text);
		_gatewayJsonData = LitJson.JsonMapper.ToObject<GatewayJsonData>(txt.text);
		HashSet<string> hashset = new HashSet<string>();
		GatewaySectionConfig current = null;
		int length = _gatewayJsonData.rules.Length;
		for (int i = 0; i < length; i++) {
			GatewayConfig rule = _gatewayJsonData.rules[i];
			// HashSet.Add is true only the first time a type appears, and that creates a new
			// section; every rule is appended to the most recently created section. For example,
			// types A, A, B give A:[1,2] and B:[3].
			if(hashset.Add(rule.type))
			{
				current = new GatewaySectionConfig();
				current.name = rule.type;
				_gatewayJsonData.list.Add(current);
			}
			current.list.Add(rule);
			if( rule.state != GatewayConfig.GatewayState.maintaining )
			{
				_lastAvailServerID = rule.id;
			}
		}
		
		HideProgress();
		MySystemManager.Instance.UpdateSignal.Disconnect(CheckProgress);
		UpdateGateways();
		if (OnGatewayInit != null)
			OnGatewayInit();
		(result as Misc.Networking.Rpc.AsyncToken).Response.assetBundle.Unload(true);
		DorvaDexEventListener.instance.initSdk();
	}
	
	/// <summary>
	/// Replaces the visible server list with the given section's servers and marks that section as
	/// current. GatewaySectionList.Refresh redraws the section rows so their Back highlight follows
	/// SECTION.
	/// </summary>
	private void SetGateways(GatewaySectionConfig sconfig )
	{
		_list_gateways.Clear();

		GatewayConfig last = null;

			foreach (var gateway in sconfig.list) {
				// ?? keeps the first gateway, so last ends up as the section's first entry, not
				// its last.
				last = last ?? gateway;
				_list_gateways.Add(gateway);
			}
		GatewaySectionConfig lastSection = null;
		GatewayConfig serverconfig = GetServer(last.id, out lastSection);
		SECTION = sconfig;
		GatewayList.SetData(_list_gateways);
		GatewaySectionList.Refresh();
	}
	
	/// <summary>
	/// Picks the server to show at startup. The order is the saved PlayerPrefs id if positive, then
	/// _lastAvailServerID, then the first server of the first section. For example, saved 0 and
	/// last available 12 in section B opens section B with server 12 selected.
	/// </summary>
	private void UpdateGateways()
	{
		int server_id = PlayerPrefs.GetInt("player_server_id", 0);
		if( server_id <= 0 )
		{
			server_id = _lastAvailServerID;
		}
		if( server_id <= 0 )
		{
			server_id = _gatewayJsonData.list[0].list[0].id;
		}
		bool isLastServerBelongToSection = false;
		// Runs only while no gateway list exists: it opens the section holding server_id and
		// registers every section for the section grid. This assumes at least one section with at
		// least one server.
		if( _list_gateways.Count == 0 )
		{
			foreach (var section in _gatewayJsonData.list) {
				if( !isLastServerBelongToSection )
				{
					foreach (var item in section.list) {
						if( item.id == server_id )
						{
							SetGateways( section );
							isLastServerBelongToSection = true;
							break;
						}
					}
				}
				_list_sections.Add(section);
			}
		}
		// If the chosen id was not found in any section, selection falls back to the first server
		// of the first section.
		if( !isLastServerBelongToSection )
		{
			server_id = _gatewayJsonData.list[0].list[0].id;
		}
		SetServerID(server_id);
	}
	
	protected override void _OnDestroy()
	{
	}
}


/// <summary>
/// One group of servers built in OnBundleLoaded, named after the rules' shared type value.
/// </summary>
public class GatewaySectionConfig : IGridDataHolder
{
	public string name;
	public List<GatewayConfig> list = new List<GatewayConfig>();
}

public class GatewayConfig : IGridDataHolder
{
	/// <summary>
	/// Values start at 1; UIGatewayItem indexes its localized arrays with value - 1, so
	/// gateway_states and gateway_stateformat need five entries in this order.
	/// </summary>
	public enum GatewayState
	{
		fresh_new = 1,
		full = 2,
		normal = 3,
		empty = 4,
		maintaining = 5,
	}
	public int id;
	public string ip;
	public int port;
	public string name;
	public GatewayState state;
	public string type;
}

public class UIGatewayItem : UIGridItem
{
	public TextMesh ServerID;
	public TextMesh ServerName;
	public TextMesh ServerState;
	public tk2dUIItem UIItem;
	public GameObject Selection;
	public GameObject Line;
	private GatewayConfig _data;

	public GatewayConfig Data
	{
		get{return _data;}
	}
	
	private void Awake()
	{
		UIItem.OnClick += OnItemClick;
	}
	
	private void OnItemClick()
	{
		if( OnClick != null )
			OnClick(this);
	}
	
	/// <summary>
	/// The Line stripe is set from Index before the null check, so empty rows still alternate. Each
	/// text is wrapped in the per-state format string, and the server number is first formatted
	/// with gateway_server, then wrapped.
	/// </summary>
	protected override void DoSetData(IGridDataHolder data)
	{
		_data = data as GatewayConfig;
		if( Line != null )
		{
			Line.SetActive( Index % 2 == 0 );
		}
		if(_data == null)
			return;
		string format = mySingleton<MyLanguageManager>.Instance.GetSysTextArray("gateway_stateformat")[(int)_data.state - 1];
		ServerID.text = string.Format(format, string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("gateway_server"), _data.id)); 
		ServerName.text = string.Format(format, _data.name);
		ServerState.text = string.Format(format, GetState(_data.state));
		if( Selection != null )
		{
			// Highlights the row whose id equals the globally selected server.
			Selection.SetActive( UIGateway.SERVER_ID == _data.id );
		}
	}
	
	private string GetState(GatewayConfig.GatewayState state)
	{
		return mySingleton<MyLanguageManager>.Instance.GetSysTextArray("gateway_states")[(int)state - 1];
	}
}

public class UIGatewaySectionItem : UIGridItem
{
	public TextMesh SectionName;
	public GameObject Line; 
	public GameObject Back;
	public tk2dUIItem UIItem; 
	private GatewaySectionConfig _data;
	
	public GatewaySectionConfig Data
	{
		get{return _data;}
	}
	
	private void Awake()
	{
		UIItem.OnClick += OnItemClick;
	}
	
	private void OnItemClick()
	{
		if( OnClick != null )
			OnClick(this);
	}
	
	protected override void DoSetData(IGridDataHolder data)
	{
		_data = data as GatewaySectionConfig;
		if(_data == null)
			return;
		SectionName.text = _data.name;
		// Compares by reference, so the highlight shows only for the exact section object stored
		// in SECTION.
		Back.SetActive(UIGateway.SECTION == _data);
	}
}

public class UIHandBook : UIPanelBase
{
	public UIHandBook()
	{

	}
}

/// <summary>
/// Shows a hero card: an outline sprite from Resources, star and skill icons, and card art plus a
/// name image loaded from two asset bundles. OnCardCompleted fires once both images are in place.
/// </summary>
public class HeroCard : MonoBehaviour
{
	public event Action<HeroCard> OnCardCompleted; 

	public SpriteRenderer CardSprite, OutlineSprite, NameSprite;
	public tk2dSprite[] Skills;
	public tk2dSprite[] Stars;
	public int SortingLayerID, SortingOrder;
	public string SortingLayerName;

	private Sprite _outlineTexture;
	private string _path_card, _path_name;
	private HeroConfig _config;
	private BundleLoaderBase _loader = new BundleLoaderBase{
		Connector = new Misc.Networking.Rpc.HttpConnector()
	};

	/// <summary>
	/// Each child renderer's own sorting order, stored so ResetRendererOrders can reapply the
	/// SortingOrder offset from the base value.
	/// </summary>
	private Dictionary<Renderer, int> _renderToOrder = new Dictionary<Renderer, int>();
	private HeroInfo _info;

	private void Awake()
	{
		SetSorting();
	}
		
	/// <summary>
	/// Moves every child renderer to SortingLayerID and offsets its order. For example, a child at
	/// order 2 with SortingOrder 10 ends at 12, and 2 is stored.
	/// </summary>
	public void SetSorting()
	{
		Renderer[] comps = gameObject.GetComponentsInChildren<Renderer>();
		for(int i=0,size=comps.Length;i<size;i++)
		{
			Renderer r = comps[i];
			_renderToOrder[r] = r.sortingOrder;
			r.sortingLayerID = SortingLayerID;
			r.sortingOrder += SortingOrder;
		}
	}
	
	/// <summary>
	/// World size of the outline sprite scaled by its local x and y scale, with z fixed at 1; it is
	/// Vector3.one until an outline is loaded.
	/// </summary>
	public Vector3 Size
	{
		get
		{
			return _outlineTexture == null ? 
				Vector3.one : 
				new Vector3(_outlineTexture.bounds.size.x * OutlineSprite.transform.localScale.x, 
				            _outlineTexture.bounds.size.y * OutlineSprite.transform.localScale.y,
				            (1));
		}
	}

	/// <summary>
	/// Stars come from the hero instance data, but outline and skills come from the config; _config
	/// must be set before Build, which reads its icon.
	/// </summary>
	public void SetHero(HeroInfo info)
	{
		_info = info;
		this.SetOutline(_info.heroConfig.color);
		SetStar(_info.heroData.star);
		SetSkills(_info.heroConfig);
		_config = info.heroConfig;
		Build();
	}
	
	public void SetHero(HeroConfig config)
	{
		this.SetOutline(config.color);
		SetStar(config.star);
		SetSkills(config);
		_config = config;
		Build();
	}

	/// <summary>
	/// Skill arrays are indexed from 1, so slot i shows entry i + 1. An id of 0 or less leaves that
	/// slot's sprite unchanged.
	/// </summary>
	private void SetSkills(HeroInfo info)
	{
		proto.p_hero_skill skill;
		int size = this.Skills.Length;
		for(int i=0;i<size;i++)
		{
			skill = info.heroData.skills[i + 1];
			if(skill.skill_id > 0)
			{
				SkillLvConfigInfo config = mySingleton<MySkillManager>.Instance.GetSkillConfig(skill.skill_id);
				Skills[i].SetSprite(mySingleton<MyResourceManager>.Instance.GetSkillAtlas(), "s" + config.config.icon);
			}
		}
	}

	private void SetSkills(HeroConfig config)
	{
		int size = this.Skills.Length;
		for(int i=0;i<size;i++)
		{
			int skillId = config.skills[i + 1];
			if(skillId > 0)
			{
				SkillLvConfigInfo info = mySingleton<MySkillManager>.Instance.GetSkillConfig(skillId);
				Skills[i].SetSprite(mySingleton<MyResourceManager>.Instance.GetSkillAtlas(), "s" + info.config.icon);
			}
		}
	}

	/// <summary>
	/// Unloads the previous outline before loading the next one; the file name is card_outline
	/// followed by the numeric color value.
	/// </summary>
	private void SetOutline(HeroColor color)
	{
		if(_outlineTexture != null)
		{
			Resources.UnloadAsset(_outlineTexture);
			_outlineTexture = null;
		}
		_outlineTexture = Resources.Load<Sprite>( NativePath.Pkg_UIPath+ "card/card_outline" + (int)color);
		OutlineSprite.sprite = _outlineTexture;
	}
	
	/// <summary>
	/// Shows the first star slots and hides the rest; for example, star 3 with five slots shows
	/// slots 0 to 2.
	/// </summary>
	private void SetStar(int star)
	{
		int size = Stars.Length;
		for (int i = 0; i < size; i++) 
		{
			Stars[i].gameObject.SetActive(i < star);
		}
	}

	/// <summary>
	/// Drops any bundles from an earlier hero, then requests the art and name bundles. Both loads
	/// share one callback.
	/// </summary>
	private void Build()
	{
		_loader.UnloadAll(false);
		string path = "textures/hero_art/" + this._config.icon + ".unity3d";
		_path_card = NativePath.GetRealResPath(path) + path;
		path = "textures/hero_art_name/" + this._config.icon + ".unity3d";
		_path_name = NativePath.GetRealResPath( path ) + path;
		_loader.Load(_path_card, OnBundleLoaded);
		_loader.Load(_path_name, OnBundleLoaded);
	}
	
	private void OnBundleLoaded(object result)
	{
		// The callback runs once per bundle, and the images are applied only after both bundles
		// have arrived. UnloadAll(false) then frees the bundles but keeps the sprites already
		// taken from them.
		if(_loader.HasLoaded(_path_card) && _loader.HasLoaded(_path_name))
		{
			SetImages();
			_loader.UnloadAll(false);
		}
	}
	
	private void SetImages()
	{
		Sprite sprite = (Sprite)_loader.Get(_path_card).Load(this._config.icon + "", typeof(Sprite));
		this.CardSprite.sprite = sprite;
		sprite = (Sprite)_loader.Get(_path_name).Load(this._config.icon + "", typeof(Sprite));
		this.NameSprite.sprite = sprite;
		// Shifts the name sprite right by half its width; for example, a sprite 200 units wide
		// lands at x = 100.
		this.NameSprite.transform.localPosition = new Vector3(sprite.bounds.size.x * 0.5f, 0, 0);

		if(this.OnCardCompleted != null)
		{
			this.OnCardCompleted(this);
		}
	}
	
	private void ResetRendererOrders()
	{
		foreach(var kvp in _renderToOrder)
		{
			kvp.Key.sortingLayerID = SortingLayerID;
			kvp.Key.sortingOrder = SortingOrder + kvp.Value;
		}
	}
	
	/// <summary>
	/// Clears only the displayed sprites; loader bundles and the outline asset are left as they
	/// are.
	/// </summary>
	public void Dispose()
	{
		this.CardSprite.sprite = null;
		this.NameSprite.sprite = null;
	}
}

/// <summary>
/// Panel that slides between ShowPosition and HidePosition with HOTween. Subclasses react through
/// SetShow, SetHide, SetHero and Reset.
/// </summary>
public class HeroDetailSubUI : MonoBehaviour
{
	public bool IsShow {
		get{return _isShow;}
	}
	protected bool _isShow;

	public Vector3 ShowPosition{get;set;}
	public Vector3 HidePosition{get;set;}
	public void Show()
	{
		_isShow = true;
		// Killing running tweens first stops a half-finished Hide from fighting the new slide.
		HOTween.Kill(transform);
		gameObject.SetActive(true);
		// Absolute move to ShowPosition over 0.3 seconds after a 0.1 second delay.
		HOTween.To(transform,
			0.3f,
			"localPosition",
			ShowPosition,
			false,
			EaseType.EaseOutQuint,
			0.1f);
		this.SetShow();
	}

	protected virtual void SetShow()
	{
	}

	/// <summary>
	/// _isShow turns false immediately, while the 0.1 second tween is still running; the object is
	/// deactivated at the end only when disableWhenOver is true.
	/// </summary>
	public void Hide(bool disableWhenOver)
	{
		_isShow = false;
		HOTween.Kill(transform);
		TweenParms parms = new TweenParms();
		if(disableWhenOver)
		{
			parms.OnComplete(new TweenDelegate.TweenCallback(OnTweenComplete));
		}
		parms.Prop("localPosition",HidePosition);
		parms.Ease(EaseType.EaseOutQuint);
		HOTween.To(transform,
			0.1f,
			parms);
		this.SetHide();
	}

	protected virtual void SetHide()
	{}

	private void OnTweenComplete()
	{
		gameObject.SetActive(false);		
	}

	public virtual void SetHero(HeroInfo info)
	{}

	public virtual void Reset()
	{}
	
}

/// <summary>
/// Popup for applying a consumable to heroes. Counts per hero are kept locally, and a cloned goods
/// stack is decremented as the player assigns them. The whole batch is sent to the server in
/// Dispose.
/// </summary>
public class UIConsumableHerolist : UIPopBase,ITutorialActivator,IHeroModule
{
	/// <summary>
	/// Set while the popup is active and cleared on deactivation; ActiveTutorialUI reads the goods
	/// through it.
	/// </summary>
	public static UIConsumableHerolist Instance;
	
	public GridLayout Content;
	public tk2dUIItem ButtonClose;
	public GameObject Masks;
	public tk2dUIToggleButtonGroup TabButton;
	
	private GoodsNode _goodsInfo;
	private GoodsNode _oldGoodsInfo;
	/// <summary>
	/// Maps hero id to the number of items assigned to that hero; a count of 0 means none.
	/// </summary>
	private Dictionary<int, HeroInfo> _heroDic;
	//Key = HeroID
	//Value = Count
	private readonly Dictionary<int,int> _countDic = new Dictionary<int, int>();
	private readonly List<IGridDataHolder> _herolist = new List<IGridDataHolder>();
	
	protected override void _Awake()
	{
		base._Awake ();
		ButtonClose.OnClick += OnCloseClick;
		tk2dUIItem[] items = Masks.GetComponentsInChildren<tk2dUIItem>();
		foreach (var item in items) 
		{
			item.OnClick += Close;
		}
		TabButton.OnChange += OnTabChanged;
	}

	void OnTabChanged (tk2dUIToggleButtonGroup obj)
	{
		Refresh();
	}

	protected override void _OnActived ()
	{
		base._OnActived();
		Instance = this;
		Refresh();
		mySingleton<MyTutorialManager>.Instance.RegisterTutorialUI(this);
	}
	
	protected override void _OnDeactived ()
	{
		base._OnDeactived();
		Instance = null;
		mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
	}

	/// <summary>
	/// Builds one use request with an entry for each hero whose count is above 0, sends it, and
	/// resets the popup. The tab handler is detached while the index is reset, so the reset does
	/// not trigger Refresh.
	/// </summary>
	public override void Dispose ()
	{
		base.Dispose ();
		var e = _countDic.GetEnumerator ();
		var m = new proto.m_goods_use_tos ();
		while(e.MoveNext())
		{
			var kvp = e.Current;
			if(kvp.Value > 0)
			{
				m.goods_list.Add(new proto.t_goods_use_one{goods_id = _goodsInfo.Id,hero_id=e.Current.Key,num=e.Current.Value});
			}

		}

		mySingleton<MyNetManager>.Instance.goodsController.UseGoodsConsumables(m);
		_countDic.Clear();
		_herolist.Clear();
		Content.ScrollableArea.Value = 0f;
		Content.SetData(_herolist);
		TabButton.OnChange -= OnTabChanged;
		TabButton.SelectedIndex = 0;
		TabButton.OnChange += OnTabChanged;
	}
	
	private void OnCloseClick()
	{
		Close();
	}
	
	/// <summary>
	/// Works on a clone so local count changes don't alter the caller's goods node.
	/// </summary>
	public void SetGoodsInfo(GoodsNode goods)
	{
		_oldGoodsInfo = goods;
		_goodsInfo = goods.Clone();
	}
	
	public GoodsNode GoodsInfo
	{
		get{return _goodsInfo;}
	}
	
	/// <summary>
	/// Takes the new absolute count and subtracts only the change from the clone. For example,
	/// going from 2 to 5 lowers Number by 3, and going from 5 to 1 raises it by 4.
	/// </summary>
	public void SetUsedCount(int heroId,int count)
	{
		int oldCount = 0;
		_countDic.TryGetValue(heroId,out oldCount);
		_goodsInfo.Number-=count-oldCount;
		_countDic[heroId] = count;
	}
	
	public int GetUsedCount(int heroId)
	{
		int count = 0;
		_countDic.TryGetValue(heroId,out count);
		return count;
	}

	/// <summary>
	/// Lists only heroes that have instance data. Tab 0 shows all of them; any other tab shows
	/// heroes whose config row equals the tab index.
	/// </summary>
	public void Refresh()
	{
		_herolist.Clear();
		_heroDic = mySingleton<MyHeroManager>.Instance.GetHeroList();
		var e = _heroDic.GetEnumerator();
		while(e.MoveNext())
		{
			if(e.Current.Value.heroData != null)
			{
				if(TabButton.SelectedIndex > 0)
				{
					if(TabButton.SelectedIndex != e.Current.Value.heroConfig.row)
					{
						continue;
					}
				}
				_herolist.Add(e.Current.Value);
			}
		}
		Content.ScrollableArea.Value = 0f;
		
		_herolist.Sort(CompararHeroes);
		
		Content.SetData(_herolist);
	}
	
	/// <summary>
	/// When both heroes have data, higher level comes first, then lower config id; for example,
	/// levels 7 and 10 give 3, so the level-10 hero sorts first. When neither has data, higher
	/// MaterialCurrent comes first. In mixed cases, the hero without data sorts first.
	/// </summary>
	private int CompararHeroes(IGridDataHolder hx, IGridDataHolder hy)
	{
		HeroInfo x = hx as HeroInfo;
		HeroInfo y = hy as HeroInfo;
		int ret = -1;

		if (x.heroData != null && y.heroData != null)
		{
			ret = y.heroData.level - x.heroData.level;
			if(ret == 0)
				ret = x.heroConfig.id - y.heroConfig.id;
		} else if(y.heroData == null && x.heroData == null)
		{
			ret = y.MaterialCurrent - x.MaterialCurrent;
			if(ret == 0)
			{
				ret = x.heroConfig.id - y.heroConfig.id;
			}
			
		}
		else if(y.heroData == null)
		{
			ret = 1;		 
		}
		return ret;
	}
	
	public void UpdateHeroModule ()
	{
		Refresh();
	}

	public TutorialActivatorID ActivatorID {
		get {
			return TutorialActivatorID.ConsumableHerolist;
		}
	}
	
	/// <summary>
	/// For consumables, the first trigger targets the lowest-level hero row (the earlier row wins
	/// ties), and the second targets the close button. Otherwise one trigger targets the first row.
	/// Any exception, such as an empty grid or too few config items, ends the tutorial instead.
	/// </summary>
	public bool ActiveTutorialUI (TutorialConfig config,TutorialEvent e)
	{
		try
		{
			TutorialTrigger_UI trigger;
			if(Instance.GoodsInfo.Config.type == GoodsType.Consumable)
			{
				UIConsumeableHeroListItem item = null;
				foreach (var v in Content.Items)
				{
					if(item == null || (v as UIConsumeableHeroListItem).Hero.heroData.level < item.Hero.heroData.level)
					{
						item = v as UIConsumeableHeroListItem;
					}
				}
				trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
				trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
				trigger.UIItem = item.UIItem;
				mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
				trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
				trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[1]);
				trigger.UIItem = ButtonClose;
				mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
			} else
			{
				trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
				trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
				trigger.UIItem = (Content.Items[0] as UIConsumeableHeroListItem).UIItem;
				mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
			}

		} catch (Exception)
		{
			mySingleton<MyTutorialManager>.Instance.FinishTutorial();
		}

		return true;
	}
	

	public void DeactiveTutorialUI ()
	{
	}
	
	
}
