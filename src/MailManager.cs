/*
 * Singleton that owns the in-memory mail list, kept ordered by SendTime with the newest first.
 * While the mailbox UI is open, it mirrors every insert and removal there. Server mails arrive
 * through RequestMailList and RequestCallBack. Local mails come from config IDs, finished tasks
 * and the version check. Accepting or refusing goes through DealMail, which grants rewards,
 * removes the mails and, for accepts, may refetch the friend list. Accept, AcceptAll, Refuse and
 * Claim decide separately whether to reply to the server. lastServerMailTime is the cursor for
 * incremental fetches. Only local mails and the stored game version are persisted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;


public class MailManager {
#region 静态接口
	/// <summary>
	/// Passed to the tracker as an int for handled mails. OverTime is tracked through a separate
	/// call.
	/// </summary>
	public enum RemoveMailType{
		HandleAccept,
		HandleRemove,
		OverTime,
	}

	private static MailManager _current;
	/// <summary>
	/// Created on first access. The constructor also subscribes to task-finish events, so that
	/// subscription starts here.
	/// </summary>
	public static MailManager current{
		get{ 
			if(_current == null){
				_current = new MailManager();
			}
			return _current;
		}
	}

	//发送事件
	public const string MailUpdateEvent = "MailUpdateEvent";
#endregion

	/// <summary>
	/// Highest SendTime among non-local mails added so far, starting at 0. RequestMailList sends it
	/// for incremental fetches. Removals and Clear leave it unchanged.
	/// </summary>
	private int lastServerMailTime = 0; 
	private int localTime{
		get{
			return (int)QuabeRex.Utils.TimeUtil.GetUTCTimestamp();
		}
	}
	private List<MailData> MailDatas;

	public string GameVersion;
	//mail界面数据操作
	private bool MailBoxIsShow{
		get{
			return mailBoxUI != null;
		}
	}
	private bool MailPaperIsShow{
		get{
			return mailLetterPaper != null;
		}
	}
	public int MailCount{
		get{
			return MailDatas.Count;
		}
	}
	private MailBoxUI mailBoxUI{
		get{
			return MailBoxUI.current;
		}
	}
	private MailLetterPaper mailLetterPaper{
		get{
			return MailLetterPaper.current;
		}
	}
	/// <summary>
	/// Scans from the end and returns the last mail with a matching ID, or null if none matches.
	/// </summary>
	public MailData GetMailData(string mailId){
		for(int i = MailDatas.Count - 1;i >= 0;i--){
			MailData md = MailDatas[i];
			if(md.ID == mailId){
				return md;
			}
		}
		return null;
	}
	/// <summary>
	/// Includes every AskForLive mail, plus ReceiveLive mails in list order until acceptLive runs
	/// out. For example, acceptLive 2 with three ReceiveLive mails and one AskForLive mail yields 3
	/// IDs. An acceptLive of 0 or less yields only AskForLive mails.
	/// </summary>
	private List<string> GetAcceptAll(int acceptLive){
		List<string> acceptAllIds = new List<string>();
		foreach(MailData md in MailDatas){
			if(md.mailType == MailData.EMailType.AskForLive){
				acceptAllIds.Add(md.ID);
			}else if(acceptLive > 0 && md.mailType == MailData.EMailType.ReceiveLive){
				acceptAllIds.Add(md.ID);
				acceptLive--;
			}
		}
		return acceptAllIds;
	}

	#region 发送接口
	private bool questAll = false;
	/// <summary>
	/// The flag is kept for RequestCallBack. -1 asks for the full list, otherwise only mails newer
	/// than the cursor are requested.
	/// </summary>
	public void RequestMailList(bool questAll){
		this.questAll = questAll; 
		if(questAll){
			GameServerHelper.Instance.GetMailList(-1);
		}else{
			GameServerHelper.Instance.GetMailList(lastServerMailTime);
		}
	}
	#endregion

	#region 	add/remove
	//本地邮件添加
	public MailData AddLocalMail(string mailId){
		MailData mailData = MailData.CreateMailFromConfig(mailId); 
		if(mailData != null){
			AddMail(mailData);
		}
		return mailData;
	}
	/// <summary>
	/// 将邮件数据插入到队列合适的位置
	/// </summary>
	private int InsertMail(MailData data)
	{
		//if 队列为空 直接插入并且返回插入位置
		if(MailDatas.Count == 0)
		{
			MailDatas.Add(data);
			return 0;
		}
		// The new mail goes before the first mail with a strictly smaller SendTime, so equal times
		// keep arrival order. For example, times [30,20,10] plus a new 20 insert at index 2. The
		// loop runs up to and including Count so that appending at the end is also handled.
		int insertIndex = 0;
		//else 队列不为空 从头遍历队列
		//找到第一个发送时间小于自己的对象 将自己插到他前面
		//如果没有就插到队列结尾 返回插入位置
		for(int i = 0 ; i <= MailDatas.Count ; i++)
		{
			if(i == MailDatas.Count)
			{
				MailDatas.Add(data);
				insertIndex = i;
				break;
			}
			else if(MailDatas[i].SendTime < data.SendTime)
			{
				MailDatas.Insert(i,data);
				insertIndex = i;
				break;
			}
		}
		return insertIndex;
	}
	/// <summary>
	/// 一次性插入多个数据
	/// </summary>
	private void InsertMail(IList<MailData> dataList)
	{
		// Each mail is sent to the UI right after its own insertion, so the UI index matches the
		// list at that moment. The accept-all state is then checked once for the batch.
		foreach(var iter in dataList)
		{
			int index = InsertMail(iter);

			if(MailBoxIsShow)
				mailBoxUI.InsertMail(index,iter);
		}
		CheckAcceptAll();
	}
	/// <summary>
	/// 添加邮件
	/// </summary>
	public void AddMail(MailData mailData)
	{
		// Does not check for duplicate IDs. RequestCallBack filters known IDs before calling
		// AddMails.
		if(mailData == null)
		{
			return ;
		}
		int index = InsertMail(mailData);
		
		// Local mails use the local clock for SendTime, so they do not move the server fetch
		// cursor.
		if(!mailData.IsLocalMail)
		{
			if(mailData.SendTime > lastServerMailTime)
			{
				lastServerMailTime = mailData.SendTime;
			}
		}
		// When the box is closed, OnMailBoxUIShow later fills it from the whole list.
		if(MailBoxIsShow)
		{
			mailBoxUI.InsertMail(index,mailData);
			CheckAcceptAll();
		}
		NotifyUpdate();
		Tracker.Instance.TrackReceivedMail(mailData);
	}
	/// <summary>
	/// 一次性添加n多个mail
	/// </summary>
	public void AddMails(IList<MailData> mailDatas)
	{
		if(mailDatas == null || mailDatas.Count == 0)
		{
			return ;
		}
		InsertMail(mailDatas);

		for(int i = 0 ; i < mailDatas.Count ; i ++)
		{
			if(!mailDatas[i].IsLocalMail)
			{
				if(mailDatas[i].SendTime > lastServerMailTime)
				{
					lastServerMailTime = mailDatas[i].SendTime;
				}
			}
		}

		NotifyUpdate();
		
		Tracker.Instance.TrackReceivedMail(mailDatas);
	}
	/// <summary>
	/// 移除制定邮件
	/// </summary>
	public bool RemoveMail(string mailId, RemoveMailType type){
		// Uses the last index with the ID and returns false if there is none. Tracking happens
		// before removal because it reads the mail. The handled duration is seconds from
		// receiveTime to now.
		int mdIndex = -1;
		for(int i = MailDatas.Count - 1;i >= 0;i--){
			if(MailDatas[i].ID == mailId){
				mdIndex = i;
				break;
			}
		}
		if(mdIndex == -1){
			return false;
		}
		if(type == RemoveMailType.OverTime){
			Tracker.Instance.TrackPastMail(MailDatas[mdIndex]);	
		}else{
			Tracker.Instance.TrackHandleMail(MailDatas[mdIndex], (int)type, this.localTime - MailDatas[mdIndex].receiveTime);
		}
		MailDatas.RemoveAt(mdIndex);

		if(MailBoxIsShow){
			mailBoxUI.RemoveMail(mailId);
			CheckAcceptAll();
		}
		NotifyUpdate();
		return true;
	}
	//maillist请定位到指定大id
	public void SetActiveItem(string MailID)
	{
		if(MailBoxIsShow)
		{
			mailBoxUI.ScrollToItem(MailID);
		}
	}
	#endregion
 
	#region 按钮事件响应

	/// <summary>
	/// Missing energy limits how many ReceiveLive mails count. For example, max 5 and current 3
	/// allow 2. The button is enabled when any candidate remains.
	/// </summary>
	private void CheckAcceptAll(){
		if(MailBoxIsShow){
			UserModel user = GameManager.Instance.User;
			int acceptLive = user.EnergyStatus.MaxEnergy - user.EnergyStatus.Energy;
			List<string> acceptAllIds = GetAcceptAll(acceptLive);
			mailBoxUI.SetAcceptAllState(acceptAllIds.Count > 0);
		}
	}
	//接受单个
	public void Accept(string id){
		MailData md = GetMailData(id);
		if(md == null){
			return;
		}
		UserModel user = GameManager.Instance.User;
		if(user.EnergyStatus.IsFull){
			//弹出一个弹窗
			if(md.mailType == MailData.EMailType.ReceiveLive){
				ShowFullEnergyAllert();
				return;
			}else if(md.mailType == MailData.EMailType.MtMail || md.mailType == MailData.EMailType.LocalMail){
				SystemAwardItem aItem = md.systemAwardItem;
				if(aItem != null && aItem.type == SysteItemType.Energy){
					ShowFullEnergyAllert();
					return;
				}
			}
		}
		if(md.HaveContent){
			ShowMailLetterPaper(md);
		}else{
			Claim(md);
		}
	}

	private void ShowFullEnergyAllert(){
		AlertInfo errorInfo = new AlertInfo();
		errorInfo.content = LangConfig.Current.GetLangByKey("common.liveIsFull");
		PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_EnergyFull,errorInfo, AlertType.Close);
	}
	//无正文的领取 即时完成
	public void Claim(MailData md){
		if(md == null){
			return;
		}
		DealMail(true, md.ID);
		if(!md.IsLocalMail){
			GameServerHelper.Instance.ReplyMail(true, md.ID);
		}
	}
	//全部邮件领取
	public void AcceptAll(){
		UserModel user = GameManager.Instance.User;
		int acceptLive = user.EnergyStatus.MaxEnergy - user.EnergyStatus.Energy;
		List<string> acceptAllIds = GetAcceptAll(acceptLive);
		if(acceptAllIds.Count > 0 && acceptLive <= 0){
			//能量满了
			ShowFullEnergyAllert();
		}
		if(acceptAllIds.Count == 0){
			return;
		}
		if(acceptAllIds.Count > 0){
			string[] array = acceptAllIds.ToArray();
			DealMail(true, array);
			GameServerHelper.Instance.ReplyMail(true, array);
		}
	}
	public void Refuse(string id){
		DealMail(false, id);
		GameServerHelper.Instance.ReplyMail(false, id);
	}
	/// <summary>
	/// Each ID must exist in the list, since its mail is read without a null check. On accept,
	/// rewards are collected from all mails and granted together before any removal, because
	/// removal discards the data. Every ID is then removed with the matching reason, and the box
	/// closes when no mail is left.
	/// </summary>
	private void DealMail(bool accept, params string[] ids){
		if(accept){
			bool hasFriendRequest = false;
			List<SystemAwardItem> awardItems = new List<SystemAwardItem>();
			for(int i = ids.Length - 1; i >= 0; i--){
				MailData md = GetMailData(ids[i]);
				SystemAwardItem aItem = md.systemAwardItem;
				if(aItem != null){
					awardItems.Add(aItem);
				}
				if(md.mailType == MailData.EMailType.FriendRequest){
					hasFriendRequest = true;
				}
			}
			GameManager.Instance.User.GetAward(awardItems);
			if(hasFriendRequest){
				//当收到了加好友的时候会顺带请求朋友列表
				GameServerHelper.Instance.GetFriendListDelay(GameServerHelper.Instance.retryDelay);
			}
		}
		for(int i = ids.Length - 1; i >= 0; i--){
			RemoveMail(ids[i], accept ?  RemoveMailType.HandleAccept : RemoveMailType.HandleRemove);
		}
		if(MailCount == 0){
			HideMailBoxUI();
		}
	}
	#endregion
	#region server回调
	/// <summary>
	/// Handles only getMailList. On a full fetch, any non-local mail held here but absent from the
	/// response is removed as OverTime. After that, response mails whose ID is not already held are
	/// added as one batch.
	/// </summary>
	public void RequestCallBack(int ret, GameServerRequestItem Request, QuabeRex.Utils.MTJSONObject res){
			GameServerRequestCmd cmd = Request.baseItem.cmd;
				switch (cmd)
				{
					case GameServerRequestCmd.getMailList:
					{
						List<QuabeRex.Utils.MTJSONObject> mJsonObjects = res.Get("mailList").list;
						MailData[] mailData = new MailData[mJsonObjects.Count];
						for(int i = mJsonObjects.Count-1; i >= 0 ; i--)
						{
							mailData[i] = MailData.CreateMailFromServer(mJsonObjects[i]);
						}
						if(questAll){//删除过期邮件
							List<string> pastMailIds = new List<string>();
							foreach(MailData md in MailDatas){
								if(md.IsLocalMail){
									continue;
								}
								bool contain = false;
								foreach(MailData mdn in mailData){
									if(md.ID == mdn.ID){
										contain = true;
										break;
									}
								}
								if(!contain){
									 pastMailIds.Add(md.ID);
								}
							}
							foreach(string mailID in pastMailIds){
								RemoveMail(mailID, RemoveMailType.OverTime);
							}
						}
						//加入新邮件
						List<MailData> newMailDatas = new List<MailData>();
						foreach(MailData mdn in mailData){
							bool contain = false;
							foreach(MailData md in MailDatas){
								if(md.ID == mdn.ID){
									contain = true;
									break;
								}
							}
							if(!contain){
								newMailDatas.Add(mdn);
							}
						}
						AddMails(newMailDatas);
					}
					break;
				default:
					break;
			}
	}
	#endregion
	#region UI交互
	public void ShowMailBoxUI(){
		if(MailBoxIsShow)
			return;
		PopupPanelManager.Current.ShowMailBox();
		Tracker.Instance.TrackClickMail();
	}
	/// <summary>
	/// Called once the mailbox panel exists, to fill it from the current list.
	/// </summary>
	public void OnMailBoxUIShow(){
		mailBoxUI.InitMail(MailDatas);
		//这里会检查是否可以一键领取
		CheckAcceptAll();
	}
	public void HideMailBoxUI(){
		if(!MailBoxIsShow)
			return;
		PopupPanelManager.Current.HideMailBox(mailBoxUI, PopupPanelCloseType.Close);
	}

	/// <summary>
	/// Holds the mail while the letter panel opens. OnMailPaperShowFinish then hands it over. If
	/// the panel is already open, it is re-initialised directly.
	/// </summary>
	MailData showMailData;
	//显示具体的邮件具体的内容（自带领取）
	public void ShowMailLetterPaper(MailData md){
		if(md == null){
			Debug.LogError("邮件为空打不开");
			return;
		}
		if(MailPaperIsShow){
			mailLetterPaper.Init(md);
		}else{
			showMailData = md;
			PopupPanelManager.Current.ShowMailLetterPaper();
		}
	}
	public void OnMailPaperShowFinish(){
		mailLetterPaper.Init(showMailData);
	}
	public void HideMailLetterPaper(){
		if(!MailPaperIsShow)
			return;
		PopupPanelManager.Current.HideMailBox(mailLetterPaper, PopupPanelCloseType.Close);
	}
	#endregion

	private void NotifyUpdate(){
		EventManager.ExecuteEvent(MailUpdateEvent);
	}
	/// <summary>
	/// True when the stored version differs from the running one and the player is past level 1.
	/// </summary>
	public bool isGameUpdate()
	{
		if(GameVersion != CommonConfig.GameVersion && GameManager.Instance.User.LevelStatus.Level > 1)
		{
			return true;
		}
		return false;
	}
	//游戏每次启动去检查版本号
	public bool CheckVersionUpdate()
	{
		if(GameManager.Instance.User.LevelStatus.Level <= 1)
		{
			GameVersion = CommonConfig.GameVersion;
		}
		bool popedup = false;
		if(GameVersion == null || GameVersion != CommonConfig.GameVersion){
			string mailID = string.Empty + CommonConfig.GameVersion;
			AddLocalMail(mailID);
			if(!MailPaperIsShow){
				AutoShowRequest request = new AutoShowRequest(PopupPanelType.MailPaper, mailID);
				PopupPanelManager.Current.AutoShowHelper.AddAutoShowRequest(request);
				popedup = true;
			}
			GameVersion = CommonConfig.GameVersion;
		}
		return popedup;
	}
	
	//特定事件触发邮件
	private void HandleTaskFinished(string taskId){
		TaskItem item = TaskConfig.Current.GetItem(taskId);
		if(item. localMailWhenFinish != null && item. localMailWhenFinish. Length > 0) {
			for(int i = 0; i < item. localMailWhenFinish. Length; i ++) {
				MailManager.current. AddLocalMail(item. localMailWhenFinish[i]);
			}
		}
	}

	private MailManager(){
		MailDatas = new List<MailData>();
		//订阅事件寻找领任务领奖励的相关邮件
		EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, HandleTaskFinished);
	}
	
	/// <summary>
	/// Removes local mails too. The fetch cursor is kept.
	/// </summary>
	public void Clear(){
		MailDatas.Clear();
		NotifyUpdate();
		if(MailBoxIsShow){
			mailBoxUI.RemoveAll();
			CheckAcceptAll();
		}
	}
	/// <summary>
	/// Iterates backwards so that RemoveAt does not shift unvisited entries. Unlike RemoveMail, it
	/// sends nothing to the tracker.
	/// </summary>
	public void ClearServerMails(){
		for(int i=MailDatas.Count-1;i>-1;i--)
		{
			if(!MailDatas[i].IsLocalMail)
			{
				string mailId = MailDatas[i].ID;
				MailDatas.RemoveAt(i);
				if(MailBoxIsShow)
				{
					mailBoxUI.RemoveMail(mailId);
					CheckAcceptAll();
				}
			}
		}
		NotifyUpdate();
	}
	#region 数据持久

	/// <summary>
	/// Replaces the list with the saved mails through AddMails, which re-sorts them and triggers
	/// notify and tracking. GameVersion becomes null if the key is missing.
	/// </summary>
	public void DeserializeFromJson(MTJSONObject data)
	{
		MailDatas.Clear();
		//游戏版本更新提示
		GameVersion = data. GetString("mailGameUpdate", null);

		//读取当前的mailList
		MTJSONObject jbsonObject1 = data.Get("mailList");
		List<MTJSONObject> jsonList = jbsonObject1.list;
		MailData[] mailDatas = new MailData[jsonList.Count];
		for(int i=0 ; i < jsonList.Count ; i ++ )
		{
			MTJSONObject json = jsonList[i];
			MailData mail = MailData.CreateMailFromJson(json);
			mailDatas[i] = mail;
		}
		AddMails(mailDatas);
	}
	/// <summary>
	/// Only local mails are saved. Server mails are fetched again.
	/// </summary>
	public MTJSONObject SerializeToJson()
	{
		MTJSONObject mJBSONObject  = MTJSONObject.CreateDict();
		MTJSONObject jsonList = MTJSONObject.CreateList();
		foreach(var iter in MailDatas)
		{
			//只保存本地邮件哦
			if(iter.IsLocalMail)
			{
				jsonList.Add(iter.SerializeToJson());
			}
		}
		mJBSONObject.Add("mailList",jsonList);

		mJBSONObject.Add("mailGameUpdate",GameVersion);

		return mJBSONObject;
	}
	#endregion
	public static void CheatMail(string cheatTitle, string cheatContent){
		MailData md = MailData.CreateMailForCheat(MailData.EMailType.LocalMail, cheatTitle, cheatContent);
		current.AddMail(md);
	}
	/// <summary>
	/// Treats the string as a config mail ID first. If no such config entry exists, it builds a
	/// cheat mail that uses the string as both title and content.
	/// </summary>
	public static void CheatMail(string cheatStr){
		MailData md = current.AddLocalMail(cheatStr);
		if(md == null){
			CheatMail(cheatStr, cheatStr);
		}
	}
}
