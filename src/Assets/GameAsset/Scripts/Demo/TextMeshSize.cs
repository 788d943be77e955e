/*
 * Wraps text into lines with a fixed character count and records the rendered size of the result.
 * The character width is measured once, from the renderer bounds of the first character alone, and
 * then cached. Later calls therefore reuse that width even for another mesh or font setting.
 */
using UnityEngine;

public class TextMeshSize : MonoBehaviour {
	public TextMesh		textMesh;
	public float		lineWidth = 70;
	
	public bool		autoDispose;

	private int		_numLines;
	private Vector3	_size;

	private float _textSize;

	void Awake(){
		if(autoDispose){
			Destroy(this);
		}
	}
	
	public Vector3 Size{
		get{ return _size; }
	}
	
	public void SetText(string text){
		SetText(textMesh, text);
	}
	
	public void SetText(TextMesh textMesh, string text){
		_numLines = 0;
		
		if(string.IsNullOrEmpty(text) || text.Trim().Length == 0){
			_size = Vector3.zero;
			textMesh.text = string.Empty;
			return;
		}

		text = text.Trim();

		char[] separator = {'\n'};
		string[] lines = text.Split(separator);
		int lineCount = lines.Length;
		textMesh.text = text.Substring(0, 1);

		if(_textSize <= 0){
			_textSize = textMesh.renderer.bounds.size.x;
		}

		// With lineWidth 70 and a measured character width of 7, each line holds 10 characters; at
		// least one character per line is always allowed.
		int lineSize = Mathf.Max(1, Mathf.FloorToInt(lineWidth / _textSize));
		
		string wrapped = string.Empty;


		for(int i=0; i < lineCount; ++i){
			string line = lines[i].Trim();

			// Blank source lines produce no output line, and the text left after each cut is
			// trimmed before the next cut.
			while(line.Length > 0){
				string newLine = string.Empty;

				if(line.Length <= lineSize){
					newLine = line;
					line = string.Empty;
				}else{
					newLine = line.Substring(0, lineSize);
					line = line.Substring(lineSize, line.Length-lineSize).Trim();
				}

				
				if(string.IsNullOrEmpty(wrapped)){
					_numLines++;
					wrapped = newLine;
				}else{
					_numLines++;
					wrapped = wrapped + "\n" + newLine;
				}
			}
		}

		textMesh.text = wrapped;
		
		_size = textMesh.renderer.bounds.size;
	}
}
