/*
 * Keeps shop configs keyed by shop id, filled once by Initialize from the "game" config
 * collection. It also keeps a pool of live shops built from server shop data. SetShopInfo creates
 * or updates a pooled shop, attaches its config when it is first created, and restarts its timers.
 * GetShopInfo returns a pooled shop, or sends a request for it and returns null when it is absent.
 * A refresh timer asks for the shop again, and an optional disappear timer removes it from the
 * pool and posts a ShopInfoModel.
 */
using System.Collections.Generic;
using UnityEngine;
using proto;
using model;

public class MyShopManager : mySingleton<MyShopManager>
{
    private readonly Dictionary<ShopID, ShopInfo> _shopPool = new Dictionary<ShopID, ShopInfo>();
    private readonly Dictionary<ShopID, ShopConfig> _shopConfigPool = new Dictionary<ShopID, ShopConfig>();
    private bool _initialized;

    public void Initialize()
    {
        if (!_initialized)
        {
            GameConfigCollection config = mySingleton<MyConfigManager>.Instance.GetCollection<GameConfigCollection>("game");
            int count = config.ShopConfigList.Count;
            ShopConfig shopConfig = null;
            for (int i = 0; i < count; ++i)
            {
                shopConfig = config.ShopConfigList[i];
                // A later config with the same id replaces the earlier one.
                _shopConfigPool[shopConfig.id] = shopConfig;
            }
            _initialized = true;
        }
    }

    public ShopConfig GetShopConfig(ShopID id)
    {
        ShopConfig config = null;
        _shopConfigPool.TryGetValue(id, out config);
        return config;
    }

    public ShopInfo SetShopInfo(t_goods_shop_info shopData)
    {
        ShopInfo shop = null;
        ShopID id = (ShopID)shopData.shop_id;
        if (!_shopPool.TryGetValue(id, out shop))
        {
            shop = new ShopInfo(){ Id = id };
            // The config is attached only when the shop is created; if Initialize has not run yet,
            // Config stays null for that shop.
            shop.Config = GetShopConfig(id);
            _shopPool.Add(id, shop);
        }
        shop.ShopData = shopData;
        UpdateShopTimer(shop);
        return shop;
    }

    public ShopInfo GetShopInfo(ShopID id)
    {
        ShopInfo shop = null;
        if (!_shopPool.TryGetValue(id, out shop))
        {
            // Only a request is sent here; this call still returns null.
            mySingleton<MyNetManager>.Instance.goodsController.GetShopInfo((int)id);
        }
        else
        {
            // 检查过时
            UpdateShopTimer(shop);
        }
        return shop;
    }
    
    private void UpdateShopTimer(ShopInfo info)
    {
        // Removing the old timer first keeps at most one pending refresh per shop.
        if (info.UpdateKey != null)
        {
            TimerManager.Instance.Remove(info.UpdateKey);
            info.UpdateKey = null;
        }

        // The delay is the refresh time minus the server time, rounded up and multiplied by 1000;
        // for example, 1000 - 997.4 rounds up to 3, giving 3000.
        info.UpdateKey = TimerManager.Instance.AddDelay(Mathf.CeilToInt(info.ShopData.refresh_time - ServerTime.Time) * 1000, ShopUpdateCallback, info,1, TimerManager.UpdateType.OncePerFrame);

        if (info.DisappearKey != null)
        {
            TimerManager.Instance.Remove(info.DisappearKey);
            info.DisappearKey = null;
        }

        // A disappear time of zero or less means no disappear timer is set.
        if (info.ShopData.disappear_time > 0)
        {
            info.DisappearKey = TimerManager.Instance.AddDelay(Mathf.CeilToInt(info.ShopData.disappear_time - ServerTime.Time) * 1000, ShopDisappearCallback, info, 1, TimerManager.UpdateType.OncePerFrame);
        }
    }

    private void ShopDisappearCallback (object key, object param)
    {
        ShopInfo shop = param as ShopInfo;
        // Stops the refresh timer so a shop that has left the pool is not requested again.
        TimerManager.Instance.Remove(shop.UpdateKey);
        shop.UpdateKey = null;
        _shopPool.Remove(shop.Id);
        mySingleton<MyModelManager>.Instance.AddModel(new ShopInfoModel()
        {
            ShopID = shop.Id,
        }, false);
    }

    private void ShopUpdateCallback (object key, object param)
    {
        ShopInfo shop = param as ShopInfo;
        // Leaves the pooled shop and its data untouched and only asks for this shop id again.
        mySingleton<MyNetManager>.Instance.goodsController.GetShopInfo((int)shop.Id);
    }
}
