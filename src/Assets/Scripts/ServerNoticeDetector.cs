/*
 * Fetches and shows a server notice when the current server date is in a later year, or on a later
 * day of the year, than the timestamp stored for this player; otherwise the component does nothing
 * and stays alive. An HttpConnector wrapped in a TokenMultiplicator loads the notice. OnResult
 * decides whether to open UIServerNotice. Success, timeout and fault all destroy the component,
 * and OnDestroy then releases the loader and the connector. The stored timestamp is only written
 * when the notice popup closes, so a notice that is never shown is fetched again on the next
 * Detect.
 */
using Misc.Core.Signals;
using Misc.Networking.Rpc;
using Misc.Networking.Rpc.Multiplicators;
using System;
using System.Text;
using UnityEngine;
public class ServerNoticeDetector : MonoBehaviour
{
    private HttpConnector _connector;
    private TokenMultiplicator<UnityEngine.Object> _loader;
    private UIServerNotice _noticeUI;
    /// <summary>
    /// Defaults to true. While it stays true, OnResult throws away the loaded notice and shows
    /// nothing.
    /// </summary>
    public bool IsNewComer = true;
    public void Detect()
    {
        DateTime now;
        DateTime lastNotice;
        try
        {
            // The key is made per player, so each account keeps its own last-notice time. Any
            // failure here, including a bad conversion, logs the message and removes the component
            // before any request is made.
            int prefsValue = PlayerPrefs.GetInt(GameUtility.GetPlayerIdentifier("notice_timestamp"));
            now = GameUtility.GetDateTime(ServerTime.Time);
            lastNotice = GameUtility.GetDateTime(prefsValue);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
            Destroy(this);
            return;
        }

        // Example: stored day 40 and now day 41 of the same year fetches. Day 41 again, in the
        // same year, skips the fetch.
        if (now.Year > lastNotice.Year || now.DayOfYear > lastNotice.DayOfYear)
        {
            _connector = new HttpConnector();
            _connector.Timeout = 8f;
            _connector.OnTimeout.Connect(OnTimeOut);
            // Timeout and fault both end in Destroy. That runs OnDestroy, so a failed request
            // still unloads and disposes what was created here.
            _connector.FaultHandler = OnFault;

            _loader = new TokenMultiplicator<UnityEngine.Object>()
            {
                Connector = _connector,
                ResponseExtractor = OnResponse
            };

            // OnResponse becomes the extractor, so each response is reduced to its asset bundle
            // before OnResult runs.
            _loader.Load(string.Format("~" + URL.NoticeURL, UIGateway.SERVER_ID), OnResult);
        }
    }

    private UnityEngine.Object OnResponse(WWW response)
    {
        return response.assetBundle;
    }

    private void OnResult(object result)
    {
        // The checks run in order: newcomer, then a card-acquired screen on top, then an active
        // tutorial. Any of them drops the notice, but Destroy still runs.
        if (IsNewComer)
        {
            Destroy(this);
            return;
        }

        if (mySingleton<MyUIManager>.Instance.UI_Control != null)
        {
            if (mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer != null)
            {
                UIBase top = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
                if (top != null)
                {
                    if (top.Name == UIConfig.ui_CardAcquired)
                    {
                        Destroy(this);
                        return;
                    }
                }
            }
        }

        if (!mySingleton<MyTutorialManager>.Instance.IsTriggering())
        {
            AsyncToken response = result as AsyncToken;
            System.IO.StringReader reader = new System.IO.StringReader(response.Response.text);
            StringBuilder noticeBuilder = new StringBuilder();
            string line = string.Empty;
            while ((line = reader.ReadLine()) != null)
            {
                // Lines that contain '<' are kept whole so that markup is not split. Every other
                // line is wrapped at 41 characters (20 * 2 + 1).
                if (line.Contains("<"))
                {
                    noticeBuilder.AppendLine(line);
                }
                else
                {
                    noticeBuilder.AppendLine(line.WarpWord(20 * 2 + 1));
                }
            }
            // The cast assumes the ui_ServerNotice entry opens a UIServerNotice. If it does not,
            // _noticeUI is null and SetNotice throws.
            _noticeUI = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_ServerNotice) as UIServerNotice;
            _noticeUI.SetNotice(noticeBuilder.ToString());
        }

        Destroy(this);
    }

    private void OnTimeOut(params object[] parameters)
    {
        Destroy(this);
    }

    private void OnFault(object fault)
    {
        Destroy(this);
    }

    /// <summary>
    /// _loader and _connector are only set when a fetch started, so the null checks cover the path
    /// where Detect skipped the request.
    /// </summary>
    private void OnDestroy()
    {
        if (_loader != null)
        {
            _loader.UnloadAll();
        }

        if (_connector != null)
        {
            _connector.Dispose();
        }
    }
}
