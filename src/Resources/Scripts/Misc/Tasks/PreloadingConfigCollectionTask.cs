/*
 * Loads the configuration bundle into the config manager as a preloading task. On first run the
 * bundle is read from streaming assets, its bytes are written to the persistent res folder, and it
 * is reloaded from there; later runs load the persistent copy directly. Tick mirrors the active
 * loader's progress into the task token, and the task completes and excludes itself once the
 * collections are loaded.
 */
using Misc.Core.Tasks;
using Misc.Networking.Http;
using Misc.Networking.Rpc;
using Misc.Networking.Rpc.Multiplicators;
using UnityEngine;
///
/// Preload config for menu.
/// 
public class PreloadingConfigCollectionTask : TaskBase
{
    AsyncToken _LoaderToken;

    BundleLoaderBase _Loader;

    bool _IsDone;

    public PreloadingConfigCollectionTask()
    {
        _Loader = new BundleLoaderBase();
        _Loader.Connector = mySingleton<MyHttpConnector>.Instance.NativeConnector;

        SetDescription(GameUtility.GetNormalLoadingDesc());
        _IsDone = false;
    }

    private void OnBundleLoaded(object result)
    {
        AsyncToken token = result as AsyncToken;

        mySingleton<MyConfigManager>.Instance.LoadAllCollection(token.Response.assetBundle);

        _Loader.UnloadAll(false);

        // _IsDone is set only here, so the task finishes only after a bundle load reaches this
        // callback.
        _IsDone = true;
        Exclude();
    }

    private void copyConfigs(object result)
    {
        AsyncToken token = result as AsyncToken;

        byte[] bytes = token.Response.bytes;

        string path = NativePath.PersistentResPath + "configs.unity3d";

        Debug.Log(path);

        using (System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
        {
            file.Write(bytes, 0, bytes.Length);
            file.Close();

            // Unloading the streamed copy first keeps two instances of the same bundle from being
            // loaded together.
            _Loader.Unload(token.Request.Url, false);
            _LoaderToken = _Loader.Load(NativePath.PersistentPath + "configs.unity3d", OnBundleLoaded);

        }
    }

    public override void Run()
    {
        base.Run();

        System.IO.FileInfo file = new System.IO.FileInfo(NativePath.PersistentResPath + "configs.unity3d");

        if (!file.Exists)
        {
            _LoaderToken = _Loader.Load(NativePath.BasePath + "configs.unity3d", copyConfigs);
        }

        else
        {
            _LoaderToken = _Loader.Load(NativePath.PersistentPath + "configs.unity3d", OnBundleLoaded);
        }
        
    }

    public override bool IsDone
    {
        get { return _IsDone; }
    }

    public override void Tick()
    {
        // Before Run starts a load, the token is null and progress reads 0.
        if (_LoaderToken != null)
        {
            Token.Progress = _LoaderToken.Progress;
        }
        else
        {
            Token.Progress = 0.0f;
        }
    }
}
