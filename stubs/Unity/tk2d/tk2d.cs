// Stand-in for 2D Toolkit (tk2d): sprites and text meshes that hold their values, and UI controls whose events
// a tap (tk2dUIItem.SimulateClick) raises as a touch would. Only the members the game calls.
using System;
using UnityEngine;

/// <summary>
/// Sprites and text meshes only store their values and add a MeshRenderer when attached, and UI
/// items add a BoxCollider. SimulateDown, SimulateUp and SimulateClick raise an item's events in a
/// finger's order, set Input.mousePosition to the item and tell the manager singleton, created on
/// first use, of the press. A toggle button hooks its item's OnClick while enabled. A group marks
/// its buttons as grouped and, through their OnToggle events, keeps only the button at
/// SelectedIndex on.
/// </summary>
public class tk2dSpriteCollectionData : MonoBehaviour { }

public class tk2dSpriteDefinition
{
    public string name;
    /// <summary>
    /// A fixed unit box at the origin whatever the sprite, where 2D Toolkit measures the sprite's
    /// own bounds.
    /// </summary>
    public Bounds GetBounds() { return new Bounds(Vector3.zero, Vector3.one); }
}

public class tk2dBaseSprite : MonoBehaviour
{
    public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

    public tk2dSpriteCollectionData Collection;
    public string spriteName = "";
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;
    public int SortingOrder;

    public tk2dSpriteDefinition CurrentSprite { get { return new tk2dSpriteDefinition { name = spriteName }; } }

    public void SetSprite(string name) { spriteName = name; }
    public void SetSprite(tk2dSpriteCollectionData collection, string name)
    {
        Collection = collection;
        spriteName = name;
    }

    internal override void OnAttached()
    {
        if (GetComponent<Renderer>() == null)
            gameObject.AddComponent(typeof(MeshRenderer));
    }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dClippedSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Vector2 dimensions = new Vector2(50, 50);
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;

    internal override void OnAttached()
    {
        if (GetComponent<Renderer>() == null)
            gameObject.AddComponent(typeof(MeshRenderer));
    }
}

public struct tk2dUITouch
{
    public Vector2 position;
}

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnUp;
    public event Action OnClick;
    public event Action OnRelease;
    public event Action<tk2dUIItem> OnDownUIItem;
    public event Action<tk2dUIItem> OnUpUIItem;
    public event Action<tk2dUIItem> OnClickUIItem;

    public GameObject sendMessageTarget;
    public string SendMessageOnClickMethodName = "";

    public tk2dUITouch Touch { get; private set; }

    /// <summary>A touch finds an item by its collider, so every item has one, as a button made in the editor does.</summary>
    internal override void OnAttached()
    {
        if (GetComponent<Collider>() == null)
            gameObject.AddComponent(typeof(BoxCollider));
    }

    /// <summary>A touch on this item: down, up, click, release, as a finger would raise them.</summary>
    public void SimulateClick()
    {
        SimulateDown();
        Up();
        if (OnClick != null) OnClick();
        if (OnClickUIItem != null) OnClickUIItem(this);
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnClickMethodName))
            sendMessageTarget.SendMessage(SendMessageOnClickMethodName, this);
        if (OnRelease != null) OnRelease();
    }

    /// <summary>A finger pressing on the item and staying (the start's press command).</summary>
    public void SimulateDown()
    {
        Touch = new tk2dUITouch { position = transform.position };
        Input.mousePosition = transform.position;
        tk2dUIManager.Instance.Pressed();
        if (OnDown != null) OnDown();
        if (OnDownUIItem != null) OnDownUIItem(this);
    }

    /// <summary>The finger lifted after a press, without a click (the start's release command).</summary>
    public void SimulateUp()
    {
        SimulateUp(Vector2.zero);
    }

    /// <summary>The finger lifted after moving by this much on the screen (the start's swipe command).</summary>
    public void SimulateUp(Vector2 moved)
    {
        Touch = new tk2dUITouch { position = Touch.position + moved };
        Up();
        if (OnRelease != null) OnRelease();
    }

    void Up()
    {
        if (OnUp != null) OnUp();
        if (OnUpUIItem != null) OnUpUIItem(this);
    }

    public void UpdateParent() { }
    public void RemoveParent() { }
}

public class tk2dUIToggleButton : MonoBehaviour
{
    public tk2dUIItem uiItem;
    public GameObject onStateGO;
    public GameObject offStateGO;
    public GameObject sendMessageTarget;
    public string SendMessageOnToggleMethodName = "";
    [SerializeField] bool isOn;
    internal bool inToggleGroup;

