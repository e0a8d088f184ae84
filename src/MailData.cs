/*
 * Holds one mail entry: sender, type, title, body, attachment, image URLs and times. The
 * constructor is private, so every instance comes from a factory: server JSON, saved JSON, local
 * config, or test and cheat input. For local mails the stored title and content are language keys
 * that the getters resolve at read time. For invite and life mails, the title comes from a fixed
 * template. SerializeToJson and DeserializeFromJson round-trip the raw stored fields rather than
 * the resolved text. systemAwardItem turns the type and the attachment string into a reward.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;


public class MailData {
	/// <summary>
	/// The integer "type" from JSON is cast straight to this enum, so a missing type reads as 0,
	/// which is MtMail.
	/// </summary>
	public enum EMailType{
		LocalMail = -1,
		MtMail,
		FriendRequest,
		ReceiveLive,
		AskForLive
	}
	public EMailType mailType{get;private set;}
	//ID
	public string ID{ get; private set; }
	public string FromUid{get;private set;}
	public string FromFbId{get;private set;}
	public string FromName{get;private set;}
	
	//邮件附件
	public string Attachment;
	public int AvatarId = 0;
	
	private MailData(){
	}

	public int SendTime{get;private set;}	
	private string _title;//标题
	/// <summary>
	/// For the three social types, the stored _title is ignored and a language template gets
	/// FromName as its argument. For LocalMail, _title is the template key. MtMail returns _title
	/// unchanged.
	/// </summary>
	public string title{
		get{
			switch(mailType){
				case EMailType.FriendRequest:
					string tempFrstr = LangConfig.Current.GetLangByKey("Letter.FriendRequest");
					return string.Format(tempFrstr, FromName);
				case EMailType.ReceiveLive:
					string tempRLstr = LangConfig.Current.GetLangByKey("Letter.GiveLife");
					return string.Format(tempRLstr, FromName);
				case EMailType.AskForLive:
					string tempALstr = LangConfig.Current.GetLangByKey("Letter.AskforLife");
					return string.Format(tempALstr, FromName);
				case EMailType.LocalMail:
					string temp = LangConfig.Current.GetLangByKey(_title);
					return string.Format(temp, FromName);
				case EMailType.MtMail:
				default:
					return _title;
			}
		}
	}//邮件的标题


	private string _content;
	/// <summary>
	/// Local mail content is a language key looked up on every read. Other types return the stored
	/// string.
	/// </summary>
	public string content{
		get{
			if(mailType == EMailType.LocalMail){
				return LangConfig.Current.GetLangByKey(_content);
			}else{
				return _content;
			}
		}
		private set{
			_content = value;
		}
	}//邮件内容，本身零时具体的字符串等到显示的时候再那
	public bool IsLocalMail{
		get{
			return mailType == EMailType.LocalMail;
		}
	}
	/// <summary>
	/// Only MtMail and LocalMail have a body to display. MailManager.Accept uses this to choose
	/// between opening the letter and claiming at once.
	/// </summary>
	public bool HaveContent{
		get{
			return mailType == EMailType.MtMail || mailType == EMailType.LocalMail;
		}
	}

	/// <summary>
	/// ReceiveLive yields one energy item whatever the Attachment holds. LocalMail and MtMail parse
	/// Attachment, tagged with their source. Every other type, and any empty attachment, yields
	/// null.
	/// </summary>
	public SystemAwardItem systemAwardItem{
		get{
			TrackGotSource trackSource = TrackGotSource.none;
			switch(mailType){
				case EMailType.LocalMail:
					trackSource = TrackGotSource.MailLocal;
					break;
				case EMailType.MtMail:
					trackSource = TrackGotSource.MailMt;
					break;
				case EMailType.ReceiveLive:
					trackSource = TrackGotSource.MailSend;
					return new SystemAwardItem(SysteItemType.Energy, 0, 1){trackSource = trackSource};
				case EMailType.FriendRequest:
				case EMailType.AskForLive:
				default:
					break;
			}
			if(trackSource == TrackGotSource.none || string.IsNullOrEmpty(Attachment)){
				return null;
			}
			return new SystemAwardItem(Attachment, trackSource);
		}
	}
	public string[] urlList{get;private set;}
	public int receiveTime{get;private set;}

	/// <summary>
	/// Reads back the keys written by SerializeToJson. Title and content are taken as stored and
	/// not split on '|'. A missing avatarId keeps the current value.
	/// </summary>
	public void DeserializeFromJson(MTJSONObject curJson){
		//解析json
		ID = curJson.GetString("id",string.Empty);
		FromUid = curJson.GetString("fromUid", string.Empty);
		FromFbId = curJson.GetString("fromfbId", string.Empty);
		FromName = curJson.GetString("name", string.Empty);
		SendTime = curJson.GetInt("sendTime",0);
		mailType = (EMailType)curJson.GetInt("type",0);
		_title = curJson.GetString("title",string.Empty);
		_content = curJson.GetString("content",string.Empty);
		Attachment = curJson.GetString("attachment",string.Empty);
		AvatarId = curJson.GetInt("avatarId",AvatarId);


		// URLs keep the same positions as in the JSON list.
		List<MTJSONObject> mJBSONObjects = curJson.Get("urlList").list;
		urlList = new string[mJBSONObjects.Count];
		for(int i=mJBSONObjects.Count-1;i>=0;i--)
		{
			urlList[i] = mJBSONObjects[i].s;
		}
		receiveTime = curJson.GetInt("receiveTime",0);
	}
	/// <summary>
	/// A null urlList is saved as an empty list.
	/// </summary>
	public MTJSONObject SerializeToJson()
	{
		// Stores the raw _title and _content, so a local mail reloads with its language keys
		// intact.
		MTJSONObject dict = MTJSONObject.CreateDict();
		dict.Set("id",ID);
		dict.Set("fromUid",FromUid);
		dict.Set("fromfbId",FromFbId);
		dict.Set("name",FromName);
		dict.Set("sendTime",SendTime);
		dict.Set("type",(int)mailType);
		dict.Set("sendTime",SendTime);
		dict.Set("title",_title);
		dict.Set("content",_content);
		dict.Set("attachment",Attachment);
		dict.Set("sendTime",SendTime);
		dict.Set("avatarId",AvatarId);
		MTJSONObject list = MTJSONObject.CreateList();
		foreach(var iter in urlList ?? new string[0])
		{
			list.Add(iter);
		}
		dict.Set("urlList",list);
		dict.Set("receiveTime",receiveTime);
		return dict;
	}
	
	/// <summary>
	/// Server content packs title and body as "title|body". For example, "Hi|Text" gives title "Hi"
	/// and content "Text". A string without '|' is used as both title and content. Segments after
	/// the second are dropped. receiveTime is the local UTC time at creation.
	/// </summary>
	public static MailData CreateMailFromServer(MTJSONObject JsonFromServer){
		MailData md = new MailData ();
		md.ID = JsonFromServer.GetString("id",string.Empty);
		md.FromUid = JsonFromServer.GetString("fromUid", string.Empty);
		md.FromFbId = JsonFromServer.GetString("fromfbId", string.Empty);
		md.FromName = JsonFromServer.GetString("name", string.Empty);
		md.SendTime = JsonFromServer. GetInt("sendTime", 0);
		md.mailType = (EMailType)JsonFromServer.GetInt("type",0);
		md.Attachment = JsonFromServer.GetString("attachment", string.Empty);
		md.AvatarId = JsonFromServer.GetInt("avatarId", md.AvatarId);
		string content= JsonFromServer.GetString("content", string.Empty);
		string[] strs = content.Split(new char[]{'|'});
		if(strs.Length > 1)
		{
			md._title = strs[0];
			md.content = strs[1];
		}
		else if(strs.Length > 0)
		{
			md.content = strs[0];
			md._title = strs[0];
		}

		List<MTJSONObject> mJBSONObjects = JsonFromServer.Get("urlList").list;
		// urlList stays null when the key has no list. SerializeToJson writes that as an empty
		// list.
		if(mJBSONObjects!=null){
			md.urlList = new string[mJBSONObjects.Count];
		for(int i=mJBSONObjects.Count-1;i>=0;i--)
		{
			md.urlList[i] = mJBSONObjects[i].s;
		}
		}
		md.receiveTime = (int)TimeUtil.GetUTCTimestamp();
		return md;
	}
	public static MailData CreateMailFromJson(MTJSONObject JsonFromLocal)
	{
		MailData md = new MailData();
		md.DeserializeFromJson(JsonFromLocal);
		return md;
	}
	/// <summary>
	/// Returns null when the config has no entry for the ID. The type is forced to LocalMail, so
	/// title and content act as language keys. Send and receive times are both set to now.
	/// </summary>
	public static MailData CreateMailFromConfig(string _id){
		MTJSONObject obj = LocalMailsConfig.Instance.GetLocalMailData(_id);
		if(obj == null){
			return null;
		}
		MailData md = new MailData();
		md.ID = _id;
		string[] strs = obj.GetString("Content",string.Empty).Split(new char[]{'|'});
		if(strs.Length > 1)
		{
			md._title = strs[0];
			md.content = strs[1];
		}
		else if(strs.Length > 0)
		{
			md.content = strs[0];
			md._title = strs[0];
		}
		md.Attachment = obj.GetString("Attachment",string.Empty);
		
		List<MTJSONObject> photos = obj.Get("Photo").list;
		if(photos!=null){
			md.urlList = new string[photos.Count];
			for(int i = photos.Count - 1; i >= 0; i--){
				md.urlList[i] = photos[i].s;
			}
		}
		md.receiveTime = (int)TimeUtil.GetUTCTimestamp();
		md.SendTime = md.receiveTime;
		md.mailType = MailData.EMailType.LocalMail;
		return md;
	}
	/// <summary>
	/// Counter shared by test and cheat mails. It starts at 1000 and increases on each call,
	/// keeping generated IDs distinct within a run.
	/// </summary>
	private static int testID = 1000;
	public static MailData CreateMailForTest(EMailType type){
		MailData md = new MailData ();
		md.ID = "testMail_" + testID++;
		md._title ="title_"+md.ID;
		md.content = "content_" + md.ID;
		md.Attachment = "5-1-30";

		md.urlList = new string[2];
		md.urlList[0] = "http://v1.qzone.cc/pic/201303/19/14/18/5148034b557ab512.jpg%21600x600.jpg";
		md.urlList[1] = "http://img3.3lian.com/2013/c3/68/d/55.jpg";
		// Offset by the counter after its increment, so each later test mail sorts as newer.
		md.SendTime = (int)TimeUtil.GetUTCTimestamp() + testID;
		md.receiveTime = md.SendTime;
		md.mailType = type;
		return md;
	}
	public static MailData CreateMailForCheat(EMailType type, string title, string content){
		MailData md = new MailData ();
		md.ID = "CheatMail_" + testID++;
		// Turns literal backslash-n sequences typed as text into real line breaks.
		content = content.Replace("\\n", "\n");
		md._title ="[CheatMail] " + title;
		md.content = content;
		md.urlList = new string[2];
		md.urlList[0] = "http://v1.qzone.cc/pic/201303/19/14/18/5148034b557ab512.jpg%21600x600.jpg";
		md.urlList[1] = "http://img3.3lian.com/2013/c3/68/d/55.jpg";
		md.receiveTime = (int)TimeUtil.GetUTCTimestamp();
		md.SendTime = md.receiveTime;
		md.mailType = type;
		return md;
	}
}
