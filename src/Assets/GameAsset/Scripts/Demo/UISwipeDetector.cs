/*
 * Reports a swipe as the difference between where a press on the background item went down and
 * where it was released, both in this object's local space. Press and release come from tk2dUIItem
 * events, which are hooked only while the component is enabled. A release with no recorded press
 * raises nothing.
 */
using UnityEngine;
using System;

public class UISwipeDetector : MonoBehaviour {
	public tk2dUIItem backgroundUIItem;

	private bool isBackgroundButtonDown = false;
	private bool isSwipeScrollingInProgress = false;
	
	private float snapBackVelocity = 0.0f;
	private Vector3 swipeScrollingPressDownStartLocalPos = Vector3.zero;

	public GameObject SendMessageTarget{
		get{ 
			if(backgroundUIItem != null){
				return backgroundUIItem.sendMessageTarget; 
			}

			return null;
		}

		set{
			if(backgroundUIItem != null && backgroundUIItem.sendMessageTarget != value){
				backgroundUIItem.sendMessageTarget = value;
			}
		}
	}

	/// <summary>
	/// 滑动距离
	/// </summary>
	public event Action<Vector3> OnSwipe;

	void OnEnable() {
		if (backgroundUIItem != null) {
			backgroundUIItem.OnDown += BackgroundButtonDown;
			backgroundUIItem.OnRelease += BackgroundButtonRelease;
		}
	}

	void OnDisable() {
		if (backgroundUIItem != null) {
			backgroundUIItem.OnDown -= BackgroundButtonDown;
			backgroundUIItem.OnRelease -= BackgroundButtonRelease;
		}
		
		// Clearing the flags stops a press that began before disabling from producing a swipe
		// after re-enabling.
		if (isBackgroundButtonDown || isSwipeScrollingInProgress) {
			isBackgroundButtonDown = false;
			isSwipeScrollingInProgress = false;
		}
	}

	void BackgroundButtonDown() {
		swipeScrollingPressDownStartLocalPos = transform.InverseTransformPoint(CalculateClickWorldPos(backgroundUIItem));
		isBackgroundButtonDown = true;
	}

	void BackgroundButtonRelease() {
		if (isBackgroundButtonDown) {
			Vector3 releasePos = transform.InverseTransformPoint(CalculateClickWorldPos(backgroundUIItem));

			if(OnSwipe != null){
				OnSwipe(releasePos - swipeScrollingPressDownStartLocalPos);
			}
		}

		isBackgroundButtonDown = false;
	}

	Vector3 CalculateClickWorldPos(tk2dUIItem btn) {
		Vector2 touchPos = btn.Touch.position;
		Camera cam = tk2dUIManager.Instance.GetUICameraForControl(gameObject);
		// The depth passed is the button's distance from the camera along z, so the screen point
		// lands on the button's plane; z is then pinned to the button's exact z.
		Vector3 pos =  cam.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, btn.transform.position.z - cam.transform.position.z));
		pos.z = btn.transform.position.z;
		
		return pos;
	}
}