    public event Action<tk2dUIToggleButton> OnToggle;

    public bool IsOn
    {
        get { return isOn; }
        set
        {
            if (isOn == value)
                return;
            isOn = value;
            ShowState();
            if (OnToggle != null)
                OnToggle(this);
        }
    }

    void Awake()
    {
        if (uiItem == null)
            uiItem = GetComponent<tk2dUIItem>();
        ShowState();
    }

    void OnEnable() { if (uiItem != null) uiItem.OnClick += Clicked; }
    void OnDisable() { if (uiItem != null) uiItem.OnClick -= Clicked; }

    /// <summary>A tap toggles it (in a group, only on) and tells the send-message target.</summary>
    void Clicked()
    {
        if (!inToggleGroup || !isOn)
            IsOn = !isOn;
        if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnToggleMethodName))
            sendMessageTarget.SendMessage(SendMessageOnToggleMethodName, this);
    }

    void ShowState()
    {
        if (onStateGO != null) onStateGO.SetActive(isOn);
        if (offStateGO != null) offStateGO.SetActive(!isOn);
    }
}

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
    [SerializeField] tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[0];
    [SerializeField] int selectedIndex;

    public event Action<tk2dUIToggleButtonGroup> OnChange;

    public tk2dUIToggleButton[] ToggleBtns { get { return toggleBtns; } }

    public int SelectedIndex
    {
        get { return selectedIndex; }
        set
        {
            if (selectedIndex == value)
                return;
            selectedIndex = value;
            Select();
            if (OnChange != null)
                OnChange(this);
        }
    }

    void Awake()
    {
        foreach (tk2dUIToggleButton button in toggleBtns)
        {
            button.inToggleGroup = true;
            button.OnToggle += Toggled;
        }
        Select();
    }

    void Toggled(tk2dUIToggleButton button)
    {
        if (button.IsOn)
            SelectedIndex = Array.IndexOf(toggleBtns, button);
    }

    void Select()
    {
        for (int i = 0; i < toggleBtns.Length; i++)
            toggleBtns[i].IsOn = i == selectedIndex;
    }
}

public class tk2dUIProgressBar : MonoBehaviour
{
    [SerializeField] float percent;

    public float Value
    {
        get { return percent; }
        set { percent = Mathf.Clamp01(value); }
    }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public enum Axes { XAxis, YAxis }

    public Axes scrollAxes = Axes.YAxis;
    public float VisibleAreaLength = 1f;
    public bool allowSwipeScrolling = true;
    [SerializeField] float contentLength = 1f;
    [SerializeField] float percent;

    public event Action<tk2dUIScrollableArea> OnScroll;

    public float ContentLength { get { return contentLength; } set { contentLength = value; } }

    public float Value
    {
        get { return percent; }
        set
        {
            value = Mathf.Clamp01(value);
            if (percent == value)
                return;
            percent = value;
            if (OnScroll != null)
                OnScroll(this);
        }
    }

    public void SetScrollPercentWithoutEvent(float value) { percent = Mathf.Clamp01(value); }
}

public class tk2dUIManager : MonoBehaviour
{
    static tk2dUIManager _instance;

    public event Action OnAnyPress;

    public static tk2dUIManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("tk2dUIManager", typeof(Camera));
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<tk2dUIManager>();
            }
            return _instance;
        }
    }

    public Camera GetUICameraForControl(GameObject go) { return GetComponent<Camera>(); }

    internal void Pressed()
    {
        if (OnAnyPress != null)
            OnAnyPress();
    }
}

public class tk2dCamera : MonoBehaviour { }

public class tk2dCameraAnchor : MonoBehaviour
{
    public Camera AnchorCamera;
    public tk2dBaseSprite.Anchor AnchorPoint;
}

public class tk2dUILayout : MonoBehaviour
{
    public Vector3 boundsMin;
    public Vector3 boundsMax;

    public void SetBounds(Vector3 min, Vector3 max)
    {
        boundsMin = min;
        boundsMax = max;
    }
}

public class tk2dUITextInputEx : MonoBehaviour
{
    [SerializeField] string text = "";

    public event Action<tk2dUITextInputEx> OnTextChange;

    public string Text
    {
        get { return text; }
        set
        {
            if (text == value)
                return;
            text = value;
            if (OnTextChange != null)
                OnTextChange(this);
        }
    }
}
