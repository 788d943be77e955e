/*
 * Turns a server notice id and its arguments into a game bulletin. Update looks up the notice
 * config and fills the config's content with the message arguments. It takes the linked panel, tab
 * and button text from the config, sets a duration of 2, and queues and shows the notice the same
 * way as GM notices. An unknown id shows nothing.
 */
using System;
using System.IO;
using UnityEngine;
using System.Text.RegularExpressions;
using model;

public class SystemNoticeModel:model.Model
{
    private proto.m_chat_notice_toc message;

    public SystemNoticeModel()
    {
    }

    public override void setData(MemoryStream stream)
    {
        message = new proto.m_chat_notice_toc();
        mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
            stream, 
            message, 
            message.GetType());
    }

    public override bool Update()
    {
        SystemNoticeConfig noticeConfig = mySingleton<MyChatManager>.Instance.GetNoticeConfig(message.notice_id);

        if(noticeConfig != null)
        {
            SystemNoticeData noticeData = new SystemNoticeData();
    		noticeData.Type = SystemNoticeType.Bulletin_Game;
            
            // Pads args to five entries so that the five-argument Format call never indexes past
            // the list. For example, args ["A","B"] become ["A","B","","",""]. Arguments beyond
            // the fifth are ignored, and the padding changes the message itself.
            while(message.args.Count < 5)
            {
                message.args.Add(string.Empty);
            }
    		// Regex.Unescape runs after formatting and turns escape sequences written in the
    		// config text, such as \n, into real characters.
    		noticeData.Content = Regex.Unescape(
    			string.Format(noticeConfig.content, message.args[0], message.args[1], message.args[2], message.args[3],message.args[4]));

            noticeData.Link_ui = noticeConfig.panel;

    		noticeData.Link_ui_tab = noticeConfig.panel_args;

            noticeData.Link_url = string.Empty;

    		noticeData.Label = noticeConfig.btn_text;

            noticeData.Duration = 2;

            if(mySingleton<MyChatManager>.Instance.EnqueueNotice(noticeData, true, false) &&
               (mySingleton<MyUIManager>.Instance.UI_SystemNotice == null))
            {
                noticeData = mySingleton<MyChatManager>.Instance.DequeueNotice();
                if(noticeData != null)
                {
                	mySingleton<MyUIManager>.Instance.ShowSystemNotice(noticeData);
                    Debug.Log(noticeData.Content+" "+noticeData.Label+" "+noticeData.Link_ui+" "+noticeData.Link_ui_tab);
                }
            }
        }

        return false;
    }
}
