/*
 * Drives the map button for a timed diamond gift. It appears when a current gift still has time
 * left. While counting, it re-reads the remaining time from DiamondShopBox every frame and shows
 * it as minutes and seconds. It asks DiamondShopBox to check for a new gift when the time runs
 * out, when the app resumes, or when the button is clicked after expiry. The gift-state event
 * shows or hides the button.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class HopUIDiamondGiftEntry : MapButtonEntry {

    public Text text_time;
    private float leftTime;

    protected override void Awake()
    {   
        base.Awake();
        EventManager.RegisterEvent<bool>(DiamondShopBox.DiamondGiftStateEvent, CheckGift);
        if (DiamondShopBox.CurrentGift != null)
        {
            leftTime = DiamondShopBox.GetLeftTime(DiamondShopBox.CurrentGift.iapKey);
            // Comparing against Mathf.Epsilon treats only a positive remaining time as a live
            // gift.
            if (leftTime >= Mathf.Epsilon)
            {
                Show();
            }
        }   
    }
	
	// Update is called once per frame
	protected override void Update () {
        base.Update();
        if(state != State.Hide)
        {
            // Example: leftTime 125.7 floors to 125 and shows "02:05". Minutes are not capped, so
            // 3725 s shows "62:05".
            int sec = Mathf.FloorToInt(leftTime);
            text_time.text = string.Format("{0:D2}:{1:D2}", sec / 60, sec % 60);
        }

        // Polling runs only while leftTime is positive. Once it reaches zero, only CheckGift, a
        // click or a resume sets it again.
        if(leftTime > 0)
        {
            if (DiamondShopBox.CurrentGift != null)
            {
                leftTime = DiamondShopBox.GetLeftTime(DiamondShopBox.CurrentGift.iapKey);
                if(leftTime <= Mathf.Epsilon)
                {
                    DiamondShopBox.CheckNewGift(true);
                }
            }
            else
            {
                // With no current gift the countdown stops at zero.
                leftTime = 0;
            }
        }
	}

    public override void OnClick()
    {
        base.OnClick();
        if(DiamondShopBox.CurrentGift != null)
        {
            leftTime = DiamondShopBox.GetLeftTime(DiamondShopBox.CurrentGift.iapKey);
            if(leftTime <= Mathf.Epsilon)
            {
                DiamondShopBox.CheckNewGift(true);
            }else
            {
                PopupPanelManager.Current.ShowSaleGiftBoxUI(DiamondShopBox.CurrentGift, "ClickBtn");
            }
        }
        
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent<bool>(DiamondShopBox.DiamondGiftStateEvent, CheckGift);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Runs on resume, when pauseStatus is false. The time is re-read because it may have run
        // down while the app was paused.
        if (!pauseStatus)
        {
            if (DiamondShopBox.CurrentGift != null)
            {
                leftTime = DiamondShopBox.GetLeftTime(DiamondShopBox.CurrentGift.iapKey);
            }
            DiamondShopBox.CheckNewGift(true);
        }
    }

    private void CheckGift(bool isOpen)
    {
        if (isOpen)
        {
            if (DiamondShopBox.CurrentGift != null)
            {
                leftTime = DiamondShopBox.GetLeftTime(DiamondShopBox.CurrentGift.iapKey);
                Show();
            }
        }
        else
        {
            Hide();
        }
    }
}
