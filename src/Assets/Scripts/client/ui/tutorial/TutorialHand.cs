/*
 * Shows a tutorial pointer: a pulsing circle and a bobbing hand inside a Container that glides
 * toward a target, over a collider sized to the target whose click sends ClickUIItem to the
 * tutorial manager. The tweens are rebuilt on each enable and killed on disable. They use
 * time-scale-independent updates, as does the glide in LateUpdate, so the pointer keeps animating
 * while the game time scale is zero. Targets arrive in world space through SetPosition, or in
 * screen space through SetPositionFromScreenPos, which converts them with the UI camera.
 */
using Holoville.HOTween;
using UnityEngine;

public class TutorialHand : TutorialDisplayBase
{
	public GameObject BlockScreen;
	public tk2dSprite Hand;
	public tk2dSprite Circle;
	public GameObject Container;
	public BoxCollider Collider;
	public tk2dUIItem UIItem;

	private Camera _camera;

	private Vector3 _targetPosition;
	private Vector3 _targetLocalPosition;
	private bool _isTweenPosition;
	private float _hideTime;

	/// <summary>
	/// The Collider field is replaced by the UIItem's own collider, so the resizing done by
	/// SetPosition affects the click area. The object hides itself at the end so it starts
	/// invisible.
	/// </summary>
	protected override void _Awake()
	{
		base._Awake();
		_camera = tk2dUIManager.Instance.GetUICameraForControl(gameObject);
		UIItem.OnClick += OnUIItemClick;
		Collider = UIItem.collider as BoxCollider;
		Hide();
	}

	private void OnUIItemClick()
	{
		mySingleton<MyTutorialManager>.Instance.SendAction(TutorialActionType.ClickUIItem);
	}

	protected override void _SetShow()
	{
		gameObject.SetActive(true);
	}

	protected override void _SetHide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Tweens are killed and the start values reset before new tweens begin, so repeated enables
	/// neither stack tweens nor start a yoyo from a drifted position.
	/// </summary>
	protected override void _OnEnable()
	{
		base._OnEnable();

		HOTween.Kill(Circle);
		HOTween.Kill(Hand.transform);

		Hand.transform.localPosition = Vector3.zero;
		Circle.scale = new Vector3(0.8f, 0.8f, 1f);

		HOTween.To(Circle, 1f, new TweenParms()
				.UpdateType(UpdateType.TimeScaleIndependentUpdate)
				.Loops(-1,LoopType.Yoyo)
				.Prop("scale", new Vector3(1,1,1)).Ease(EaseType.EaseInOutSine));
		HOTween.To(Hand.transform, 1f, new TweenParms()
				   .Prop("localPosition", new Vector3(10,-10,0))
				   .Loops(-1,LoopType.Yoyo)
				   .UpdateType(UpdateType.TimeScaleIndependentUpdate)
				   .Ease(EaseType.EaseInOutSine)
		);
	}

	protected override void _OnDisable()
	{
		base._OnDisable();

		HOTween.Kill(Circle);
		HOTween.Kill(Hand.transform);
		HOTween.Kill (Container.transform);
	}

	protected override void _OnDestroy()
	{
	}

	public Vector3 TargetPosition
	{
		get
		{
			return _targetPosition;
		}
	}

	public Vector3 TargetLocalPosition
	{
		get
		{
			return _targetLocalPosition;
		}
	}

	/// <summary>
	/// The factor is unscaledDeltaTime × 10. At 60 fps that is about 0.167, so each frame covers
	/// roughly a sixth of the remaining distance.
	/// </summary>
	private void LateUpdate()
	{
		Container.transform.position = Vector3.Lerp(Container.transform.position, _targetPosition, Time.unscaledDeltaTime * 10);
	}

	public void SetPositionFromScreenPos(Vector3 pos, Vector2 size, Quaternion rotation)
	{
		var worldpos = _camera.ScreenToWorldPoint(pos);
		SetPosition(worldpos, size, rotation);
	}

	/// <summary>
	/// z is forced to this object's depth. The local target is what the UI trigger reads to choose
	/// the bubble side.
	/// </summary>
	public void SetPosition(Vector3 pos, Vector2 size, Quaternion rotation)
	{
		pos.z = transform.position.z;
        _targetPosition = pos;
        _targetLocalPosition = transform.InverseTransformPoint(_targetPosition); 
		
		// A zero size becomes 200×100, so the click area never collapses.
		if (size.x == 0 && size.y == 0)
		{
			size.Set(200, 100);
		}
		Collider.size = size;
	}

	public void SetBlockScreen(bool p)
	{
		BlockScreen.SetActive(p);
	}
}
