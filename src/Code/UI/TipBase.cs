/*
 * Base for tip widgets: Unity lifecycle messages and the public Show, Hide, SetData, Dispose and
 * Clear calls each forward to a protected virtual hook that subclasses override. Show and Hide
 * record the visible flag before calling their hook, so overrides can read IsShow. Destroying the
 * object runs Dispose.
 */
using UnityEngine;

public class TipBase : MonoBehaviour
{
    const float TIP_Z_INDEX = -10f;
    public TipsType Type;
    private bool _isShow = false;

    void OnDestroy()
    {
        Dispose();
    }

    protected virtual void _Awake()
    {

    }

    protected virtual void _OnDisable()
    {

    }

    protected virtual void _OnEnable()
    {

    }

    protected virtual void _Start()
    {

    }

    void Awake()
    {
        _Awake();
    }

    void OnDisable()
    {
        _OnDisable();
    }

    void OnEnable()
    {
        _OnEnable();
    }

    void Start()
    {
        _Start();
    }

    public void Show()
    {
        _isShow = true;
        _SetShow();
    }

    public void Hide()
    {
        _isShow = false;
        _SetHide();
    }

    public bool IsShow
    {
        get { return _isShow; }
    }

    protected virtual void _SetShow()
    {
        // Activates the object and moves it to the fixed z of TIP_Z_INDEX, keeping its x and y.
        gameObject.SetActive(true);
        Vector3 p = transform.position;
        p.z = TIP_Z_INDEX;
        transform.position = p;
    }

    protected virtual void _SetHide()
    {
        gameObject.SetActive(false);
    }

    protected virtual void _SetData(ITipData value)
    {

    }

    public void SetData(ITipData value)
    {
        _SetData(value);
    }

    public void Dispose()
    {
        _SetDispose();
    }

    protected virtual void _SetDispose()
    {
    }

    public void Clear()
    {
        _SetClear();
    }

    protected virtual void _SetClear()
    {
    }
}
