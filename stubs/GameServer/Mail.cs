// Stand-in for the game's server: a mail waiting in a user's mailbox.
namespace GameServer
{
    public class Mail
    {
        public const int FriendRequest = 1;
        public const int ReceiveLive = 2;
        public const int AskForLive = 3;

        public string Id;
        public string FromUid;
        public int Type;
        public long SendTime;
    }
}
