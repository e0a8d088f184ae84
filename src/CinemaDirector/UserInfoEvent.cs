/*
 * Cutscene event that shows the user info bar with heart, gold and star visible, or an all-off
 * set, and keeps the params it sent so that Reverse or destruction can hand the same object back
 * to Hide.
 */
using UnityEngine;

namespace CinemaDirector
{
	[CutsceneItem("UI", "UserInfo", CutsceneItemGenre.GlobalItem)]
	public class UserInfoEvent : CinemaGlobalEvent
	{
		private enum Behaviour
		{
            Show,
            Hide
		}

		[SerializeField]
		private Behaviour _behaviour;
        private UserInfoParams _params;
        

        public override void Trigger()
    	{
			if(_behaviour == Behaviour.Show)
			{
                _params = new UserInfoParams(true, false, true, false, true);
                UserInfo.Current.Show(_params);
			}
			else
			{
                _params = new UserInfoParams(false, false, false, false, false);
                UserInfo.Current.Show(_params);
			}
		}

        private void RemoveParams()
        {
            if (_params != null)
            {
                UserInfo.Current.Hide(_params);
            }
            // Clearing the reference makes a second Reverse or OnDestroy do nothing.
            _params = null;
        }

        public override void Reverse()
        {
            RemoveParams();
        }
        
        public virtual void OnDestroy()
        {
            RemoveParams();
        }
    }
}
