/*
 * Keeps the client-side mail list and the unread flag behind the mailbox track point. InitMailList
 * replaces the list and AddMail appends one mail. Reads and attachment fetches update an entry and
 * can remove it. Each of these ends by setting or recomputing the flag, and SetNewMailContains
 * queues a track point update only when the flag changes. InitTrackDetector registers
 * HasMailUnread.
 */
using System;
using System.Collections.Generic;

using proto;
using model;

public class MyMailManager : mySingleton<MyMailManager>
{
    private readonly List<MailItem> _mailList = new List<MailItem>();
    private bool _new_mail_contains = false;
    private bool _sorting_dirty = false;
    
    public void InitMailList(List<t_mail_one> list)
    {
        _sorting_dirty = true;
        _mailList.Clear();
        foreach (t_mail_one mail in list)
        {
            _mailList.Add(new MailItem(){ content = mail});
        }
        CheckNewMail();
    }

    public void AddMail(t_mail_one mail)
    {
        // The flag is set without checking the new mail's is_read.
        SetNewMailContains (true);
        _sorting_dirty = true;
        _mailList.Add(new MailItem(){ content = mail});
    }

    public void CheckNewMail()
    {
        foreach (var item in _mailList)
        {
            if (item.content.is_read == 0)
            {
                SetNewMailContains (true);
                return;
            }
        }
        SetNewMailContains (false);
    }

    public void SetNewMailContains (bool value)
    {
        if (_new_mail_contains != value)
        {
            _new_mail_contains = value;
            mySingleton<MyTrackPointManager>.Instance.EnqueueType (TrackPointType.Mailbox);
        }
    }


    public void CheckOnRead(int id, bool remove)
    {
        int count = _mailList.Count;
        // Only the first mail with a matching id is changed; breaking right after RemoveAt keeps
        // the loop, whose count is cached, from indexing past the shortened list.
        for (int i = 0; i < count; ++i)
        {
            var item = _mailList[i];
            if (item.content.id == id)
            {
                item.content.is_read = 1;
                if (remove)
                    _mailList.RemoveAt(i);
                break;
            }
        }
        CheckNewMail();
    }

    public void CheckOnFetchAttachments(int id, bool remove)
    {
        int count = _mailList.Count;
        for (int i = 0; i < count; ++i)
        {
            var item = _mailList[i];
            if (item.content.id == id)
            {
                item.ClearAttachments();
                if (remove)
                    _mailList.RemoveAt(i);
                break;
            }
        }
        CheckNewMail();
    }

    public List<MailItem> GetMailList()
    {
        return _mailList;
    }

    /// <summary>
    /// The parameter is ignored; the cached flag is returned as is.
    /// </summary>
    public bool HasMailUnread (int param = 0)
    {
        return _new_mail_contains;
    }

    public void InitTrackDetector ()
    {
        mySingleton<MyTrackPointManager>.Instance.RegisterDetector (TrackPointType.Mailbox, HasMailUnread);
    }
}

public class MailItem : IGridDataHolder
{
    public t_mail_one content;
    public DateTime SendDateTime { get { return GameUtility.GetDateTime (content.send_time); } }
    private List<GoodsNode> _attachments;
    public List<GoodsNode> GetAttachments()
    {
        // Attachment nodes are built once from mail_goods and cached; ClearAttachments empties
        // both the cache and mail_goods so the two stay in step.
        if (_attachments == null)
        {
            _attachments = new List<GoodsNode>();
            foreach (t_mail_goods_one goods in content.mail_goods)
            {
                _attachments.Add(new GoodsNode(){TypeId = goods.goods_tid, Number = goods.goods_num});
            }
        }
        return _attachments;
    }
    public void ClearAttachments()
    {
        if (_attachments != null)
            _attachments.Clear();
        content.mail_goods.Clear();
        content.coin = 0;
        content.gold = 0;
    }
    public bool HasAttachments ()
    {
        // Coin or gold alone counts as an attachment even when mail_goods is empty.
        return content.gold != 0 || content.coin != 0 || GetAttachments().Count > 0;
    }
    public bool HasRead()
    {
        return content.is_read == 1;
    }
}
