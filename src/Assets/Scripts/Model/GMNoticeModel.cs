/*
 * Turns a GM chat notice into a bulletin. Update builds a notice with the received text and link,
 * no linked panel and a duration of 20, and queues it in the chat manager. If queuing succeeds
 * while no system notice UI exists, it takes the next queued notice and shows it.
 */
using UnityEngine;
using System;
using System.IO;
using model;

public class GMNoticeModel:model.Model
{
    private proto.m_chat_notice_string_toc message;

    public GMNoticeModel()
    {
    }

    public override void setData(MemoryStream stream)
    {
        message = new proto.m_chat_notice_string_toc();
        mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
            stream, 
            message, 
            message.GetType());
    }

    public override bool Update()
    {
        SystemNoticeData noticeData = new SystemNoticeData();
		noticeData.Type = SystemNoticeType.Bulletin_GM;

		noticeData.Content = message.notice_str;

        noticeData.Link_ui = UIConfig.ui_None;
		noticeData.Link_ui_tab = 0;

        noticeData.Link_url = message.link_str;

		noticeData.Duration = 20;

        if(mySingleton<MyChatManager>.Instance.EnqueueNotice(noticeData, true, true) &&
           (mySingleton<MyUIManager>.Instance.UI_SystemNotice == null))
        {
            // The dequeued notice is whatever comes next in the chat queue, which need not be the
            // one just added.
            noticeData = mySingleton<MyChatManager>.Instance.DequeueNotice();
            if(noticeData != null)
            {
            	mySingleton<MyUIManager>.Instance.ShowSystemNotice(noticeData);
                Debug.Log(noticeData.Content + " " + noticeData.Label + " " + noticeData.Link_url);
            }
        }

        return false;
    }
}
