/*
 * Downloads an asset bundle over HTTP, stores the response's bytes and bundle in the given
 * UnitResource, and then calls the callback with that resource. The next callback is passed
 * through unchanged, so the callback decides whether a follow-up load runs.
 */
using UnityEngine;
using Misc.Networking.Rpc;

/// <summary>
/// 一个下载的资源包：编号或名字、类型、下载的字节和包
/// </summary>
public class UnitResource
{
    public int id;
    public string name;
    public GameUtility.AssetBundleType type;
    public byte[] bytes;
    public AssetBundle assetBundle;
}

namespace Assets.Scripts.Misc.Networking.Rpc.Loaders
{
    public delegate void AssetBundleLoadCallBack(UnitResource resource, AssetBundleLoadCallBack callback = null);

    /// <summary>
    /// 下载一个资源包，填好resource后回调（next原样交给回调）
    /// </summary>
    public class AssetBundleLoader
    {
        /// <summary>
        /// Each loader owns its own connector, so the one-request FIFO setting limits only the
        /// loads started through this instance.
        /// </summary>
        private readonly HttpConnector _connector = new HttpConnector
        {
            MaxConcurrentRequests = 1,
            ConcurencyMode = ConcurencyMode.FifoQueued
        };

        public AsyncToken Load(string url, UnitResource resource, AssetBundleLoadCallBack callback, AssetBundleLoadCallBack next)
        {
            return _connector.Send(url, result =>
            {
                WWW response = ((AsyncToken)result).Response;
                resource.bytes = response.bytes;
                resource.assetBundle = response.assetBundle;
                callback(resource, next);
            });
        }
    }
}
