/*
 * Floating text popup. Show sets the text and colour and shrinks the object from 1.3 scale to 1;
 * Hide then drifts it up 90 units while fading its alpha, and Remove destroys the object, so each
 * instance is shown only once.
 */
using UnityEngine;
using Holoville.HOTween;

public class UITextEffect : MonoBehaviour {
	public TextMesh Text;
	
	public void Show(string text)
	{
		gameObject.SetActive(true);
		
		Text.text = text;
		
		Text.color = ColorUtils.FromRGBA(0x40f90fffu);
		
		transform.localScale = new Vector3(1.3f, 1.3f, 1f);
		HOTween.To(transform, 
			0.25f, 
			new TweenParms().Prop("localScale", Vector3.one).OnComplete(Hide).Ease(EaseType.EaseOutQuint)
		);
	}
	
	public void Hide()
	{
		HOTween.To(transform,
			0.85f,
			new TweenParms().Prop("localPosition", new Vector3(transform.localPosition.x, transform.localPosition.y + 90f, 0f)).OnComplete(Remove)
		);
		
		Color c = Text.color;
		c.a = 0f;
		HOTween.To(Text,
			0.84f,
			new TweenParms().Prop("color", c)
		);
	}
	
	void Remove()
	{
		Destroy(gameObject);
	}
}
