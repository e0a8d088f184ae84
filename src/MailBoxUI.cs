using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The mail box: one MailItemInfo row per mail of MailManager, in its order (newest first); a row
/// opens its letter or claims, or refuses, its mail. MailManager keeps the rows in step with its
/// list while the box is up; current is the box on screen, null when none is.
/// </summary>
public class MailBoxUI : PopupPanel
{
    public static MailBoxUI current;

    public MailItemInfo itemTemplate;
    public Transform itemParent;
    public ScrollRect scrollRect;
    public Button acceptAllButton;

    private List<MailItemInfo> _items = new List<MailItemInfo>();

    protected override void Awake()
    {
        base.Awake();
        current = this;
        itemTemplate.gameObject.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (current == this)
        {
            current = null;
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        current = this;
        MailManager.current.OnMailBoxUIShow();
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        if (current == this)
        {
            current = null;
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }

    public void OnClose()
    {
        MailManager.current.HideMailBoxUI();
    }

    public void OnAcceptAll()
    {
        MailManager.current.AcceptAll();
    }

    public void InitMail(List<MailData> mails)
    {
        RemoveAll();
        for (int i = 0; i < mails.Count; i++)
        {
            InsertMail(i, mails[i]);
        }
        scrollRect.verticalNormalizedPosition = 1f;
    }

    public void InsertMail(int index, MailData mail)
    {
        MailItemInfo item = Instantiate(itemTemplate, itemParent);
        item.gameObject.SetActive(true);
        item.Init(mail);
        index = Mathf.Clamp(index, 0, _items.Count);
        if (index < _items.Count)
        {
            item.transform.SetSiblingIndex(_items[index].transform.GetSiblingIndex());
        }
        else
        {
            item.transform.SetAsLastSibling();
        }
        _items.Insert(index, item);
    }

    public void RemoveMail(string mailId)
    {
        int index = _items.FindIndex(delegate(MailItemInfo item) { return item.mailId == mailId; });
        if (index >= 0)
        {
            Destroy(_items[index].gameObject);
            _items.RemoveAt(index);
        }
    }

    public void RemoveAll()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            Destroy(_items[i].gameObject);
        }
        _items.Clear();
    }

    /// <summary>
    /// Scrolls the list so the mail's row shows: the first row at the top, the last at the bottom.
    /// </summary>
    public void ScrollToItem(string mailId)
    {
        int index = _items.FindIndex(delegate(MailItemInfo item) { return item.mailId == mailId; });
        if (index >= 0)
        {
            scrollRect.verticalNormalizedPosition = _items.Count > 1 ? 1f - (float)index / (_items.Count - 1) : 1f;
        }
    }

    public void SetAcceptAllState(bool canAcceptAll)
    {
        acceptAllButton.interactable = canAcceptAll;
    }
}
