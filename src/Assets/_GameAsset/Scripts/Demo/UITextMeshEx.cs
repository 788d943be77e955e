/*
 * Fills TextMesh and tk2dTextMesh labels once on Awake from TabTexts, or from an array looked up
 * by TabTexts_Key. Entries go to the plain meshes first and then to the tk2d meshes, so with 2
 * plain and 3 tk2d meshes, entries 2 to 4 fill the tk2d ones.
 */
using UnityEngine;

public class UITextMeshEx : MonoBehaviour {
	public TextMesh[]	TextMeshes;
	public tk2dTextMesh[] tk2dTextMeshes;

	public bool IsKey = false;


	public string[]	TabTexts;
	public string	TabTexts_Key;

	void Awake(){
		var useKey = false;
		if(!string.IsNullOrEmpty(TabTexts_Key)){
			useKey = true;
			TabTexts = mySingleton<MyLanguageManager>.Instance.GetSysTextArray(TabTexts_Key);
		}
		
		if(TabTexts.Length > 0){
			// Nothing is written unless the two mesh counts add up exactly to the number of
			// entries.
			if(tk2dTextMeshes.Length + TextMeshes.Length == TabTexts.Length){
				int offset = TextMeshes.Length;
				for(int i=0; i < offset; ++i){
					// With IsKey set and no array key, each entry is a key translated per label; a
					// looked-up array is used as it is.
					if(IsKey && (!useKey)){
						var meshKey = TextMeshes[i];
						meshKey.text = mySingleton<MyLanguageManager>.Instance.GetSysText(TabTexts[i]);
					}else{
						var mesh = TextMeshes[i];
						mesh.text = TabTexts[i];
					}
				}

				int count = offset + tk2dTextMeshes.Length;
				for(int i=offset; i < count; ++i){
					if(IsKey && (!useKey)){
						var meshKeyTk = tk2dTextMeshes[i - offset];
						meshKeyTk.text = mySingleton<MyLanguageManager>.Instance.GetSysText(TabTexts[i]);
					}else{
						var meshTk = tk2dTextMeshes[i - offset];
						meshTk.text = TabTexts[i];
					}
				}
			}
		}
	}
}
