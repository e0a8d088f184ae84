// Stand-in for Unity's Social API (the platform's achievements service): sign-in fails, so nothing is reported.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static readonly LocalUser _localUser = new LocalUser();

        public static ILocalUser localUser
        {
            get { return _localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(_localUser.authenticated);
            }
        }

        /// <summary>
        /// Shows nothing here; Unity opens the platform's achievements view.
        /// </summary>
        public static void ShowAchievementsUI()
        {
        }

        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; }

            public void Authenticate(Action<bool> callback)
            {
                if (callback != null)
                {
                    callback(authenticated);
                }
            }
        }
    }
}
