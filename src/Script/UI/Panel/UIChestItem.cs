/*
 * Drives one chest entry: a container that slides up to reveal the buy options and back down, plus
 * labels for the single-draw cost, the free-draw state and a countdown. Awake caches both slide
 * positions and wires the buttons, so it must run before Open, Close or Reset. SetChestInfo
 * refreshes the labels, and the timer callback re-runs it with the stored info. Both draw buttons
 * send a lottery request for this chest with a count of 1 or 10.
 */
using UnityEngine;
using Holoville.HOTween;
using proto;

public class UIChestItem : MonoBehaviour {

	public int ChestID;
	public MoneyType MoneyType;
	public Transform Container;
	public GameObject OnState;
	public GameObject OffState;
    public tk2dUIItem ButtonOpen;
    public tk2dUIItem ButtonClose; 
	public tk2dUIItem ButtonTimes1;
	public tk2dUIItem ButtonTImes10;
	public TextMesh ButtonText1;
	public TextMesh ButtonText10;
	public TextMesh CostTimes1_Off;
	public TextMesh CostTimes1;
	public TextMesh CostTimes10;
	public TextMesh DescTimes1;
	public TextMesh DescTimes10;
	public TextMesh View_Off;
	public UITimerCounter TimerCounter;
	private ChestInfo _info;
	private ChestConfig _config;

	private Vector3 _openPos;
	private Vector3 _closePos;

	// Use this for initialization
	void Awake () {
		// The open position is the scene's starting position raised 446 units on y, so Awake must
		// read it before any tween moves the container.
		_openPos = new Vector3(Container.localPosition.x, Container.localPosition.y + 446.0f, Container.localPosition.z);
		_closePos = Container.localPosition;
        ButtonOpen.OnClick += Open;
        ButtonClose.OnClick += Close;
		ButtonTimes1.OnClick += OnTimes1Click;
		ButtonTImes10.OnClick += OnTimes10Click;
		// ChestID must already be set here; the ten-draw price and text are filled once and never
		// refreshed by SetChestInfo.
		DescTimes10.text = mySingleton<MyLanguageManager>.Instance.GetSysText("chest_intro_times10_"+ChestID);
		_config = mySingleton<MyChestManager>.Instance.GetChestConfig(ChestID);
		CostTimes10.text = _config.price_ten.ToString();
		ButtonText1.text = mySingleton<MyLanguageManager>.Instance.GetSysText("chest_buy_1");
		ButtonText10.text = mySingleton<MyLanguageManager>.Instance.GetSysText("chest_buy_10");
		View_Off.text = mySingleton<MyLanguageManager>.Instance.GetSysText("chest_view_off");
		TimerCounter.Format = mySingleton<MyLanguageManager>.Instance.GetSysText("chest_label_counter");
	}
	
    public void Open()
    {
        // Killing running tweens lets Open interrupt a half-finished Close; both views stay
        // visible during the slide, and the closed view hides only on arrival.
        HOTween.Kill(Container);
		OnState.SetActive(true);
        OffState.SetActive(true);
        HOTween.To(Container, 0.35f, new TweenParms().Prop("localPosition", _openPos).OnComplete(
            delegate
            {
                OffState.SetActive(false);
            }
        ));
    }

    public void Close()
    {
        HOTween.Kill(Container);
		OnState.SetActive(true);
        OffState.SetActive(true);
        HOTween.To(Container, 0.35f, new TweenParms().Prop("localPosition", _closePos).OnComplete(
            delegate
            {
                OnState.SetActive(false);
            }
        ));
    }

	public void SetChestInfo(ChestInfo info){
		this._info = info;
		// _info is stored before this check, so a later timer callback reuses it; incomplete info
		// leaves every label unchanged.
		if(_info == null || _info.ChestData == null || _info.Config == null) {
			return;
		}
		// Stopping first keeps an earlier countdown from firing after the state chosen below.
		TimerCounter.Stop();

		if(_info.HasFreeTimes()){
			if(_info.FreeAvailable()){
				CostTimes1.text = mySingleton<MyLanguageManager>.Instance.GetSysText("chest_free");
				CostTimes1_Off.text = mySingleton<MyLanguageManager>.Instance.GetSysText("chest_free");
				// Remaining against total free draws, e.g. times 5 and free_now_times 2 pass 3 and
				// 5 to the format text.
				DescTimes1.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("chest_freetimes"), _info.Config.times - _info.ChestData.free_now_times, _info.Config.times);
			}else{
				CostTimes1.text = _info.Config.price_one.ToString();
				CostTimes1_Off.text = _info.Config.price_one.ToString();
				// Counts down the gap to the next free draw, e.g. free_next_time 1000 minus
				// ServerTime.Time 940 gives 60.
				TimerCounter.StartCountDown(_info.ChestData.free_next_time - ServerTime.Time, 0, TimerCounterCallback);
			}
		}else{
			// Unknown chest IDs share the Normal case; only VIP keeps counting down once free
			// draws are used up.
			switch(ChestID){
			case (int)ChestType.Normal:
			default:
				CostTimes1.text = _info.Config.price_one.ToString();
				CostTimes1_Off.text = _info.Config.price_one.ToString();
				DescTimes1.text = mySingleton<MyLanguageManager>.Instance.GetSysText("chest_free_usedup");
				break;
			case (int)ChestType.VIP:
				CostTimes1.text = _info.Config.price_one.ToString();
				CostTimes1_Off.text = _info.Config.price_one.ToString();
				TimerCounter.StartCountDown(_info.ChestData.free_next_time - ServerTime.Time, 0, TimerCounterCallback);
				break;
			}
		}
	}

	private void TimerCounterCallback(object o){
	  SetChestInfo(_info);
	}

	/// <summary>
	/// Snaps closed without animation, leaving only the closed view active.
	/// </summary>
	public void Reset(){
		HOTween.Kill(Container);
		OnState.SetActive(false);
        OffState.SetActive(true);
		Container.localPosition = _closePos;
	}

	private void OnTimes10Click(){
		mySingleton<MyNetManager>.Instance.goodsController.ChestDrawLottery(ChestID, 10);
	}

	private void OnTimes1Click(){
		mySingleton<MyNetManager>.Instance.goodsController.ChestDrawLottery(ChestID, 1);
	}
}
