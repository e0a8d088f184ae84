// Stand-in for the game's server: answers each gateway command from the users, friends, mails, visits and taps that earlier requests stored, in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class GameStore
    {
        private const string LifeGift = "Energy-None";

        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> _uidByFbId = new Dictionary<string, string>();
        private readonly List<JsonObject> _feedback = new List<JsonObject>();
        private readonly Random _random = new Random();
        private int _lastMailId;

        public JsonObject Handle(string cmd, JsonObject data)
        {
            if (data == null)
            {
                return Error(-1, "no data");
            }
            switch (cmd)
            {
                case "acceptGift":
                    return AcceptGift(data);
                case "getInboxMessages":
                    return GetInboxMessages(data);
                case "levelScores":
                    return Ok();
            }
            Account user = User(Text(data["devId"]), Text(data["fbId"]));
            if (user == null)
            {
                return Error(-1, "no devId");
            }
            switch (cmd)
            {
                case "userSyncCheck":
                    return UserSyncCheck(user, data);
                case "user":
                    return DownloadUser(user, data);
                case "save":
                    return Save(user, data);
                case "fbSync":
                    user.FbName = Text(data["fbName"]);
                    return Ok();
                case "sendGift":
                    return SendMails(user, data["receivers"], Mail.ReceiveLive, user.GiftSentDay);
                case "askGift":
                    return SendMails(user, data["friends"], Mail.AskForLive, user.GiftAskedDay);
                case "getUserGiftRecord":
                    return GetUserGiftRecord(user);
                case "getVisits":
                    return Ok(new JsonObject { ["visits"] = user.Visits, ["trueVisits"] = user.Visits });
                case "visit":
                    return Visit(user, Text(data["vid"]));
                case "tapTree":
                    return TapTree(user, Text(data["vid"]));
                case "getWishingTreeTaps":
                    return Ok(new JsonObject { ["tapsCount"] = user.Taps, ["trueTapsCount"] = user.Taps });
                case "uploadFeedback":
                    _feedback.Add(data);
                    return Ok();
                case "getFrequentlyUpdateData":
                    return GetFrequentlyUpdateData(user);
                case "getUserFirstFacebookReward":
                    return Ok(new JsonObject { ["Rewarded"] = user.GotFirstFacebookReward });
                case "setUserFirstFacebookReward":
                    user.GotFirstFacebookReward = true;
                    return Ok();
                case "getMailList":
                    return GetMailList(user, Number(data["lastSendTime"]));
                case "acceptMail":
                case "replyMail":
                    return ReplyMails(user, data["mailIdList"], true);
                case "refuseMail":
                    return ReplyMails(user, data["mailIdList"], false);
                case "getFriendList":
                    return GetFriendList(user);
                case "requestFriend":
                    return RequestFriend(user, Text(data["stranger"]));
                case "syncFbFriends":
                    return SyncFbFriends(user, data["fbFriends"]);
            }
            return Error(-2, "unknown cmd " + cmd);
        }

        /// <summary>
        /// The user's clock: now, moved by the offset /movetime set for the user.
        /// </summary>
        public long Time(string devId, string fbId)
        {
            Account user = User(devId, fbId);
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (user == null ? 0 : user.TimeOffset);
        }

        public long MoveTime(string devId, string fbId, long timeLeap)
        {
            Account user = User(devId, fbId);
            if (user != null)
            {
                user.TimeOffset = timeLeap;
            }
            return Time(devId, fbId);
        }

        public static JsonObject Error(int ret, string reason)
        {
            Console.WriteLine("error " + ret + ": " + reason);
            return new JsonObject { ["ret"] = ret };
        }

        public static string Text(JsonNode node)
        {
            JsonValue value = node as JsonValue;
            if (value == null)
            {
                return string.Empty;
            }
            string text;
            return value.TryGetValue(out text) ? text : value.ToJsonString();
        }

        /// <summary>
        /// A user is found by its Facebook id once one was seen, otherwise by its device id; a new
        /// device id makes a new user, and a new Facebook id is tied to the device's user.
        /// </summary>
        private Account User(string devId, string fbId)
        {
            string uid;
            if (!string.IsNullOrEmpty(fbId) && _uidByFbId.TryGetValue(fbId, out uid))
            {
                return _accounts[uid];
            }
            if (string.IsNullOrEmpty(devId))
            {
                return null;
            }
            Account user;
            if (!_accounts.TryGetValue(devId, out user))
            {
                user = new Account(devId);
                _accounts.Add(devId, user);
            }
            if (!string.IsNullOrEmpty(fbId))
            {
                user.FbId = fbId;
                _uidByFbId[fbId] = user.Uid;
            }
            return user;
        }

        private Account Find(string uid)
        {
            Account user;
            return uid != null && _accounts.TryGetValue(uid, out user) ? user : null;
        }

        private JsonObject UserSyncCheck(Account user, JsonObject request)
        {
            JsonObject reply = Echo(request);
            if (user.Data != null)
            {
                CopyFields(user.Data, reply, "configVersion", "dataVersion", "levelStatus");
                reply["syncNum"] = user.SyncNum;
            }
            return reply;
        }

        /// <summary>
        /// The saved data under the ids asked with; only the ids before any save.
        /// </summary>
        private JsonObject DownloadUser(Account user, JsonObject request)
        {
            JsonObject reply = Echo(request);
            if (user.Data != null)
            {
                reply = Ok((JsonObject)user.Data.DeepClone());
                reply["devId"] = Text(request["devId"]);
                reply["fbId"] = Text(request["fbId"]);
                reply["syncNum"] = user.SyncNum;
            }
            return reply;
        }

        /// <summary>
        /// Entries the client could not use come back in dirtyPayload ({"props": {...}, "tasks":
        /// {...}}) and are kept in the saved data.
        /// </summary>
        private JsonObject Save(Account user, JsonObject data)
        {
            JsonObject saved = (JsonObject)data.DeepClone();
            JsonObject dirtyPayload = saved["dirtyPayload"] as JsonObject;
            saved.Remove("dirtyPayload");
            if (dirtyPayload != null)
            {
                foreach (KeyValuePair<string, JsonNode> section in dirtyPayload)
                {
                    JsonObject target = saved[section.Key] as JsonObject;
                    JsonObject entries = section.Value as JsonObject;
                    if (target == null || entries == null)
                    {
                        continue;
                    }
                    foreach (KeyValuePair<string, JsonNode> entry in entries)
                    {
                        if (!target.ContainsKey(entry.Key))
                        {
                            target[entry.Key] = entry.Value?.DeepClone();
                        }
                    }
                }
            }
            user.Data = saved;
            user.SyncNum++;
            JsonObject reply = Echo(data);
            reply["syncNum"] = user.SyncNum;
            return reply;
        }

        private JsonObject SendMails(Account user, JsonNode receivers, int type, Dictionary<string, long> record)
        {
            foreach (string uid in Texts(receivers))
            {
                Account receiver = Find(uid);
                if (receiver != null && receiver != user)
                {
                    AddMail(receiver, user, type);
                    record[uid] = Today();
                }
            }
            return Ok();
        }

        private JsonObject GetUserGiftRecord(Account user)
        {
            return Ok(new JsonObject
            {
                ["sentList"] = UidList(user.GiftSentDay.Where(p => p.Value == Today()).Select(p => p.Key)),
                ["askedList"] = UidList(user.GiftAskedDay.Where(p => p.Value == Today()).Select(p => p.Key))
            });
        }

        /// <summary>
        /// The Facebook path to the lives other users sent: fbid2 is the receiver's device id, and an
        /// accepted life leaves the receiver's mailbox.
        /// </summary>
        private JsonObject GetInboxMessages(JsonObject data)
        {
            Account user = Find(Text(data["fbid2"]));
            JsonArray gifts = new JsonArray();
            if (user != null)
            {
                foreach (Mail mail in user.Mails.Where(m => m.Type == Mail.ReceiveLive))
                {
                    gifts.Add(new JsonObject { ["fbid1"] = mail.FromUid, ["type"] = LifeGift, ["time"] = mail.SendTime });
                }
            }
            return Ok(new JsonObject { ["sendGiftList"] = gifts });
        }

        private JsonObject AcceptGift(JsonObject data)
        {
            Account user = Find(Text(data["fbid2"]));
            if (user == null)
            {
                return Error(-1, "no user " + Text(data["fbid2"]));
            }
            foreach (JsonObject accepted in (data["acceptList"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                string from = Text(accepted["fbid1"]);
                long time = Number(accepted["time"]);
                user.Mails.RemoveAll(m => m.Type == Mail.ReceiveLive && m.FromUid == from && m.SendTime == time);
            }
            return Ok();
        }

        /// <summary>
        /// An empty vid visits a user the server picks among those with saved data (none: an empty
        /// reply, and the game makes one up). The reply is the visited user's data with its ids, name
        /// and wishing-tree taps.
        /// </summary>
        private JsonObject Visit(Account user, string vid)
        {
            Account host;
            if (string.IsNullOrEmpty(vid))
            {
                List<Account> candidates = _accounts.Values.Where(a => a != user && a.Data != null).ToList();
                if (candidates.Count == 0)
                {
                    return Ok();
                }
                host = candidates[_random.Next(candidates.Count)];
            }
            else
            {
                host = Find(vid);
                if (host == null || host.Data == null)
                {
                    return Error(-1, "no saved data for " + vid);
                }
            }
            host.Visits++;
            JsonObject reply = Ok((JsonObject)host.Data.DeepClone());
            reply["vid"] = host.Uid;
            reply["vfbId"] = host.FbId;
            reply["vfbName"] = host.FbName;
            reply["taps"] = host.Taps;
            reply["trueTaps"] = host.Taps;
            return reply;
        }

        private JsonObject TapTree(Account user, string vid)
        {
            Account host = Find(vid);
            if (host == null)
            {
                return Error(-1, "no user " + vid);
            }
            if (host != user)
            {
                host.Taps++;
            }
            return Ok();
        }

        private JsonObject GetFrequentlyUpdateData(Account user)
        {
            JsonObject reply = Ok();
            if (user.Data != null)
            {
                CopyFields(user.Data, reply, "adsPaid", "adsPaid1", "avatarId");
            }
            reply["got1stFbConnGift"] = user.GotFirstFacebookReward || Text(user.Data?["got1stFbConnGift"]) == "true";
            return reply;
        }

        /// <summary>
        /// Mails sent at or after lastSendTime (-1: all), in the shape MailData.CreateMailFromServer reads.
        /// </summary>
        private JsonObject GetMailList(Account user, long lastSendTime)
        {
            JsonArray mails = new JsonArray();
            foreach (Mail mail in user.Mails.Where(m => m.SendTime >= lastSendTime))
            {
                Account from = Find(mail.FromUid);
                mails.Add(new JsonObject
                {
                    ["id"] = mail.Id,
                    ["fromUid"] = mail.FromUid,
                    ["fromfbId"] = from == null ? string.Empty : from.FbId,
                    ["name"] = from == null ? string.Empty : Name(from),
                    ["sendTime"] = mail.SendTime,
                    ["type"] = mail.Type,
                    ["content"] = string.Empty,
                    ["attachment"] = string.Empty,
                    ["avatarId"] = from == null ? 0 : AvatarId(from),
                    ["urlList"] = new JsonArray()
                });
            }
            return Ok(new JsonObject { ["mailList"] = mails });
        }

        /// <summary>
        /// Answered mails leave the mailbox. Accepting a friend request makes the two users friends;
        /// accepting a request for a life sends the asker one.
        /// </summary>
        private JsonObject ReplyMails(Account user, JsonNode mailIds, bool accept)
        {
            foreach (string id in Texts(mailIds))
            {
                Mail mail = user.Mails.FirstOrDefault(m => m.Id == id);
                if (mail == null)
                {
                    continue;
                }
                user.Mails.Remove(mail);
                Account from = Find(mail.FromUid);
                if (!accept || from == null)
                {
                    continue;
                }
                if (mail.Type == Mail.FriendRequest)
                {
                    MakeFriends(user, from);
                }
                else if (mail.Type == Mail.AskForLive)
                {
                    AddMail(from, user, Mail.ReceiveLive);
                }
            }
            return Ok();
        }

        /// <summary>
        /// The whole list every time, so lastUpdateTime is only the time of this answer.
        /// </summary>
        private JsonObject GetFriendList(Account user)
        {
            JsonArray friends = new JsonArray();
            foreach (Account friend in user.Friends.Select(Find).Where(f => f != null))
            {
                friends.Add(new JsonObject
                {
                    ["uid"] = friend.Uid,
                    ["fbId"] = friend.FbId,
                    ["name"] = Name(friend),
                    ["fbName"] = friend.FbName,
                    ["level"] = Number(friend.Data?["levelStatus"]?["level"]),
                    ["avatarId"] = AvatarId(friend)
                });
            }
            return Ok(new JsonObject
            {
                ["friendList"] = friends,
                ["lastUpdateTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString()
            });
        }

        private JsonObject RequestFriend(Account user, string strangerUid)
        {
            Account stranger = Find(strangerUid);
            if (stranger == null)
            {
                return Error(-1, "no user " + strangerUid);
            }
            bool asked = stranger.Mails.Any(m => m.Type == Mail.FriendRequest && m.FromUid == user.Uid);
            if (stranger != user && !user.Friends.Contains(stranger.Uid) && !asked)
            {
                AddMail(stranger, user, Mail.FriendRequest);
            }
            return Ok();
        }

        private JsonObject SyncFbFriends(Account user, JsonNode fbFriends)
        {
            foreach (string fbId in Texts(fbFriends))
            {
                string uid;
                if (_uidByFbId.TryGetValue(fbId, out uid))
                {
                    MakeFriends(user, _accounts[uid]);
                }
            }
            return Ok();
        }

        private void MakeFriends(Account a, Account b)
        {
            if (a != b)
            {
                a.Friends.Add(b.Uid);
                b.Friends.Add(a.Uid);
            }
        }

        private void AddMail(Account to, Account from, int type)
        {
            _lastMailId++;
            to.Mails.Add(new Mail
            {
                Id = "mail" + _lastMailId,
                FromUid = from.Uid,
                Type = type,
                SendTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            });
        }

        private static void CopyFields(JsonObject from, JsonObject to, params string[] keys)
        {
            foreach (string key in keys)
            {
                if (from[key] != null)
                {
                    to[key] = from[key].DeepClone();
                }
            }
        }

        private static string Name(Account user)
        {
            return Text(user.Data?["objNames"]?["P0"]);
        }

        private static int AvatarId(Account user)
        {
            return (int)Number(user.Data?["avatarId"]);
        }

        private static long Today()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400;
        }

        private static JsonArray UidList(IEnumerable<string> uids)
        {
            JsonArray list = new JsonArray();
            foreach (string uid in uids)
            {
                list.Add(new JsonObject { ["uid"] = uid });
            }
            return list;
        }

        private static IEnumerable<string> Texts(JsonNode list)
        {
            JsonArray array = list as JsonArray;
            return array == null ? Enumerable.Empty<string>() : array.Select(Text);
        }

        private static long Number(JsonNode node)
        {
            long number;
            return long.TryParse(Text(node), out number) ? number : 0;
        }

        private static JsonObject Echo(JsonObject request)
        {
            return Ok(new JsonObject { ["devId"] = Text(request["devId"]), ["fbId"] = Text(request["fbId"]) });
        }

        private static JsonObject Ok(JsonObject fields = null)
        {
            JsonObject reply = new JsonObject { ["ret"] = 0 };
            if (fields != null)
            {
                foreach (KeyValuePair<string, JsonNode> field in fields.ToList())
                {
                    fields.Remove(field.Key);
                    reply[field.Key] = field.Value;
                }
            }
            return reply;
        }
    }
}
