/*
 * Hosts the tabbed charge popup. A toggle group picks which one of the SubTabs panels is shown. A
 * set of track-point objects is switched on or off from the charge manager's checks. The static
 * Instance points at this popup while it is active or shown, so other code can call SetTab or
 * Refresh on it.
 */
using UnityEngine;

public class UICharge : UIPopBase, ITabbed
{
    public UISubBase[] SubTabs;
    public tk2dUIToggleButtonGroup TabButton;
    public tk2dUIItem ButtonClose;
	public GameObject[] TrackPoints;

    private int _index = 0;
    private UISubBase _current;

    static public UICharge Instance { get; private set; }

    protected override void _Awake()
    {
        TabButton.OnChange += SetContent;
        ButtonClose.OnClick += Close;
    }

    protected override void _OnActived()
    {
        Instance = this;
        SetContent(null);
		DetectTrackPoints();
    }

	private void DetectTrackPoints()
	{
		TrackPoints[1].SetActive(mySingleton<MyChargeManager>.Instance.DetectVipGift());
		TrackPoints[2].SetActive(mySingleton<MyChargeManager>.Instance.DetectAccAvail());
		TrackPoints[3].SetActive(mySingleton<MyChargeManager>.Instance.DetectContAvail());
	}

    /// <summary>
    /// OnChange is detached while SelectedIndex is assigned, so the tab stored by SetTab is applied
    /// without running SetContent through the event. _index then falls back to 0, so a later show
    /// starts on the first tab unless SetTab runs again.
    /// </summary>
    protected override void _SetShow()
    {
        base._SetShow();
        Instance = this;
        TabButton.OnChange -= SetContent;
        TabButton.SelectedIndex = _index;
        _index = 0;
        TabButton.OnChange += SetContent;
    }

    protected override void _OnDeactived()
    {
        Instance = null;
    }

    public override void Dispose()
    {
        base.Dispose();
        Instance = null;
    }

    /// <summary>
    /// Assumes each SubTabs element's Index equals its array position. Reselecting the tab that is
    /// already shown returns early, so its panel is not hidden and shown again.
    /// </summary>
    private void SetContent(tk2dUIToggleButtonGroup obj = null)
    {
        if (_current != null)
        {
            if (_current.Index == TabButton.SelectedIndex)
            {
                return;
            }
            _current.Hide();
            _current = null;
        }
        _current = SubTabs[TabButton.SelectedIndex];
        _current.Show();
		DetectTrackPoints();
    }

    public void SetTab(int index)
    {
        if (IsActived || IsShow)
        {
            TabButton.SelectedIndex = index;
        }
        else
        {
            _index = index;
        }
    }
	
	public void Refresh()
	{
		if (_current != null)
		{
			_current.RefreshSubUI();
		}
		DetectTrackPoints();
	}
}
