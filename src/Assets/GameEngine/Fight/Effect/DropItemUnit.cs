/*
 * Shows a dropped goods icon beside a dead hero, parented to that hero's scene root, and pops it
 * up 40 units with a 0.3 s tween. After CollectDelay seconds it hands itself to the root through
 * RemoveDropItem and then GetDropItem, or destroys itself when there is no root.
 */
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// 怪物阵亡时掉出的物品：弹出后过CollectDelay秒自动飞进宝箱
/// </summary>
public class DropItemUnit : MonoBehaviour
{
    public tk2dSprite Icon;
    public float CollectDelay = 1.5f;

    private BattleSceneObject _root;

    public void ShowDropItem(Hero hero, int index, proto.p_dungeon_drops drop)
    {
        _root = hero.unitRoot;
        if (_root != null)
        {
            transform.parent = _root.transform;
        }
        // Index spreads the drops sideways, 40 units apart, starting at -20: index 0 sits at -20,
        // index 1 at +20 and index 2 at +60.
        Vector3 position = hero.DefaultPosition + new Vector3(index * 40f - 20f, 20f, -50f);
        transform.localPosition = position;
        transform.localScale = Vector3.one;

        GoodsConfig config = mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(drop.goods_tid);
        if (Icon != null && config != null)
        {
            Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetGoodsAtlas(), "Item" + config.icon);
        }

        HOTween.To(transform, 0.3f, new TweenParms()
            .Prop("localPosition", position + new Vector3(0f, 40f, 0f))
            .Ease(EaseType.EaseOutQuad)
            .UpdateType(UpdateType.Update));

        gameObject.SetActive(true);
        // Invoke finds Collect by its name, so renaming that method silently stops the pickup.
        Invoke("Collect", CollectDelay);
    }

    private void Collect()
    {
        if (_root == null)
        {
            GameFactory.Instance.DestroyBattleItem(gameObject);
            return;
        }
        _root.RemoveDropItem(this);
        _root.GetDropItem(this);
    }
}
