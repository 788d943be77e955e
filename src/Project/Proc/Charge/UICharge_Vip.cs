/*
 * Fills the VIP tab of the charge popup with the current level's perks, progress toward the next
 * level, and a button to claim the VIP gift. Each show or refresh starts the Refresh coroutine,
 * which reads PlayerInfo and the charge manager's VIP configs. Level 0 gets a fixed preview of
 * level 1. The top level gets a full bar and no next-level text. Every other level gets progress
 * measured from its own threshold.
 */
using UnityEngine;
using System;
using System.Collections;

public class UICharge_Vip : UISubBase 
{
    public tk2dUIProgressBar Progress;
    public tk2dTextMesh ProgressText;
    public tk2dTextMesh VipCurrent;
    public TextMesh VipNextDesc;
    public TextMesh VipNextCount;
    public tk2dTextMesh VipNext;
    public TextMesh AwardNextLabel;
    public TextMesh AwardNext;
    public TextMesh VipCurrentTitle;
    public TextMesh VipCurrentDesc;
	
	public tk2dUIItem ButtonGetAward;
	public GameObject ButtonMask;
    public GameObject Toggle;
    public GameObject ButtonTrackPoint;
	
	/// <summary>
	/// Desc position as laid out in the scene. Level 0 moves the desc 20 units down, and other
	/// levels put it back from this copy.
	/// </summary>
	private Vector3 _descPosition;
	
	protected override void _Awake()
	{
		base._Awake ();
		_descPosition = VipCurrentDesc.transform.localPosition;
		ButtonGetAward.OnClick += OnAwardClick;
	}
	
	private void OnAwardClick()
	{
		mySingleton<MyNetManager>.Instance.playerController.GetVipGift();
	}
	
	protected override void _SetShow()
    {
        base._SetShow();
        gameObject.SetActive(true);
        RefreshSubUI();
    }

    protected override void _SetHide()
    {
        base._SetHide();
        gameObject.SetActive(false);
    }

    private string GetVipDesc(VipDescConfig config)
    {
        string desc = string.Empty;
        // Each entry that is not the literal text "null" becomes its own line. A newline follows
        // every line, including the last.
        foreach (string str in config.desc)
        {
            if (str != "null")
            {
                desc += str + "\n";
            }
        }
        return desc;
    }
	
	protected override void _RefreshSubUI ()
	{
        StartCoroutine(Refresh());
	}

    public IEnumerator Refresh()
    {
        // Everything below runs after a 0.01 second wait, not in the frame that asked for the
        // refresh.
        yield return new WaitForSeconds(0.01f);
        ButtonTrackPoint.SetActive(false);
        Toggle.SetActive(false);

        if (PlayerInfo.Instance.vip_level == 0)
        {
            VipCurrent.gameObject.SetActive(false);
            VipCurrentDesc.text = GetVipDesc(mySingleton<MyChargeManager>.Instance.GetVipDesc(1));
            VipNextDesc.text = mySingleton<MyLanguageManager>.Instance.GetSysText("charge_label");
            // A level 0 player sees the full level 1 threshold as the amount still needed, since
            // progress starts from zero.
            VipNextCount.text = mySingleton<MyChargeManager>.Instance.GetVipConfig(1).exp.ToString();
            VipNext.text = "1";
            Progress.Value = 0;
            ProgressText.gameObject.SetActive(false);
            Vector3 position = _descPosition;
            position.y -= 20;
            VipCurrentDesc.transform.localPosition = position;
            AwardNextLabel.text = mySingleton<MyLanguageManager>.Instance.GetSysText("charge_nextlevel_award");
            AwardNext.text = mySingleton<MyChargeManager>.Instance.GetVipDesc(1).desc[0];
            AwardNext.gameObject.SetActive(true);
            VipNextDesc.gameObject.SetActive(true);
            ButtonMask.SetActive(true);
            VipCurrentTitle.text = mySingleton<MyLanguageManager>.Instance.GetSysText("charge_vip1_awards");
        }
        else
        {
            // With a gift to claim, the button is unmasked and marked with a track point.
            // Otherwise the Toggle object is shown instead.
            bool hasgift = mySingleton<MyChargeManager>.Instance.DetectVipGift();
            ButtonMask.SetActive(!hasgift);
            ButtonTrackPoint.SetActive(hasgift);
            Toggle.SetActive(!hasgift);
            VipCurrent.gameObject.SetActive(true);
            VipCurrent.text = PlayerInfo.Instance.vip_level.ToString();
            VipDescConfig descConfig = mySingleton<MyChargeManager>.Instance.GetVipDesc(PlayerInfo.Instance.vip_level);
            VipConfig config = mySingleton<MyChargeManager>.Instance.GetVipConfig(PlayerInfo.Instance.vip_level);
            VipCurrentDesc.text = GetVipDesc(descConfig);
            VipCurrentDesc.transform.localPosition = _descPosition;
            VipCurrentTitle.text = string.Empty;
            if (PlayerInfo.Instance.vip_level < mySingleton<MyChargeManager>.Instance.MaxVipLevel)
            {
                VipConfig nextConfig = mySingleton<MyChargeManager>.Instance.GetVipConfig(PlayerInfo.Instance.vip_level + 1);
                VipDescConfig nextDescConfig = mySingleton<MyChargeManager>.Instance.GetVipDesc(PlayerInfo.Instance.vip_level + 1);
                ProgressText.gameObject.SetActive(true);
                // Progress is counted from the current level's exp threshold. With thresholds of
                // 100 and 300 and vip_exp of 150, the text reads 50/200, the bar is 0.25, and 150
                // more is still needed.
                ProgressText.text = string.Format("{0}/{1}", PlayerInfo.Instance.vip_exp - config.exp, nextConfig.exp - config.exp);
                Progress.Value = (float)(PlayerInfo.Instance.vip_exp - config.exp) / (float)(nextConfig.exp - config.exp);
                VipNext.text = (PlayerInfo.Instance.vip_level + 1).ToString();
                VipNextDesc.text = mySingleton<MyLanguageManager>.Instance.GetSysText("charge_label");
                VipNextCount.text = (nextConfig.exp - PlayerInfo.Instance.vip_exp).ToString();
                AwardNextLabel.text = mySingleton<MyLanguageManager>.Instance.GetSysText("charge_nextlevel_award");
                AwardNext.text = nextDescConfig.desc[0];
                AwardNext.gameObject.SetActive(true);
                VipNextDesc.gameObject.SetActive(true);
            }
            else
            {
                ProgressText.gameObject.SetActive(false);
                // At MaxVipLevel there is no next config to read, so the bar is simply filled.
                Progress.Value = 1;
                AwardNextLabel.text = mySingleton<MyLanguageManager>.Instance.GetSysText("charge_vip_max");
                AwardNext.gameObject.SetActive(false);
                VipNextDesc.gameObject.SetActive(false);
            }
        }
    }
}
