/*
 * Loads the icon atlas and the art-mini atlas from their own bundles, and only those the resource
 * manager does not hold yet. Run only sets a flag, after which Tick starts up to three loads in
 * one batch. Each load's callback takes the sprite collection named by the bundle's main asset,
 * gives it to the resource manager, and drops its URL. The task ends when no URLs remain.
 */
using System.Collections.Generic;
using Misc.Core.Tasks;
using Misc.Networking.Http;
using Misc.Networking.Rpc;
using Misc.Networking.Rpc.Multiplicators;
using UnityEngine;

                //@Title:预加载必要的Atlas资源
                //@Desc:不要用源数据的Bundle加载器加载Atlas;Atlas资源必须另外加载
public class PreloadingAtlasTask : TaskBase
{
    AsyncToken _LoaderToken;

    BundleLoaderBase _Loader;

    bool _IsDone;

    List<string> _urlList;

    int _total;

    int _done;

    private bool _running;//!<is this task start loading
    /// <summary>
    ///    when library is preparing resource, don't load more than three at a time.
    /// </summary>
    private bool _isloading = false;

    public PreloadingAtlasTask()
    {
        _Loader = new BundleLoaderBase();
        _Loader.Connector = mySingleton<MyHttpConnector>.Instance.NativeConnector;

        SetDescription(GameUtility.GetNormalLoadingDesc());
        _urlList = new List<string>();
        if (mySingleton<MyResourceManager>.Instance.GetGoodsAtlas() == null)
        {
            // The URL is the resolved resource root with the relative bundle path appended.
            _urlList.Add(NativePath.GetRealResPath("atlas/icons.unity3d") + "atlas/icons.unity3d");
        }
        if (mySingleton<MyResourceManager>.Instance.GetArtMiniAtlas() == null)
        {
            _urlList.Add(NativePath.GetRealResPath("atlas/art_minis.unity3d") + "atlas/art_minis.unity3d");
        }
        _total = _urlList.Count;
        _IsDone = false;
    }
    private void OnBundleLoaded(object result)
    {
        AsyncToken token = result as AsyncToken;

        if (_urlList.Contains(token.Request.Url))
        {
            _urlList.Remove(token.Request.Url);
        }
        switch (token.Response.assetBundle.mainAsset.name)
        {
            case "icons":
                tk2dSpriteCollectionData icons = token.Response.assetBundle.Load("icons", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                mySingleton<MyResourceManager>.Instance.SetIconAtlas(icons);
                break;
            case "art_minis"://onlyforstage
                tk2dSpriteCollectionData art_minis = token.Response.assetBundle.Load("art_minis", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
                mySingleton<MyResourceManager>.Instance.SetArtMini(art_minis);
                break;
        }
        // Unload(false) frees the bundle but keeps the sprite collection already loaded from it.
        token.Response.assetBundle.Unload(false);
        _done++;
        // While other URLs are still pending this stays true, so Tick does not start a second
        // batch for loads already under way.
        _isloading = _urlList.Count > 0;
    }
    public override void Run()
    {
        base.Run();

        _running = true;
    }

    public override bool IsDone
    {
        get { return _IsDone; }
    }

    public override void Tick()
    {
        // With nothing to load, the first Tick finishes the task.
        if (_total == 0)
        {
            Token.Progress = 1f;
            _IsDone = true;
            Exclude();
        }
        else
        {
            // _LoaderToken is overwritten for each load in a batch, so progress follows only the
            // last load started.
            Token.Progress = _LoaderToken == null ? 1f : _LoaderToken.Progress;
        }
        if (_urlList.Count == 0)
        {
            _IsDone = true;
            Exclude();
        }
        else if(_running&&!_isloading)
        {
            int maxDownNum = Mathf.Min(3, _urlList.Count);
            for (int i = 0; i < maxDownNum; i++)
			{
               _LoaderToken = _Loader.Load(_urlList[i], OnBundleLoaded);
			}

            _isloading = true;
        }
    }
}
