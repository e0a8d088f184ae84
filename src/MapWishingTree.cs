/*
 * Drives the wishing tree on the map: the tree skin and ribbon count come from a taps count, and a
 * new ribbon flies onto the tree once the whole tree is on screen. Awake stores the latest
 * instance in the static field and subscribes to the tap-count and cutscene refresh events. Start
 * and those events call Refresh, which uses the map user's count, or the cheat value when it is
 * zero or more. On the player's own map with a new visitor wish, Refresh holds back the newest
 * ribbon as _targetRibbon. LateUpdate waits until the tree fits inside the camera view, then runs
 * PlayRibbonAnimation; its curve callback reveals the ribbon.
 */
using UnityEngine;
using QuabeRex;
using CinemaDirector;

public class MapWishingTree : MapEnviromentObject
{
	/// <summary>
	/// The most recently awakened instance.
	/// </summary>
	public static MapWishingTree instance;

	protected override void Awake ()
	{
		instance = this;
		base.Awake ();
		EventManager.RegisterEvent<UserModel>(UserModel.WISHING_TREE_TAPS_COUNT_CHANGE_EVENT, WishingTreeTapsCountChanged);
		EventManager.RegisterEvent(CutSceneSendEvent.CutSceneEvent_RefreshWishingTree.ToString(), Refresh);
	}
	
	// Use this for initialization
	void Start ()
	{
		Refresh ();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		EventManager.UnregisterEvent<UserModel>(UserModel.WISHING_TREE_TAPS_COUNT_CHANGE_EVENT, WishingTreeTapsCountChanged);
		EventManager.UnregisterEvent(CutSceneSendEvent.CutSceneEvent_RefreshWishingTree.ToString(), Refresh);
	}

	private void WishingTreeTapsCountChanged (UserModel user)
	{
		// Only changes for the current user refresh the tree.
		if (user.CurrUser) {
			Refresh (user.WishingTreeTapsCount);
		}
	}
	
	public override void SetSkin (int index)
	{
	}

	public void Refresh ()
	{
		if (MapManager.Current != null && MapManager.Current.User != null) {
			Refresh (MapManager.Current.User.WishingTreeTapsCount);
		}
	}
	
	private void Refresh (int tapsCount)
	{
		// A cheat value of zero or more replaces the real taps count.
		if (CheatPanel.wishingTapsCount >= 0) {
			tapsCount = CheatPanel.wishingTapsCount;
		}
		
		WishingTreeConfigItem curTreeConfigItem = null;
		int treeVersion = 0;
		if (MapManager.Current.IsSelfMap ()) {
			// Until this task is active, -1 goes to the base skin setter and nothing else is set
			// up.
			if (!GameManager.Instance.User.IsActive ("T_BedroomCleanWishtree")) {
				base.SetSkin (-1);
				return;
			}
			curTreeConfigItem = WishingTreeConfig.Current.GetCurTreeConfigItem (tapsCount);
			if (curTreeConfigItem == null) {
				return;
			}
			
			treeVersion = curTreeConfigItem.treeVersion;
			base.SetSkin (curTreeConfigItem.treeVersion);
			
			CurTree = GetSkin (treeVersion).GetComponent<MapWishingTreeItem> ();
			// The ribbon index is the config minimum plus whole ribbons earned past minTaps; for
			// example minimum 3, minTaps 10, tapsPerRibbon 5 and 22 taps give 3 + 12 / 5 = 5 in
			// integer math.
			curRibbonIndex = curTreeConfigItem.realRibbonCountMin + (tapsCount - curTreeConfigItem.minTaps) / curTreeConfigItem.tapsPerRibbon;
			if (GameManager.Instance.User.HasNewVisitorWishingTree ()) {
				// The newest ribbon is kept as the flight target and the index drops by one, so
				// the tree shows one ribbon fewer until the animation lands it.
				_targetRibbon = CurTree.GetRibbon (curRibbonIndex);
				--curRibbonIndex;
			} else {
				_targetRibbon = null;
			}

			CurTree.flyNode.gameObject.SetActive (false);
			CurTree.SetRibbonIndex (curRibbonIndex);
		} else {
			// On another player's map the check uses that map's user, and no ribbon flight is
			// queued.
			if (!MapManager.Current.User.IsActive ("T_BedroomCleanWishtree")) {
				base.SetSkin (-1);
				return;
			}
			curTreeConfigItem = WishingTreeConfig.Current.GetCurTreeConfigItem (tapsCount);
			if (curTreeConfigItem == null) {
				return;
			}
			
			treeVersion = curTreeConfigItem.treeVersion;
			curRibbonIndex = curTreeConfigItem.realRibbonCountMin + (tapsCount - curTreeConfigItem.minTaps) / curTreeConfigItem.tapsPerRibbon;
			base.SetSkin (curTreeConfigItem.treeVersion);
			CurTree = GetSkin (treeVersion).GetComponent<MapWishingTreeItem> ();
			CurTree.flyNode.gameObject.SetActive (false);
			CurTree.SetRibbonIndex (curRibbonIndex);
		}
	}
	
