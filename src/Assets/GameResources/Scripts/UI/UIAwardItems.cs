/*
 * Measures and lays out one reward row: Layout places the icon, puts the count text after a gap
 * and records the row's extent in Size, which callers use to stack rows.
 */
using UnityEngine;

public class UIAwardItems : MonoBehaviour
{
    public AwardItemType type;
    public tk2dSprite Icon;
    public TextMesh Count;
    public UIGoodsItem GoodsIcon;

    public float Gap = 15;
    public float CharacterSize = 5;

    private Vector2 _size;

    public void Layout()
    {
        gameObject.SetActive(true);

        Bounds bounds = Icon.CurrentSprite.GetBounds();
        // Both axes are scaled by the x components only. Size reads zero until Layout has run.
        _size = bounds.size * Icon.gameObject.transform.localScale.x * Icon.scale.x;

        Vector3 pos = Icon.gameObject.transform.localPosition;
        pos.x = _size.x / 2;
        Icon.gameObject.transform.localPosition = pos;

        if (GoodsIcon != null)
        {
            GoodsIcon.transform.localPosition = new Vector3(pos.x, pos.y, GoodsIcon.transform.localPosition.z);
        }

        _size.x += Gap;

        pos = Count.transform.localPosition;
        pos.x = _size.x;
        Count.transform.localPosition = pos;

        // Text width is estimated as characters times CharacterSize: "x120" adds 4 * 5 = 20, so a
        // 40-wide icon gives 40 + 15 + 20 = 75.
        _size.x += Count.text.Length * CharacterSize;
    }

    public Vector2 Size
    {
        get
        {
            return _size;
        }
    }
}
