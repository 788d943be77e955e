/*
 * Gates UI features by player level. Feature rules load once from the "game" config into a pool
 * keyed by id, and a set records which rules are unlocked. InitFeatures fills the set silently.
 * UpdateFeatures does the same but sends a tutorial event for each newly unlocked feature. UI
 * checks map a UIConfig and param to a rule and test whether it is unlocked.
 */
using System.Collections.Generic;

/// <summary>
/// 功能管理器
/// </summary>
public class MyFeatureManager : mySingleton<MyFeatureManager>
{
	private bool _initialized = false;
	private bool _updated = false;
	private readonly Dictionary<int, FeatureConfig> _featureConfigPool = new Dictionary<int, FeatureConfig>();
	private readonly HashSet<FeatureConfig> _availables = new HashSet<FeatureConfig>(); 

	public void Initialize()
	{
		if (_initialized == false)
		{
			var gameConfigCollection = mySingleton<MyConfigManager>.Instance.GetCollection<GameConfigCollection>("game");
			List<FeatureConfig> listRules = gameConfigCollection.FeatureConfigList;
			foreach (var featureConfig in listRules)
			{
				// A duplicate id keeps the last rule in the list.
				_featureConfigPool[featureConfig.id] = featureConfig;
			}
			_initialized = true;
		}
	}

    public void InitFeatures()
	{
		foreach (var item in _featureConfigPool.Values)
		{
			if (_availables.Contains(item)) continue;
			// A feature unlocks at or below the player's level; with level 10, a level-12 feature
			// is skipped and a level-8 one is added.
			if (item.level > PlayerInfo.Instance.level) continue;
			_availables.Add(item);
		}
	}

	public void UpdateFeatures()
	{
		foreach (var item in _featureConfigPool.Values)
		{
			// Already-unlocked features are skipped, so each feature's tutorial event fires only
			// once, and only for rules not already added by InitFeatures.
			if (_availables.Contains(item)) continue;
			if (item.level > PlayerInfo.Instance.level) continue;
			_availables.Add(item);
            // 添加功能引导开始
            mySingleton<MyTutorialManager>.Instance.SendEvent(TutorialEventType.FeatureEnabled, item.id);
        }
	}
	
    /// <summary>
    /// 通过玩家等级获取新增功能
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public FeatureConfig GetFeatureConfigByLevel(int level)
    {
        FeatureConfig config = null;

        foreach (var item in _featureConfigPool.Values)
        {
            // Returns the first still-locked rule whose level equals the given one, or null if
            // none matches.
            if (_availables.Contains(item)) continue;
            if (item.level == level)
            {  
                config = item;
                break;
            }
        }

        return config;
    }

	public bool CheckFeatureEnabled(UIConfig ui, int param)
	{
		bool isEnabled = false;
		if (ui != UIConfig.ui_None)
		{
			FeatureConfig feature = GetFeatureConfig(ui, param);
			// A UI with no matching rule is not gated, so it counts as enabled.
			isEnabled = feature == null || _availables.Contains(feature);
		}
		else
		{
			isEnabled = true;
		}
		return isEnabled;
	}

    public FeatureConfig GetFeatureConfig(UIConfig ui, int param)
    {
		FeatureConfig config = null;
        if (ui != UIConfig.ui_None)
        {      
            foreach (var item in _featureConfigPool.Values)
            {
                // The first rule matching both the UI and the param is used, so a second rule with
                // the same pair is never seen.
                if (item.itemid == ui && item.param == param)
                {
                    config = item;
                    break;
                }
            }
        }
        return config;
    }
}

/// <summary>
/// 功能解锁Json数据
/// </summary>
public class FeatureJsonData
{
	public List<FeatureConfig> rules;
}

/// <summary>
/// 功能解锁元数据
/// </summary>
[System.Serializable]
public class FeatureConfig
{
	public int id;
	public UIConfig itemid;
	public int param;
	public int level;
	public string desc;
}
