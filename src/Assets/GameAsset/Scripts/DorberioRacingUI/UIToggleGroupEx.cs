/*
 * Sets the caption of each toggle in the tk2dUIToggleButtonGroup on this object, taking the texts
 * from TabTexts or from localized texts looked up by TabTexts_Key. Captions are applied only when
 * the counts match, and the component then removes itself.
 */
using UnityEngine;

public class UIToggleGroupEx : MonoBehaviour {
	public string[]	TabTexts;
	public string	TabTexts_Key;

	void Awake(){
		var group = GetComponent<tk2dUIToggleButtonGroup>();

		if(!string.IsNullOrEmpty(TabTexts_Key)){
			TabTexts = mySingleton<MyLanguageManager>.Instance.GetSysTextArray(TabTexts_Key);
		}
		
		if(TabTexts.Length > 0){
			if(group.ToggleBtns.Length == TabTexts.Length){
				int count = group.ToggleBtns.Length;
				
				for(int i=0; i < count; ++i){
					var ctrl = group.ToggleBtns[i] as UIToggleControl;
					ctrl.descriptionTextMesh.text = TabTexts[i];
				}
			}
		}

		Destroy(this);
	}
}
