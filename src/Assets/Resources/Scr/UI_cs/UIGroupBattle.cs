/*
 * Holds the text meshes for the group battle HUD: timer, stage, chest drops and coins. Awake
 * registers this instance as UI_Battles on the UI manager.
 */
using UnityEngine;

public class UIGroupBattle  : MonoBehaviour {
	
	public TextMesh Text_Timer;
    public TextMesh Text_Stage;
    public TextMesh Text_DropChest;
    public TextMesh Text_DropCoin;

    private void Awake()
    {
        mySingleton<MyUIManager>.Instance.UI_Battles = this;
    }
	public void SetDropCount(int count) {
		
		Debug.Log("Text_DropChest");
		Text_DropChest.text = count.ToString();
	}
	
	public void SetStageCount(int count) {
		// The count is subtracted from 3, so 1 shows "2/3" and 0 shows "3/3".
		int currentStage = 3 - count;
		Text_Stage.text = currentStage + "/3";
	}
	
	public void SetTimer(float timer) {
		Text_Timer.text = GameUtil.GetTimerFormat((int)timer);
	}
	
	public void HideStageCount() {
		Text_Stage.gameObject.SetActive(false);
	}
}
