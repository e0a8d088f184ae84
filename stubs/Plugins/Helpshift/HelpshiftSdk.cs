// Stand-in for the Helpshift support SDK: installs, prints that its FAQ screen opens, and has no unread support messages unless a test sets a count with TestSetUnreadCount.
namespace Helpshift
{
    public class HelpshiftSdk
    {
        private static readonly HelpshiftSdk _instance = new HelpshiftSdk();
        private static int _unreadCount;

        public static void TestSetUnreadCount(int count)
        {
            _unreadCount = count;
        }

        public static HelpshiftSdk getInstance()
        {
            return _instance;
        }

        public void install(string apiKey, string domainName, string appId)
        {
        }

        public int getNotificationCount(bool isAsync)
        {
            return _unreadCount;
        }

        public void showConversation()
        {
            _unreadCount = 0;
        }

        public void showFAQs()
        {
            UnityEngine.Debug.Log("Helpshift: FAQs shown");
        }
    }
}
