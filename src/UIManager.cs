/*
 * Parents UI into fixed layer holders under the scene's UI canvas and keeps a type-keyed cache of
 * UI objects. SetCanvas, called directly or by CreateUIHierarchy, fills the holder table, orders
 * the holders, attaches the loading overlay and re-parents every cached object. ResetUIHierarchy
 * must run on scene change so the table is cleared and only globally cached objects survive.
 * Update also turns the Escape key into a scene-dependent quit prompt.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using QuabeRex;

/// <summary>
/// Layout hierarchy에 맞게 UI를 만들어준다.
/// UICacheInfo 형식을 가진 UI 오브젝트들은 스스로 Layout의 Holder 계층에 들어간다.
/// </summary>
public class UIManager : Singleton<UIManager> {
	/// <summary>
	/// UI가 만들어진 순서대로 Canvas 우선 순위가 변하도록 한다.
	/// </summary>
	private static UIHolderType[] createOrderHolders = {
		UIHolderType.HUD,
		UIHolderType.Box,
		UIHolderType.Info,
		UIHolderType.Effect
	};

	/// <summary>
	/// 보이는 순서가 변하는 UI 계층 목록
	/// </summary>
	private static UIHolderType[] showOrderHolders = {
		UIHolderType.HUD,
		UIHolderType.Box,
		UIHolderType.Info,
		UIHolderType.Effect
	};

	/// <summary>
	/// When false, AddUISortingOrderGroup returns at once, so holders and Box children get no extra
	/// Canvas or sorting components.
	/// </summary>
	private static bool isOpenUISortingOrderGroup = false;

	private UILoadingOverlay _UILoadingOverlay = null;
	public bool gameLaunchComplete = false;

	public float backBlockTime = 0f;

	// Layout 계층, Holder
	private Dictionary<UIHolderType, RectTransform> _holders = new Dictionary<UIHolderType, RectTransform>();

	// Cache GameObject 목록
	private Dictionary<Type, UICacheInfo> _cacheObjects = new Dictionary<Type, UICacheInfo>();

	public void SetCanvas(Canvas uiCanvas) {
		if (uiCanvas != null) {
			// Holders are looked up by their enum name under the canvas and created only when
			// missing; _holders.Add throws if SetCanvas runs twice without ResetUIHierarchy
			// clearing the table.
			for(int i = 0; i < createOrderHolders.Length; i++) {
				Transform transform = uiCanvas.transform.Find(createOrderHolders[i].ToString());
				if(transform == null) {
					transform = CreateHolder(createOrderHolders[i], uiCanvas).transform;
				}
				AddUISortingOrderGroup(transform);
				_holders.Add(createOrderHolders[i], transform as RectTransform);
			}

			// Moving each holder to last sibling in list order leaves the final entry drawn on
			// top, e.g. Effect above Info above Box above HUD.
			for(int i = 0; i < showOrderHolders.Length; i++) {
				_holders[showOrderHolders[i]].SetAsLastSibling();
			}

			// Runs after the holder ordering, so the overlay becomes the canvas's last child and
			// covers every holder.
			CreateUILoadingOverlay(uiCanvas.transform);

			// 캐시된 UI들을 Holder에 연결
			var Enumer = _cacheObjects.GetEnumerator();
			for(; Enumer.MoveNext(); ) {
				AddToHolder(Enumer.Current.Value);
			}
		}
	}

	public void CreateUIHierarchy() {
		GameObject uiObject = GameObject.Find("/UI");
		Canvas uiCanvas = null;
		if(uiObject != null) {
			uiCanvas = uiObject.GetComponent<Canvas>();
		}
		// If no root object named UI with a Canvas exists, uiCanvas stays null and SetCanvas does
		// nothing.
		SetCanvas(uiCanvas);
	}

	/// <summary>
	/// Scene이 바뀌어 Layout 계층이 파괴되면 계층 목록을 갱신한다.
	/// </summary>
	public void ResetUIHierarchy() {
		_holders.Clear();

		if(_UILoadingOverlay != null) {
			_UILoadingOverlay.transform.SetParent(this.transform, false);
		}

		// Scene마다 리셋되는 UI들
		List<Type> removeTypes = new List<Type>();
		// Keys to drop are collected first because removing from a Dictionary while enumerating it
		// invalidates the enumerator.
		var Enumer = _cacheObjects.GetEnumerator();
		for(; Enumer.MoveNext(); ) {
			UICacheInfo cacheInfo = Enumer.Current.Value;
			if(cacheInfo.GlobalCache()) {
				// Global entries are moved under this manager so they are not left inside the old
				// scene's holders; SetCanvas later re-parents them.
				cacheInfo.CacheGameObject().transform.SetParent(this.transform, false);
			} else {
				removeTypes.Add(Enumer.Current.Key);
			}
		}

		for(int i = 0; i < removeTypes.Count; i++) {
			_cacheObjects.Remove(removeTypes[i]);
		}
	}

	/// <summary>
	/// Layer에 Canvas와 GraphicRaycaster가 없으면 생성해서 추가한다.
	/// </summary>
	private void AddUISortingOrderGroup(Transform value) {
		if (isOpenUISortingOrderGroup == false) {
			return;
		}

        Canvas canvas = value.GetComponent<Canvas>();
		if (canvas == null) {
			canvas = value.gameObject.AddComponent<Canvas>();
		}

		if (value.GetComponent<MTGraphicRaycaster>() == null) {
			value.gameObject.AddComponent<MTGraphicRaycaster>();
		}

		if (value.GetComponent<UISortingOrder>() == null) {
			value.gameObject.AddComponent<UISortingOrder>();
		}

		if (value.GetComponent<UISortingOrderGroup>() == null) {
			value.gameObject.AddComponent<UISortingOrderGroup>();
		}
    }

	/// <summary>
	/// canvas 하위에 UI Holder를 생성한다. None 타입이면 canvas 하위에 존재하는 Hierarchy를 생성한 Holder의 하위로 가져간다.
	/// </summary>
	private GameObject CreateHolder(UIHolderType holderType, Canvas canvas) {
		GameObject holder = new GameObject(holderType.ToString());
		RectTransform rectTransform = holder.AddComponent<RectTransform>();
		rectTransform.anchorMin = new Vector2(0f, 0f);
		rectTransform.anchorMax = new Vector2(1f, 1f);
		rectTransform.offsetMin = new Vector2(0f, 0f);
		rectTransform.offsetMax = new Vector2(0f, 0f);

		if (holderType == UIHolderType.None) {
			// 첫 Holder는 생성한 Holder 하위에 이동
			var children = canvas.transform;
			// Runs before the holder is parented to the canvas, so the new holder itself is not
			// among the children it moves.
			while (children.childCount > 0) {
				children.GetChild(0).SetParent(rectTransform, false);
			}
		}

		rectTransform.SetParent(canvas.transform, false);

		return holder;
	}

	/// <summary>
	/// type에 해당하는 Layout 계층을 반환
	/// </summary>
	public RectTransform GetHolderByType(UIHolderType type) {
		if(_holders.ContainsKey(type)) {
			return _holders[type];
		}
		return null;
	}

	public void AddToHolder(UICacheInfo info) {
		if (info != null) {
			AddToHolder(info.HolderType(), info.CacheGameObject().transform);
		}
	}

	/// <summary>
	/// Does nothing when the holder is not registered, as before SetCanvas or after
	/// ResetUIHierarchy; SetCanvas re-adds cached objects to cover that gap.
	/// </summary>
	public void AddToHolder(UIHolderType holderType, Transform child, bool worldStay = false) {
		RectTransform holder = GetHolderByType(holderType);
		if(holder != null && child != null) {
			child.SetParent(holder, worldStay);

			if(holderType == UIHolderType.Box) {
				AddUISortingOrderGroup(child);

				UIBoxOverlay.StaticUpdateView();
			}
		} 
	}

	private void CreateUILoadingOverlay(Transform root) {
		// The overlay is created once and afterwards only re-parented and stretched to fill each
		// new canvas.
		if(_UILoadingOverlay == null) {
			GameObject overlay = new GameObject("UILoadingOverlay");
			_UILoadingOverlay = overlay.AddComponent<UILoadingOverlay>();
		}

		RectTransform uiRect = _UILoadingOverlay.transform as RectTransform;
		uiRect.anchorMin = new Vector2(0f, 0f);
		uiRect.anchorMax = new Vector2(1f, 1f);
		uiRect.offsetMin = new Vector2(0f, 0f);
		uiRect.offsetMax = new Vector2(0f, 0f);
		uiRect.sizeDelta = Vector2.zero;
		uiRect.SetParent(root, false);
	}

	public void ShowUILoadingOverlay() {
		if(_UILoadingOverlay != null) {
			_UILoadingOverlay.gameObject.SetActive(true);
		}
	}

	public void HideUILoadingOverlay() {
		if(_UILoadingOverlay != null) {
			_UILoadingOverlay.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The key is T, not the runtime type of info; a second registration for the same T destroys
	/// the incoming object and keeps the first, returning false.
	/// </summary>
	public bool AddCacheGameObject<T>(UICacheInfo info){
		Type type = typeof(T);
		if(_cacheObjects.ContainsKey(type)){
			UnityEngine.GameObject.Destroy(info.CacheGameObject());
			return false;
		}

		_cacheObjects.Add(type, info);
		AddToHolder(info);

		return true;
	}

	public T GetCacheGameObject<T>(){
		Type type = typeof(T);
		if(_cacheObjects.ContainsKey(type)){
			// The stored UICacheInfo is cast to T, so the cast throws unless the object really is
			// a T; a missing key returns default.
			return (T)((object)_cacheObjects[type]);
		}

		return default(T);
	}

	public UICacheInfo GetCacheGameObject(Type type){
		if(_cacheObjects.ContainsKey(type)){
			return _cacheObjects[type];
		}
		return null;
	}

    void Update()
    {
		// While the block timer runs the frame ends here, so Escape is ignored; the checks below
		// also skip input during login, loading tips and server connection.
		if(backBlockTime > 0f) {
			backBlockTime -= Time.deltaTime;
			return;
        }

        // 로그인 연결중에는 아무 동작하지 않는다.
        if(gameLaunchComplete == false || GameManager.Instance == null || GameManager.Instance.isLaunched == false) {
			return;
        }

        if(LoadingTips.Instance != null && LoadingTips.Instance.isLoading) {
			return;
        }

        if(ConnectingServerCanvas.instance.IsShowing) {
			return;
        }

        // 입력 : ESC
        if (Input.GetKeyUp(KeyCode.Escape))
        {
			// Level scenes need no tutorial and a level that allows quitting; map scenes need no
			// blocking cutscene or active tutorial; other scenes prompt directly. Every branch
			// also requires EscapeTraverse.CanEscape to be false.
			if (GameManager.Instance.isLevelScene() == true) {
				if(TutorManager.isTutorAct() == false && LevelController.Current != null && EscapeTraverse.CanEscape() == false && LevelController.Current.CheckQuitLevel()) { 
					PopupPanelManager.Current.ShowQuitConfirmBox();
				}
			} else if (GameManager.Instance.isMapScene()) {
				if (HopEnvController.Current != null && CutsceneManager.Current != null && CutsceneManager.Current.Has(CutsceneStartType.Block) == false && TutorialManager.Current != null && TutorialManager.Current.Tutorial == null && EscapeTraverse.CanEscape() == false) {
					PopupPanelManager.Current.ShowQuitGameConfirmBox();
                }
			} else if (EscapeTraverse.CanEscape() == false){
				// MainMenu or leaf select map or etc..
				PopupPanelManager.Current.ShowQuitGameConfirmBox();
			}
        }
    }
}
