/*
 * Floating battle texts: each subclass picks a colour and a string and calls Show, which sets the
 * TextMesh, records the start position and activates the object. Update then raises the text
 * linearly by Rise over Duration seconds and destroys it through GameFactory when the time is up.
 */
using UnityEngine;

/// <summary>
/// 战斗中飘出的文字种类
/// </summary>
public enum GameText
{
    Damage,
    RecoveryHp,
    RecoveryMp,
    Word,
}

/// <summary>
/// 飘字：显示后在Duration秒内上升Rise，然后销毁
/// </summary>
public class BattleTextUnit : MonoBehaviour
{
    public TextMesh Text;
    public float Duration = 0.8f;
    public float Rise = 60f;

    private float _time;
    private Vector3 _start;
    private bool _showing;

    protected void Show(string text, Color color)
    {
        if (Text == null)
        {
            // GetComponentInChildren also checks this object itself, which is where GameFactory
            // puts the TextMesh when it builds a text without a prefab.
            Text = GetComponentInChildren<TextMesh>();
        }
        if (Text != null)
        {
            Text.text = text;
            Text.color = color;
        }
        _start = transform.localPosition;
        _time = 0f;
        _showing = true;
        gameObject.SetActive(true);
    }

    public string Content
    {
        get { return Text != null ? Text.text : string.Empty; }
    }

    void Update()
    {
        if (!_showing)
        {
            return;
        }
        _time += Time.deltaTime;
        // With a Duration of 0.8 and a Rise of 60, the text is 30 units up after 0.4 s; a Duration
        // of zero or less finishes on the first frame.
        float rate = Duration > 0f ? Mathf.Clamp01(_time / Duration) : 1f;
        transform.localPosition = _start + new Vector3(0f, Rise * rate, 0f);
        if (rate >= 1f)
        {
            _showing = false;
            GameFactory.Instance.DestroyGameText(gameObject);
        }
    }
}

/// <summary>
/// 伤害数字：己方受伤为红色，敌方为黄色
/// </summary>
public class DamageTextUnit : BattleTextUnit
{
    public void show(int damage, GameUtility.DamageType type, ushort group)
    {
        // Only the Left group gets red, and every other group value gets yellow; a damage of 120
        // shows as -120.
        Color color = group == (ushort)BattleGroup.Left ? new Color(1f, 0.2f, 0.2f) : new Color(1f, 0.85f, 0.2f);
        Show("-" + damage, color);
    }
}

/// <summary>
/// 回血（绿）或回怒（蓝）数字
/// </summary>
public class RecoveryTextUnit : BattleTextUnit
{
    public void show(int count, GameText type, string sign)
    {
        Color color = type == GameText.RecoveryMp ? new Color(0.3f, 0.6f, 1f) : new Color(0.3f, 1f, 0.3f);
        // The sign is put in front exactly as given, so "+" and 50 give +50.
        Show(sign + count, color);
    }
}

/// <summary>
/// 文字（Miss、击杀、无敌）：样式3为己方击杀（黄），4为敌方（红），其他为白
/// </summary>
public class WordTextUnit : BattleTextUnit
{
    public void show(string word, int index)
    {
        Color color;
        switch (index)
        {
            case 3:
                color = new Color(1f, 0.85f, 0.2f);
                break;
            case 4:
                color = new Color(1f, 0.2f, 0.2f);
                break;
            default:
                color = Color.white;
                break;
        }
        Show(word, color);
    }
}
