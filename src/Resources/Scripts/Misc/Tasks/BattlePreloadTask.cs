/*
 * Gathers the hero, effect and background ids that UnitFactory does not yet cache, and downloads
 * them one at a time. Each download's callback starts the next one, so progress comes from the
 * callbacks and Tick does nothing. Heros, Effects and Bgs must hold boxed ints and be set before
 * Run. Once the queue is empty the task marks itself done and calls Exclude.
 */
using Misc.Core.Tasks;
using Misc.Networking.Rpc;

/// <summary>
/// 用于预加载战斗资源的viewTask。
/// </summary>
public class BattlePreloadTask : TaskBase
{
    public System.Collections.ArrayList Heros;

    public System.Collections.ArrayList Effects;

    public System.Collections.ArrayList Bgs;

    /// <summary>
    /// 资源类
    /// </summary>
    public class ResourceInfo
    {
        public int id;
        public GameUtility.AssetBundleType type;
    }
    private System.Collections.Queue loads = new System.Collections.Queue();

    private int total;

    private bool _IsDone;

    public BattlePreloadTask()
    {
        _IsDone = false;
        SetDescription(GameUtility.GetBattleLoadingDesc());
    }

    public override void Run()
    {
        // Ids are deduplicated across all three lists, so an id found in both Heros and Bgs is
        // queued once, with the type of the first list that holds it.
        System.Collections.Generic.Dictionary<int, bool> tmpRes = new System.Collections.Generic.Dictionary<int, bool>();
        for (int i = 0; i < Heros.Count; i++)
        {
            if (!tmpRes.ContainsKey((int)Heros[i]) && !UnitFactory.Instance.IsCache((int)Heros[i]))
            {
                ResourceInfo info = new ResourceInfo();
                info.id = (int)Heros[i];
                info.type = GameUtility.AssetBundleType.Unit;
                loads.Enqueue(info);
                tmpRes.Add((int)Heros[i],true);
            }
        }
        for (int i = 0; i < Effects.Count; i++)
        {
            if (!tmpRes.ContainsKey((int)Effects[i]) && !UnitFactory.Instance.IsCache((int)Effects[i]))
            {
                ResourceInfo info = new ResourceInfo();
                info.id = (int)Effects[i];
                info.type = GameUtility.AssetBundleType.Effect;
                loads.Enqueue(info);
                tmpRes.Add((int)Effects[i], true);
            }
        }
        for (int i = 0; i < Bgs.Count; i++)
        {
            if (!tmpRes.ContainsKey((int)Bgs[i]) && !UnitFactory.Instance.IsCache((int)Bgs[i]))
            {
                ResourceInfo info = new ResourceInfo();
                info.id = (int)Bgs[i];
                info.type = GameUtility.AssetBundleType.Stage;
                loads.Enqueue(info);
                tmpRes.Add((int)Bgs[i], true);
            }
        }

        // total is fixed before the first dequeue and is the divisor for progress.
        total = loads.Count;

        if (loads.Count > 0)
        {
            LoadQueue((ResourceInfo)loads.Dequeue());
        }
        else
        {
            this.Token.Progress = 1.0f;
            _IsDone = true;
            Exclude();
        }
        tmpRes.Clear();
    }

    /// <summary>
    /// 回调
    /// </summary>
    private void AssetBundleDownloadCallBack(UnitResource resource)
    {
        if (resource.type ==  GameUtility.AssetBundleType.Unit)
        {
            // Unit bundles also get an animation cache built before the next download starts.
            UnitFactory.Instance.CreateUnitAnimCache(resource.id, 1);
        }

        if (loads.Count > 0)
        {
            LoadQueue((ResourceInfo)loads.Dequeue());
            // Progress is taken after the dequeue, so it counts downloads started; with total 4,
            // the first callback leaves 2 queued and gives 0.5.
            this.Token.Progress = 1.0f - (float)loads.Count / (float)total;
        }
        else
        {
            this.Token.Progress = 1.0f;
            _IsDone = true;
            Exclude();
        }
    }

    private void LoadQueue(ResourceInfo info)
    {
        UnitFactory.Instance.AssetBundleDownload(info.id, info.type, AssetBundleDownloadCallBack);
    }

    public override bool IsDone
    {
        get { return _IsDone; }
    }

    public override void Tick()
    {
    }
}
