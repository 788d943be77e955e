/*
 * Creates and destroys battle items and floating texts. Each create call first tries a Resources
 * prefab under the language folder at a per-kind path named after the enum value. If there is
 * none, it builds a bare GameObject with the matching component, and either way it names the
 * object after the kind. The destroy methods call Object.Destroy, which removes the object at the
 * end of the frame.
 */
using UnityEngine;

/// <summary>
/// 战斗中的小物件（血条、释放特效、爆点、状态图标、箭矢、掉落物）和飘字的工厂。
/// 预制体为 cn/battle/items/名字 和 cn/battle/texts/名字；没有预制体时按种类现场搭一个。
/// </summary>
public class GameFactory : mySingleton<GameFactory>
{
    public GameObject CreateBattleItem(GameUtility.BattleItem item)
    {
        GameObject go = Create(NativePath.Language + "/battle/items/" + item);
        if (go == null)
        {
            go = BuildBattleItem(item);
        }
        go.name = item.ToString();
        // SetGameFactory is called whenever an EffectUnit is present, whether the item was loaded
        // or built.
        EffectUnit effect = go.GetComponent<EffectUnit>();
        if (effect != null)
        {
            effect.SetGameFactory();
        }
        return go;
    }

    public void DestroyBattleItem(GameObject go)
    {
        if (go != null)
        {
            Object.Destroy(go);
        }
    }

    public GameObject CreateGameText(GameText type)
    {
        GameObject go = Create(NativePath.Language + "/battle/texts/" + type);
        if (go == null)
        {
            go = new GameObject();
            // The TextMesh sits on the same object, where BattleTextUnit.Show finds it through
            // GetComponentInChildren.
            go.AddComponent<TextMesh>();
            switch (type)
            {
                case GameText.Damage:
                    go.AddComponent<DamageTextUnit>();
                    break;
                case GameText.Word:
                    go.AddComponent<WordTextUnit>();
                    break;
                // RecoveryHp, RecoveryMp and any other kind all get a RecoveryTextUnit.
                default:
                    go.AddComponent<RecoveryTextUnit>();
                    break;
            }
        }
        go.name = type.ToString();
        return go;
    }

    public void DestroyGameText(GameObject go)
    {
        if (go != null)
        {
            Object.Destroy(go);
        }
    }

    private static GameObject Create(string path)
    {
        // Resources.Load returns null for a path that does not exist, so null here means there is
        // no prefab, not that an error occurred.
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            return null;
        }
        return Object.Instantiate(prefab) as GameObject;
    }

    private static GameObject BuildBattleItem(GameUtility.BattleItem item)
    {
        GameObject go = new GameObject();
        switch (item)
        {
            case GameUtility.BattleItem.HpBar:
                go.AddComponent<HpUnit>();
                break;
            case GameUtility.BattleItem.Boss:
                go.AddComponent<EffectUnit>().Duration = 0f;
                break;
            case GameUtility.BattleItem.SkillRelease:
            case GameUtility.BattleItem.BigRelease:
            case GameUtility.BattleItem.Baodian1:
                go.AddComponent<EffectUnit>().Duration = 0.5f;
                break;
            case GameUtility.BattleItem.HitItem:
                go.AddComponent<tk2dSprite>();
                break;
            case GameUtility.BattleItem.ChenMo:
            case GameUtility.BattleItem.Yun:
            case GameUtility.BattleItem.Meihuo:
                go.AddComponent<EffectUnit>().Duration = 0f;
                break;
            case GameUtility.BattleItem.Arrow:
                go.AddComponent<Arrows>();
                break;
            case GameUtility.BattleItem.DropItem:
                go.AddComponent<DropItemUnit>();
                break;
        }
        // Kinds that the switch does not list come back as an empty GameObject with no added
        // component.
        return go;
    }
}
