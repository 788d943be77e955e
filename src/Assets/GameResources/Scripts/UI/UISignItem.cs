/*
 * Shows one day of the sign-in calendar in a grid. DoSetData fills the goods icon, count and VIP
 * tag from a SignConfig. It then compares the cell's day with the manager's SignInfo to choose
 * which mask to show. A click asks the player controller to sign when the cell is the one that can
 * be claimed now. The goods tip is created lazily, registered on the click item at wake, and
 * disposed when the cell is destroyed.
 */
using UnityEngine;

public class UISignItem : UIGridItem
{
    public UIGoodsItem Icon;
    public tk2dTextMesh Count;
    public tk2dSprite VipIcon;
    public GameObject VipCorner;
    public GameObject Mask;
    public GameObject VipMask;
    public GameObject CurrentMask;
    public tk2dUIItem UIItem;

    private SignConfig _config;
    private GoodsTips _tips;

    private void Awake()
    {
        CurrentMask.SetActive(false);
        UIItem.OnClick += OnIconClick;
        GetTips().Register(UIItem);
    }

    /// <summary>
    /// Initialize on demand
    /// </summary>
    private GoodsTips GetTips()
    {
        if (_tips == null)
        {
            _tips = UIFactory.Instance.CreateTipInstance<GoodsTips>(TipsType.tip_Goods);
            _tips.transform.parent = transform;
            // The tip is parented to the cell and sits 30 units above it.
            _tips.transform.localPosition = new Vector3(0, 30);
        }
        return _tips;
    }

    private void OnDestroy()
    {
        if (_tips != null)
        {
            _tips.Dispose();
            _tips = null;
        }
    }

    private void OnIconClick()
    {
        if (mySingleton<MySignManager>.Instance.SignInfo == null)
            return;

        // A normal claim is the day after the last signed one, and only while today's sign is
        // still pending. With sign_times 3 and has_sign 0, only day 4 qualifies.
        if(mySingleton<MySignManager>.Instance.SignInfo.sign_times + 1 == _config.day &&
            mySingleton<MySignManager>.Instance.SignInfo.has_sign == 0)
        {
            mySingleton<MyNetManager>.Instance.playerController.SignClick();
        }
        else if(mySingleton<MySignManager>.Instance.SignInfo.sign_times == _config.day &&
            _config.vip > 0 &&
            mySingleton<MySignManager>.Instance.SignInfo.has_got_vip == 0 &&
            mySingleton<MySignManager>.Instance.SignInfo.has_sign == 1)
        {
            // The VIP claim is for the day just signed, when its VIP reward is still untaken. The
            // player's VIP level must reach the day's requirement; below it the click does
            // nothing.
            if (_config.vip <= mySingleton<PlayerInfo>.Instance.vip_level)
            {
                mySingleton<MyNetManager>.Instance.playerController.SignClick();
            }
        }
        else
        {
            ShowDescription();
        }
    }

    void ShowDescription()
    {

    }

    protected override void DoSetData(IGridDataHolder data)
    {
        _config = data as SignConfig;
        // A wrong data type or a missing SignInfo returns before any visuals change, leaving the
        // cell showing whatever it showed before.
        if (_config == null)
            return;

        if (mySingleton<MySignManager>.Instance.SignInfo == null)
            return;

        Icon.SetData(new GoodsNode().Init(1, _config.goods_tid, _config.num, 0, 1, 0, mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(_config.goods_tid)));
        GetTips().SetData(mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(_config.goods_tid));

        // False only when both today's sign and the VIP reward are already taken.
        bool visibledecoration = mySingleton<MySignManager>.Instance.SignInfo.has_got_vip == 0 || mySingleton<MySignManager>.Instance.SignInfo.has_sign == 0;

        // Resets the tip and these masks first, so that a reused cell does not keep state from its
        // previous data.
        VipMask.SetActive(false);
        GetTips().TipEnabled = true;
        CurrentMask.SetActive(false);
        // Uses the same two claimable conditions as OnIconClick, and the highlighted cell turns
        // its goods tip off.
        if (visibledecoration &&
            (((mySingleton<MySignManager>.Instance.SignInfo.sign_times + 1 == _config.day)
            && (mySingleton<MySignManager>.Instance.SignInfo.has_sign == 0))
            || ((mySingleton<MySignManager>.Instance.SignInfo.sign_times == _config.day)
            && (_config.vip > 0)
            && (mySingleton<MySignManager>.Instance.SignInfo.has_got_vip == 0)
            && (mySingleton<MySignManager>.Instance.SignInfo.has_sign == 1)))
            )
        {
            GetTips().TipEnabled = false;

            // A pending sign shows the current-day mask; otherwise a pending VIP reward shows the
            // VIP mask.
            if (mySingleton<MySignManager>.Instance.SignInfo.has_sign == 0)
            {
                Mask.SetActive(false);
                VipMask.SetActive(false);
                CurrentMask.SetActive(true);
            }
            else if (mySingleton<MySignManager>.Instance.SignInfo.has_got_vip == 0)
            {
                Mask.SetActive(false);
                VipMask.SetActive(true);
                CurrentMask.SetActive(false);
            }
            else
            {
                CurrentMask.SetActive(false);
                Mask.SetActive(true);
                VipMask.SetActive(_config.vip > 0);
            }
        }
        else
        {

            // Days up to sign_times count as done: with sign_times 3, days 1 to 3 are masked and
            // later days are not.
            if (mySingleton<MySignManager>.Instance.SignInfo.sign_times >= _config.day)
            {
                Mask.SetActive(true);
            }
            else
            {
                Mask.SetActive(false);
            }

        }

        VipCorner.SetActive(_config.vip > 0);
        if (_config.vip > 0)
            VipIcon.SetSprite("sign_viptag_" + _config.vip);
        // Counts that are not positive show no text.
        Count.text = _config.num > 0 ? "x" + _config.num : string.Empty;
    }
}
