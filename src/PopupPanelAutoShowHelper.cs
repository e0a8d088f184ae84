/*
 * Queues popup panel requests and shows them one at a time. Callers add AutoShowRequest entries,
 * by default at most one per panel type. Each UpdateAutoShowPanel call, while Active is on, shows
 * and removes the oldest request by dispatching on its panel type to PopupPanelManager or
 * MailManager. The constructor also creates and registers an evaluation box checker, which the
 * helper keeps for its lifetime.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 弹板自动展示用的请求
/// </summary>
public class AutoShowRequest
{
    public PopupPanelType panelType;
    public PopupPanelWayType wayType;
    /// <summary>
    /// Extra payload whose type depends on panelType. It is a PurchasePromptBoxInfo for purchase
    /// prompts and a mail id for mail paper. For coin sale gifts it is a DiamondPayItem, with data2
    /// converted to a string.
    /// </summary>
    public object data1;
    public object data2;

    public AutoShowRequest(
        PopupPanelType pType, 
        object d1 = null,
        object d2 = null,
        PopupPanelWayType wType = PopupPanelWayType.Normal
        )
    {
        panelType = pType;
        wayType = wType;
        data1 = d1;
        data2 = d2;
    }
}

/// <summary>
/// 弹板自动展示辅助类
/// </summary>
public class PopupPanelAutoShowHelper
{
    private bool _active;
    
    private List<AutoShowRequest> _autoShowRequests;

    private EvaluationBoxAutoShowChecker _evalueBoxChecker;

    public PopupPanelAutoShowHelper()
    {
        _autoShowRequests = new List<AutoShowRequest>();
        _active = true;

        _evalueBoxChecker = new EvaluationBoxAutoShowChecker();
        _evalueBoxChecker.Register();
    }

    /// <summary>
    /// 自动展示弹板--开关，默认能展示
    /// </summary>
    public bool Active
    {
        get
        {
            return _active;
        }
        set
        {
            _active = value;
        }
    }

    public void AddAutoShowRequest(
        AutoShowRequest request, bool checkSingleType = true)
    {
        // With checkSingleType, a request is dropped when one of the same panel type is already
        // queued. The earlier request and its data are kept.
        if (checkSingleType)
        {
            for (int i = 0; i < _autoShowRequests.Count; i ++)
            {
                if (_autoShowRequests[i].panelType == request.panelType)
                {
                    return;
                }
            }
        }

        _autoShowRequests.Add(request);
    }

    public void ClearAll()
    {
        _autoShowRequests.Clear();
    }

    public bool UpdateAutoShowPanel()
    {
        // While Active is false, requests stay queued and nothing is shown. Returns true only when
        // a request was shown.
        if (_active && _autoShowRequests.Count > 0)
        {
            // First in, first out: index 0 is the oldest request, and it is removed after being
            // shown.
            AutoShowRequest request = _autoShowRequests[0];
            this.ShowPopupByRequest(request);
            _autoShowRequests.RemoveAt(0);

            return true;
        }

        return false;
    }


    /// <summary>
    /// Panel types without a branch here leave the queue without showing anything, because
    /// UpdateAutoShowPanel removes them regardless.
    /// </summary>
    private void ShowPopupByRequest(AutoShowRequest request)
    {
        PopupPanelManager popupMgr = PopupPanelManager.Current;

        if (request.panelType == PopupPanelType.TaskUpdateUI)
        {
            popupMgr.ShowTaskUpdateUI();
        }
        else if (request.panelType == PopupPanelType.FB1stLoginAwardBox)
        {
            popupMgr.ShowFB1stLoginAwardBox();
        }
        else if (request.panelType == PopupPanelType.PurchasePromptBox_Succ)
        {
            popupMgr.ShowPurchasePromptBox((PurchasePromptBoxInfo)request.data1);
        }
        else if (request.panelType == PopupPanelType.Evaluation)
        {
            popupMgr.ShowEvaluationBox();
        }
        else if (request.panelType == PopupPanelType.GameBonusBox)
        {
            popupMgr.ShowGameBonusBoxUI();
        }
        else if(request.panelType == PopupPanelType.MailPaper)
        {
            MailManager mmgr = MailManager.current;
            // data1 is converted to a string and used as the mail id for the lookup.
            MailData md = mmgr.GetMailData(request.data1.ToString());

            MailManager.current.ShowMailLetterPaper(md);
        }
        else if (request.panelType == PopupPanelType.CoinSaleGiftBox)
        {
            PopupPanelManager.Current.ShowSaleGiftBoxUI(
                request.data1 as DiamondPayItem,
                request.data2.ToString()
            );
        }
    }
}
