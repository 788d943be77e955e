/*
 * Creates UI panels, tips and UI effects by loading prefabs from Resources, with the path built
 * from a base path plus the enum or config name. Because the enum member's name becomes the file
 * name, each member must match its prefab's name. Effects are recycled through one stack per
 * effect type. CreateUIEffect pops from that stack before it loads anything, and DestroyUIEffect
 * pushes an effect back and hides it. An effect taken from the pool comes back inactive, while a
 * newly created one keeps the prefab's active state.
 */
using System.Collections.Generic;
using UnityEngine;

public enum TipsType
{
    tip_Goods,
    tip_Skills,
    tip_Monster,
    tip_ChapterChest,
}

public enum UIEffectType
{
    chest_open1,
    chest_open2,
    dungeon_chest,
    equip_starup,
    equip_strengthen,
    hero_equipon,
    hero_upgrade,
    midas_click,
    skill_upgrade,
    tower_effect1,
    tower_effect2,
}

/// <summary>
/// UI工厂：按名字从资源中创建界面、提示和特效（特效用完放回池中）
/// 界面：cn/ui/界面名，提示：cn/ui/tips/提示名，特效：cn/ui_effect/特效名
/// </summary>
public partial class UIFactory : mySingleton<UIFactory>
{
    /// <summary>
    /// One stack per effect type, so the effect returned most recently is reused first. An entry
    /// may be a destroyed object, which is why CreateUIEffect checks for null.
    /// </summary>
    private readonly Dictionary<UIEffectType, Stack<UIEffect>> _effectPool = new Dictionary<UIEffectType, Stack<UIEffect>>();

    public GameObject CreateUI(UIConfig key)
    {
        return Create(NativePath.Pkg_UIPath + key);
    }

    /// <summary>
    /// 界面被移除：先释放（Dispose），再销毁
    /// </summary>
    public void DestroyUI(GameObject ui)
    {
        // Dispose runs while the object still exists, before Destroy; a UI without a UIBase
        // component is only destroyed.
        UIBase usi = ui.GetComponent<UIBase>();
        if (usi != null)
        {
            usi.Dispose();
        }
        Object.Destroy(ui);
    }

    public T CreateTipInstance<T>(TipsType type) where T : TipBase
    {
        // The enum name is the prefab name: tip_Goods loads Pkg_UIPath + "tips/tip_Goods".
        GameObject go = Create(NativePath.Pkg_UIPath + "tips/" + type);
        return go == null ? null : go.GetComponent<T>();
    }

    public UIEffect CreateUIEffect(UIEffectType type)
    {
        Stack<UIEffect> pool;
        if (_effectPool.TryGetValue(type, out pool))
        {
            // Unity's overloaded == makes destroyed effects equal null, so they are dropped here
            // until a live one turns up or the stack runs out.
            while (pool.Count > 0)
            {
                UIEffect pooled = pool.Pop();
                if (pooled != null)
                    return pooled;
            }
        }
        // Reached when there is no stack for this type or it held only destroyed effects.
        GameObject go = Create(NativePath.Pkg_UIEffectPath + type);
        return go == null ? null : go.GetComponent<UIEffect>();
    }

    /// <summary>
    /// 特效用完：放回池中并隐藏
    /// </summary>
    public void DestroyUIEffect(UIEffect effect)
    {
        Stack<UIEffect> pool;
        // The pool is chosen by effect.Type, so Type must be the value the effect was created
        // with, or a later CreateUIEffect for another type would return it.
        if (!_effectPool.TryGetValue(effect.Type, out pool))
        {
            pool = new Stack<UIEffect>();
            _effectPool[effect.Type] = pool;
        }
        // The Contains check keeps an effect that is returned twice from being pushed twice, which
        // would later hand the same object to two callers.
        if (!pool.Contains(effect))
            pool.Push(effect);
        effect.gameObject.SetActive(false);
    }

    /// <summary>
    /// 从资源路径创建一个实例（名字与资源同名）
    /// </summary>
    protected GameObject Create(string path)
    {
        // Resources.Load gives null for a missing path; the error is logged and callers get null.
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            myDebug.LogError("UIFactory: no prefab " + path);
            return null;
        }
        GameObject go = Object.Instantiate(prefab) as GameObject;
        // Instantiate names the copy "name(Clone)", so the name is reset to match the prefab.
        go.name = prefab.name;
        return go;
    }
}

/// <summary>
/// 可以切换页签的界面（从其他界面跳转时指定页签）
/// </summary>
public interface ITabbed
{
    /// <summary>
    /// The meaning of each index is decided by the panel that implements this.
    /// </summary>
    void SetTab(int index);
}
