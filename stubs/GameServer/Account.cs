// Stand-in for the game's server: one user as the server keeps it.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Account
    {
        public Account(string uid)
        {
            Uid = uid;
        }

        /// <summary>
        /// The user's id: the device id it was first seen with.
        /// </summary>
        public string Uid { get; private set; }
        public string FbId = string.Empty;
        public string FbName = string.Empty;

        /// <summary>
        /// The user's data as the last save sent it, or null before any save.
        /// </summary>
        public JsonObject Data;
        public int SyncNum;
        public HashSet<string> Friends = new HashSet<string>();
        public List<Mail> Mails = new List<Mail>();

        /// <summary>
        /// The day (UTC days since 1970) this user last sent a life to, or asked one of, each friend.
        /// </summary>
        public Dictionary<string, long> GiftSentDay = new Dictionary<string, long>();
        public Dictionary<string, long> GiftAskedDay = new Dictionary<string, long>();

        public int Visits;
        public int Taps;
        public long TimeOffset;
        public bool GotFirstFacebookReward;
    }
}
