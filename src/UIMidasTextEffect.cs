/*
 * Pops a label in and then drifts it away: Show sets the text and half-transparent color, then
 * tweens to full alpha while shrinking from double scale and unrotating. On completion, Hide moves
 * it by the stored shift while fading it out, and Remove destroys the object. Hide reads fields
 * that Show sets.
 */
using Holoville.HOTween;
using UnityEngine;

public class UIMidasTextEffect : MonoBehaviour
{
    public tk2dTextMesh Text;
    float _duration2;
    Vector3 _shift;

    public void Show(string text, Color color, float duration, float duration2,
        Vector3 scale, Vector3 shift, Quaternion startRotation, EaseType easeInType)
    {
        color.a = 0.5f;
        // Stays hidden until the scale tween's OnStart reactivates it.
        gameObject.SetActive(false);
        Text.text = text;
        Text.color = color;
        Text.scale = scale;
        _shift = shift;
        _duration2 = duration2;
        color.a = 1f;
        HOTween.To(Text, duration, (new TweenParms()).Prop("color", color));
        transform.localScale = new Vector3(2f, 2f, 1f);
        transform.localRotation = startRotation;
        HOTween.To(transform, duration,
            (new TweenParms())
            .Prop("localScale", Vector3.one)
            .Prop("localRotation", Quaternion.identity)
            .OnComplete(Hide)
            .Ease(easeInType)
            .OnStart(() =>
            {
                gameObject.SetActive(true);
            })
            );
    }

    public void Hide()
    {
        HOTween.To(transform, _duration2,
            (new TweenParms()).Prop("localPosition", transform.localPosition + _shift)
            .OnComplete(Remove)
            );
        Color c = Text.color;
        c.a = 0;
        // Slightly shorter than the move, so the fade finishes before Remove destroys the object.
        HOTween.To(Text, _duration2 - 0.01f,
            (new TweenParms()).Prop("color", c)
            );
    }

    void Remove()
    {
        Destroy(gameObject);
    }
}