	public CurveTemplate _flyCurve;
	public int curRibbonIndex;
	public bool isInTutorial;
	public MapWishingTreeItem CurTree;
	private Transform _targetRibbon;
	[SerializeField]
	private bool _treeIsTotalVisible;
	
	private void PlayRibbonAnimation ()
	{
		// The flip is copied so the flying ribbon faces the same way as the one it will reveal.
		bool flip = _targetRibbon.Find ("Ribbon").GetComponent<SpriteRenderer> ().flipX;
		CurTree.ResetFlyRibbonTrans (flip);
		CurTree.ribbonNeadToShow = _targetRibbon.gameObject;
		CurTree.SetFlyRibbonAnimation (_targetRibbon.Find ("Ribbon").GetComponent<SpriteRenderer> ().sprite.name);
		CurTree.flyNode.gameObject.SetActive (true);
		
		_flyCurve = AssetUtility.CreateCurveTemplate ("Sidai_flying");
		_flyCurve.target = CurTree.flyNode;
		// The end point is moved into the fly node's parent space so the curve distances are local
		// offsets.
		Vector3 endPosition = _flyCurve.target.parent.InverseTransformPoint (_targetRibbon.position);
		_flyCurve.info.distanceX = endPosition.x - _flyCurve.target.localPosition.x;
		_flyCurve.info.distanceY = endPosition.y - _flyCurve.target.localPosition.y;
		_flyCurve.info.distanceZ = endPosition.z - _flyCurve.target.localPosition.z;
		_flyCurve.info.scaleX = 1f;
		_flyCurve.info.scaleY = 1f;
		_flyCurve.info.path = -1;
		// The ribbon's z angle minus 60, wrapped into -180..180; for example 20 gives -40 and 300
		// gives 240, which becomes -120.
		float angle = _targetRibbon.Find ("Ribbon").localRotation.eulerAngles.z - 60;
		angle %= 360;
		angle += 360;
		angle %= 360;
		if (angle > 180) {
			angle -= 360;
		}
		_flyCurve.info.rotationZ = (int)angle;

		_flyCurve.isExecute = true;
		_flyCurve.endCallBack += delegate() {
			// Snaps to the exact ribbon position in case the curve stops short, then reveals the
			// ribbon.
			_flyCurve.target.position = _targetRibbon.position;
			CurTree.ShowRibbon ();
			_targetRibbon = null;
		};
		
		GameManager.Instance.User.ResetWishingTreeLastVisibleCount ();
	}
	
	public bool wishingTreeCouldBeTap = true;
	
	public override void OnClick ()
	{
		base.OnClick ();
	}
	
	void LateUpdate ()
	{
		if (!GameManager.Instance.IsActiveMapScene ()) {
			return;
		}
		if (_treeIsTotalVisible) {
			return;
		}
		if (_targetRibbon == null) {
			return;
		}

		Camera camera = Camera.main;
		float hh = camera.orthographicSize;
		// Half the view width is the orthographic size times the aspect ratio; for example size 5
		// at 1920x1080 gives about 8.89.
		float hw = hh * Screen.width / Screen.height;
		float leftLimit = camera.transform.localPosition.x - hw;
		float rightLimit = camera.transform.localPosition.x + hw;
		float downLimit = camera.transform.localPosition.y - hh;
		float upLimit = camera.transform.localPosition.y + hh;
		// The tree position is taken into the camera's parent space so it compares with the
		// camera's local position limits.
		Vector3 treePos = camera.transform.parent.InverseTransformPoint (CurTree.transform.position);

		// Strict bounds: the tree's full box, half width and half height around its position, must
		// lie inside the view.
		_treeIsTotalVisible = treePos.x - CurTree.treeWidth * 0.5f > leftLimit && treePos.x + CurTree.treeWidth * 0.5f < rightLimit
			&& treePos.y - CurTree.treeHeight * 0.5f > downLimit && treePos.y + CurTree.treeHeight * 0.5f < upLimit;
		
		
		if (_treeIsTotalVisible) {
			PlayRibbonAnimation ();
		}
	}
}
