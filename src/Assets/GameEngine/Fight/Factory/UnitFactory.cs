/*
 * Downloads one asset bundle per id and keeps the result, then builds battle units, skill effects
 * and stage backgrounds from it. AssetBundleDownload starts a WWW request per id, or joins one
 * already running, and connects OnUpdate to the system update signal while downloads are pending.
 * OnUpdate stores each finished result in _resources, even a failed one with no bundle, and calls
 * its waiting callbacks. Instantiate uses _resources and the type recorded at download time to
 * pick a prefab or build one in code; CreateUnitAnim takes pooled copies first. Dispose destroys
 * the pool and unloads the bundles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战斗单位、技能特效和战斗背景的工厂。
/// 资源包按编号下载（units/编号.unity3d、effects/编号.unity3d、stages/编号.unity3d），
/// 单位和特效的预制体取包里的主资源；包里没有时取 cn/battle/units/编号 或 cn/battle/effects/编号，
/// 再没有时取通用模板 cn/battle/unit 或 cn/battle/effect；都没有时按类型现场搭一个。
/// </summary>
public class UnitFactory : mySingleton<UnitFactory>
{
    /// <summary>
    /// One download in progress and the callbacks waiting for it.
    /// </summary>
    private class Loading
    {
        public UnitResource Resource;
        public WWW Request;
        public readonly List<Action<UnitResource>> Callbacks = new List<Action<UnitResource>>();
    }

    /// <summary>
    /// Finished downloads, failed ones included, so IsCache is true once a download ends, with or
    /// without a bundle.
    /// </summary>
    private readonly Dictionary<int, UnitResource> _resources = new Dictionary<int, UnitResource>();
    /// <summary>
    /// Type per id, set on every download request with the last one winning; Dispose leaves it in
    /// place.
    /// </summary>
    private readonly Dictionary<int, GameUtility.AssetBundleType> _types = new Dictionary<int, GameUtility.AssetBundleType>();
    private readonly Dictionary<int, Loading> _loading = new Dictionary<int, Loading>();
    /// <summary>
    /// Prebuilt inactive instances per id, filled by CreateUnitAnimCache.
    /// </summary>
    private readonly Dictionary<int, Stack<GameObject>> _pool = new Dictionary<int, Stack<GameObject>>();
    /// <summary>
    /// Whether OnUpdate is connected, so it is connected only once.
    /// </summary>
    private bool _listening;

    #region 资源包
    public bool IsCache(int id)
    {
        return _resources.ContainsKey(id);
    }

    public static string GetBundleKey(int id, GameUtility.AssetBundleType type)
    {
        // For example, id 1203 as a Unit gives units/1203.unity3d.
        return GetFolder(type) + "/" + id + ".unity3d";
    }

    private static string GetFolder(GameUtility.AssetBundleType type)
    {
        switch (type)
        {
            case GameUtility.AssetBundleType.Unit:
                return "units";
            case GameUtility.AssetBundleType.Effect:
                return "effects";
            case GameUtility.AssetBundleType.Stage:
                return "stages";
            default:
                return "update";
        }
    }

    /// <summary>
    /// 下载一个资源包（已下载的立即回调；下载失败时资源里没有包，之后使用模板）
    /// </summary>
    public void AssetBundleDownload(int id, GameUtility.AssetBundleType type, Action<UnitResource> callback)
    {
        // The type is recorded before the cache check, so even a cached id picks up the latest
        // type for Instantiate.
        _types[id] = type;

        UnitResource cached;
        if (_resources.TryGetValue(id, out cached))
        {
            if (callback != null)
            {
                // A finished id calls back at once, inside this call.
                callback(cached);
            }
            return;
        }

        Loading loading;
        // A second request for an id already downloading only adds its callback; the pending
        // resource keeps the first request's type.
        if (!_loading.TryGetValue(id, out loading))
        {
            string key = GetBundleKey(id, type);
            loading = new Loading();
            loading.Resource = new UnitResource { id = id, name = key, type = type };
            loading.Request = new WWW(NativePath.GetRealResPath(key) + key);
            _loading[id] = loading;
        }
        if (callback != null)
        {
            loading.Callbacks.Add(callback);
        }
        if (!_listening)
        {
            _listening = true;
            MySystemManager.Instance.UpdateSignal.Connect(OnUpdate);
        }
    }

    private void OnUpdate(params object[] args)
    {
        // Iterates over a copy so finished entries can be removed, and downloads started by
        // callbacks wait for the next update.
        foreach (KeyValuePair<int, Loading> pair in new List<KeyValuePair<int, Loading>>(_loading))
        {
            Loading loading = pair.Value;
            if (!loading.Request.isDone)
            {
                continue;
            }
            _loading.Remove(pair.Key);
            UnitResource resource = loading.Resource;
            // A failed download is logged and stored without a bundle, so Instantiate and
            // CreateBattleBg fall back to Resources.
            if (string.IsNullOrEmpty(loading.Request.error))
            {
                resource.bytes = loading.Request.bytes;
                resource.assetBundle = loading.Request.assetBundle;
            }
            else
            {
                myDebug.Log("UnitFactory: " + loading.Request.url + ": " + loading.Request.error);
            }
            // Disposed only after bytes and assetBundle have been read.
            loading.Request.Dispose();
            // Stored before the callbacks run, so a callback asking for the same id gets the
            // cached result.
            _resources[pair.Key] = resource;
            foreach (Action<UnitResource> callback in loading.Callbacks)
            {
                callback(resource);
            }
        }
        // Disconnects once nothing is pending; a later download connects again.
        if (_loading.Count == 0 && _listening)
        {
            _listening = false;
            MySystemManager.Instance.UpdateSignal.Disconnect(OnUpdate);
        }
    }
    #endregion

    #region 单位和特效
    /// <summary>
    /// 预先创建n个实例备用
    /// </summary>
    public void CreateUnitAnimCache(int id, int n)
    {
        Stack<GameObject> pool;
        if (!_pool.TryGetValue(id, out pool))
        {
            pool = new Stack<GameObject>();
            _pool[id] = pool;
        }
        for (int i = 0; i < n; i++)
        {
            // Stops at the first null instance and keeps the ones already made.
            GameObject go = Instantiate(id);
            if (go == null)
            {
                return;
            }
            go.SetActive(false);
            // Pooled copies survive scene loads until Dispose destroys them.
            UnityEngine.Object.DontDestroyOnLoad(go);
            pool.Push(go);
        }
    }

    public GameObject CreateUnitAnim(int id)
    {
        GameObject go = null;
        Stack<GameObject> pool;
        if (_pool.TryGetValue(id, out pool))
        {
            // Skips pool entries that Unity reports as null, such as ones already destroyed.
            while (pool.Count > 0 && go == null)
            {
                go = pool.Pop();
            }
        }
        if (go == null)
        {
            go = Instantiate(id);
        }
        if (go != null)
        {
            go.SetActive(true);
        }
        return go;
    }

    public void DestroyUnitAnim(GameObject go, int id)
    {
        if (go != null)
        {
            // The instance is destroyed, not pushed back to the pool.
            UnityEngine.Object.Destroy(go);
        }
    }

    /// <summary>
    /// Tries the bundle's main asset, then Resources by the recorded type; if no type is recorded
    /// it tries Unit, then Effect. Because LoadPrefab also falls back to the template, an id with
    /// no recorded type becomes a unit whenever the unit template exists.
    /// </summary>
    private GameObject Instantiate(int id)
    {
        GameUtility.AssetBundleType type;
        bool known = _types.TryGetValue(id, out type);
        GameObject prefab = null;

        UnitResource resource;
        if (_resources.TryGetValue(id, out resource) && resource.assetBundle != null)
        {
            prefab = resource.assetBundle.mainAsset as GameObject;
        }
        if (prefab == null)
        {
            if (known)
            {
                prefab = LoadPrefab(id, type);
            }
            else
            {
                prefab = LoadPrefab(id, GameUtility.AssetBundleType.Unit);
                if (prefab != null)
                {
                    type = GameUtility.AssetBundleType.Unit;
                    known = true;
                }
                else
                {
                    prefab = LoadPrefab(id, GameUtility.AssetBundleType.Effect);
                    type = GameUtility.AssetBundleType.Effect;
                    known = prefab != null;
                }
            }
        }

        GameObject go;
        if (prefab != null)
        {
            go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        }
        else if (known && type == GameUtility.AssetBundleType.Unit)
        {
            go = BuildUnit();
        }
        else
        {
            go = BuildEffect();
        }
        // Instances are named by their id.
        go.name = id.ToString();

        EffectUnit effect = go.GetComponent<EffectUnit>();
        // Only effects that are not heroes are told their factory id.
        if (effect != null && go.GetComponent<Hero>() == null)
        {
            effect.SetUnitFactory(id);
        }
        return go;
    }

    private static GameObject LoadPrefab(int id, GameUtility.AssetBundleType type)
    {
        string folder = GetFolder(type);
        GameObject prefab = Resources.Load(NativePath.Language + "/battle/" + folder + "/" + id) as GameObject;
        if (prefab == null)
        {
            string template = type == GameUtility.AssetBundleType.Unit ? "unit" : "effect";
            prefab = Resources.Load(NativePath.Language + "/battle/" + template) as GameObject;
        }
        return prefab;
    }

    /// <summary>
    /// 没有预制体时的单位：根上是Hero和碰撞框，子物体unitSprite上是骨骼动画
    /// </summary>
    private static GameObject BuildUnit()
    {
        GameObject go = new GameObject("unit");
        // Kept inactive while components are added, so the Hero's startup runs on activation with
        // unitSprite already set.
        go.SetActive(false);
        GameObject sprite = new GameObject("unitSprite");
        sprite.transform.parent = go.transform;
        sprite.AddComponent<SmoothMoves.BoneAnimation>();
        sprite.AddComponent<BoneAnimationUnit>();
        go.AddComponent<BoxCollider2D>();
        Hero hero = go.AddComponent<Hero>();
        hero.unitSprite = sprite;
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// 没有预制体时的特效：带有各种技能特效行为
    /// </summary>
    private static GameObject BuildEffect()
    {
        GameObject go = new GameObject("effect");
        go.AddComponent<EffectUnit>();
        go.AddComponent<Shockwave>();
        go.AddComponent<ClockedEffect>();
        go.AddComponent<ArrowsEffect>();
        go.AddComponent<CatapultEffect>();
        go.AddComponent<AoEEffect>();
        return go;
    }
    #endregion

    #region 背景
    public Sprite CreateBattleBg(int sceneId)
    {
        Sprite sprite = null;
        UnitResource resource;
        if (_resources.TryGetValue(sceneId, out resource) && resource.assetBundle != null)
        {
            // A stage bundle holds the sprite under the scene id; otherwise it comes from
            // Resources.
            sprite = resource.assetBundle.Load(sceneId.ToString(), typeof(Sprite)) as Sprite;
        }
        if (sprite == null)
        {
            sprite = Resources.Load<Sprite>(NativePath.Language + "/battle/stages/" + sceneId);
        }
        return sprite;
    }
    #endregion

    /// <summary>
    /// 离开战斗时释放备用实例和资源包
    /// </summary>
    public void Dispose()
    {
        // Pending downloads and recorded types are kept, so a download that finishes after Dispose
        // refills _resources.
        foreach (Stack<GameObject> pool in _pool.Values)
        {
            foreach (GameObject go in pool)
            {
                if (go != null)
                {
                    UnityEngine.Object.Destroy(go);
                }
            }
        }
        _pool.Clear();
        foreach (UnitResource resource in _resources.Values)
        {
            if (resource.assetBundle != null)
            {
                // Unload(false) keeps assets already loaded from the bundle alive for instances
                // still in use.
                resource.assetBundle.Unload(false);
            }
        }
        _resources.Clear();
    }
}
