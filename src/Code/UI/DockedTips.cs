/// <summary>
/// Keeps a tip hidden until a bound tk2dUIItem is pressed, then shows it on press and hides it on
/// release whenever TipEnabled is true. Register swaps the bound item and first detaches the
/// handlers from any previous item, so re-registering does not stack handlers; _SetDispose detaches
/// them as well. Showing and hiding switch the GameObject's active state, which _Awake sets to
/// inactive.
/// </summary>
public class DockedTips : TipBase
{

    private tk2dUIItem _uiitem;

    public bool TipEnabled = true;

    protected override void _Awake()
    {
        base._Awake();
        gameObject.SetActive(false);
    }

    public void Register(tk2dUIItem item)
    {
        if (_uiitem != null)
        {
            _uiitem.OnDown -= OnUIItemDown;
            _uiitem.OnUp -= OnUIItemUp; ;
        }
        _uiitem = item;
        if (_uiitem != null)
        {
            _uiitem.OnDown += OnUIItemDown;
            _uiitem.OnUp += OnUIItemUp;
        }
    }

    private void OnUIItemDown()
    {
        if (TipEnabled)
            Show();
    }

    private void OnUIItemUp()
    {
        if (TipEnabled)
            Hide();
    }

    protected override void _SetDispose()
    {
        base._SetDispose();
        if (_uiitem != null)
        {
            _uiitem.OnDown -= OnUIItemDown;
            _uiitem.OnUp -= OnUIItemUp;
        }
    }

    protected override void _SetShow()
    {
        base._SetShow();
        gameObject.SetActive(true);
    }

    protected override void _SetHide()
    {
        base._SetHide();
        gameObject.SetActive(false);
    }
}
