/*
 * Rewarded-video button on the level-win reward panel that offers doubled coins. When a view
 * succeeds, ShowOver records tracking, spends one level-win ad count and asks the parent
 * UILevelReward to double the coins; it then re-checks visibility with false whether or not the
 * view succeeded. It fades in on Start and fades out when the panel calls FadeAway, through a
 * CanvasGroupFade on the same object that Awake fetches before Start uses it.
 */
using QuabeRex;
using UnityEngine;

public class AdsButtonColdDownDoubleLevelWinCoins : AdsButton
{
	private CanvasGroupFade _canvasFade;

	protected override string placement
	{
		get
		{
			return "DOUBLE_REWARDS";
		}
	}

	protected override void Awake()
	{
		base.Awake();

		_canvasFade = GetComponent<CanvasGroupFade>();
	}

	private void Start()
	{
		_canvasFade.FadeInAnim(null);
	}

	public override void ShowOver(bool succ)
	{
		base.ShowOver(succ);

		if (succ)
		{
			TrackReward();

			Singleton<GameManager>.Instance.User.videoAdsModel.remainCountLevelWin--;
			//奖励金币 2X 显示

			GetComponentInParent<UILevelReward>().DoubleCoins();
		}

		CheckVisibleAndSetActive(false);
	}

	public void FadeAway()
	{
		_canvasFade.FadeOutAnim(null);
	}

	public override bool CheckClosed()
	{
		return VideoAdsConfig.Current.levelWinShowCountMax <= 0;
	}

	public override VideoAdsTrackSource GetTrackSource()
	{
		return VideoAdsTrackSource.LevelWin;
	}

	public override string GetAward()
	{
		// The award joins the diamond system id and the doubled amount with a dot; a coin reward
		// of 30 with multiplier 1 yields the id, ".", then 30.
		return UserModel.GetSystemId(SysteItemType.Diamond, null) + "." + LevelTopBar.Current.CoinReward * VideoAdsConfig.Current.levelWinCoinsTimes;
	}

	/// <summary>
	/// Returns true, as if no count were left, whenever the GameManager, its User or the
	/// videoAdsModel is missing, logging which link was null.
	/// </summary>
	protected override bool CheckCountEnough()
	{
		if (Singleton<GameManager>.Instance == null)
		{
			MTDebug.LogError("[AdsButtonColdDownDoubleLevelWinCoins:GameManager.Instance is null]");
			return true;
		}

		if (Singleton<GameManager>.Instance.User == null)
		{
			MTDebug.LogError("[AdsButtonColdDownDoubleLevelWinCoins:GameManager.Instance.User is null]");
			return true;
		}

		if (Singleton<GameManager>.Instance.User.videoAdsModel == null)
		{
			MTDebug.LogError("[AdsButtonColdDownDoubleLevelWinCoins:GameManager.Instance.User.videoAdsModel is null]");
			return true;
		}

		return Singleton<GameManager>.Instance.User.videoAdsModel.remainCountLevelWin <= 0;
	}

	protected override bool CheckLevelNotEnough()
	{
		return Singleton<GameManager>.Instance.User.CurrMaxLevel < VideoAdsConfig.Current.unlockLevel;
	}
}
