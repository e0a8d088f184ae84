/*
 * Drives the tutorial overlay's view. TutorLayer hands itself to InitLayer, which offsets the mask
 * for the camera and hooks click listeners on the root and on BottomPanel. Setters then choose the
 * active NPC and its text key, the title, mask alpha, arrow direction, bottom panel placement and
 * the looping hand swipe, and the MT action classes run the tweens. Clicks go to touchDown and to
 * a one-shot onBottomPanelClick, and finished panel shows are reported back to the layer through
 * OnButoBtnShow. SetContent only has an effect after SetNpcWithId has picked a view.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Actions;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class NPCView
{
    public GameObject npc;
    public UITextLanguage text;

    public void SetActive(bool value)
    {
        npc.SetActive(value);
        text.gameObject.SetActive(value);
    }
}


public class tutoBtn : MonoBehaviour
{

	public UITextLanguage TitleObject;
    public NPCView[] npcViews;
    public GameObject BottomPanel;
    public GameObject CenterPanel;
    public GameObject MaskLayer;
    public GameObject Arrow;
    public GameObject ActiveLayer;
    public GameObject Hand;

    public GameObject SourceImge;
    public GameObject OverBox;
    public Text _continueText;
    public Text _debugCurrentMaxLv;

    /// <summary>
    /// These are the anchored y values SetBottomPanelPos uses when it docks the panel to the top
    /// edge or the bottom edge.
    /// </summary>
    public const float UP_OFFSET_Y = -100f;
    public const float DOWN_OFFSET_Y = 10f;

    /// <summary>
    /// The view that SetContent writes to. It is null when the last SetNpcWithId id matched no
    /// view.
    /// </summary>
    NPCView _currActiveNPCView;

    TutorLayer _layer;
    private float _maskPosY = -625;
    private int _npcId = -1;
    /// <summary>
    /// Durations are in seconds. The scale values and these timings shape the hand loop in
    /// StartHandMove.
    /// </summary>
    const float MOVE_TIME = 0.7f;
    const float SHOW_HAND_TIME = 0.4f;
    const float HIDE_HAND_TIME = 0.6f;
    const float BIGGER_SCALE = 100f;
    const float BACK_SCALE = 72f;
    const float STAY_TIME = 0.2f;
    const float STAY_2_TIME = 0.05f;

    /// <summary>
    /// touchDown stays assigned across clicks, while onBottomPanelClick is cleared after it fires
    /// once.
    /// </summary>
    public System.Action touchDown;
    public System.Action onBottomPanelClick;

    public void InitLayer(TutorLayer layer)
    {
        _layer = layer;
        CameraAdapter cameraAdapter = Camera.main.GetComponent<CameraAdapter>();
        // tagY is the design height minus the camera's visible height in pixels. For example, a
        // design height of 1280 and a visible height of 1136 give tagY 144, which moves the mask
        // to -481.
        float tagY = cameraAdapter.designHeight - cameraAdapter.cameraSize.height * cameraAdapter.pixelsPerUnit;
        _maskPosY = -625 + tagY;

        EventTriggerListener.Get(this.gameObject).onClick += this.OnPressDown;
        EventTriggerListener.Get(this.BottomPanel).onClick += this.OnBottomPanelClick;
    }

    public void DebugSetCurrentMaxLv()
    {
        _debugCurrentMaxLv.gameObject.SetActive(true);
        _debugCurrentMaxLv.text = GameManager.Instance.User.CurrMaxLevel.ToString();
    }

    public void OnPress()
    {
        TutorManager.Instance.TutoDone();
    }

    public void OnClose()
    {
        TutorManager.Instance.TutoDone();
    }

    public void SetMakeVis(bool isMask)
    {
        TutorMaskHelper mask = MaskLayer.GetComponent<TutorMaskHelper>();
        if (mask != null)
        {
            // When masked, alpha is 0.6156. Otherwise it is 0.01, so the layer stays active but
            // nearly invisible. Existing mask holders are cleared either way.
            mask.SetMaskedMainAlpha(isMask ? 0.6156f : 0.01f);
        }
        MaskLayer.SetActive(true);
        MaskLayer.GetComponent<TutorMaskHelper>().ClearMaskHolder();
    }

    public void SetMaskSize(int type)
    {
        // Only type 2 moves the mask to _maskPosY. Other types leave its position unchanged.
        if (type == 2)
        {
            MaskLayer.GetComponent<RectTransform>().localPosition = new Vector3(0, _maskPosY, 0);
        }
    }

    public void SetContent(string str)
    {
        // Without an active NPC view, the key is dropped.
        if (_currActiveNPCView != null)
        {
            _currActiveNPCView.text.langKey = str;
            _currActiveNPCView.text.Refresh();
        }
        return;
    }

    public void SetTitle(string str)
    {
        TitleObject.langKey = str;
        TitleObject.Refresh();
    }

    public void SetContinueVis(bool isVis)
    {
        _continueText.gameObject.SetActive(isVis);
        if (isVis)
        {
            // Stopping old actions first keeps repeated calls from stacking fades. The text then
            // fades in from zero over SHOW_HAND_TIME after a 0.8 s delay.
            _continueText.StopAllActions();
            _continueText.setTextOpacity(0);
            _continueText.RunActions(new MTDelayTime(0.8f), new MTFontFadeTo(SHOW_HAND_TIME, 1));
        }
    }

    public void SetContinuePos(int posX, int posY)
    {
        RectTransform trans = _continueText.rectTransform;
        float height = Camera.main.GetComponent<CameraAdapter>().designHeight;
        // Offsets are percentages of the design size. x is added to the current x, so repeated
        // calls accumulate, while y is measured from BottomPanel's y. For example, posY 10 with a
        // design height of 1280 places the text 128 above the panel.
        float y = height * (posY / 100f);
        float width = Camera.main.GetComponent<CameraAdapter>().designWidth;
        float x = width * (posX / 100f);
        trans.localPosition = new Vector3(trans.localPosition.x + x, BottomPanel.gameObject.transform.localPosition.y + y, trans.localPosition.z);
    }

    public void SetBottomPanelPos(int posId, float posOffset = 0)
    {
        //in editor, action cache. so stop old list
        var panel = BottomPanel.GetComponent<PopupPanel>();
        if (panel != null)
            panel.StopAnim();

        RectTransform trans = BottomPanel.transform as RectTransform;

        Vector2 originalPos = trans.anchoredPosition;
        // posId 0 hides the panel, 1 docks it to the top, 2 docks it to the bottom, and 10 picks a
        // side from the sign of posOffset. Every other id, including 3, centres it.
        if (posId == 0)
        {
            BottomPanel.SetActive(false);
        }
        else
        {
            BottomPanel.SetActive(true);
        }

        float height = Camera.main.GetComponent<CameraAdapter>().designHeight;
        int dirID = 0;
        bool useCustomPos = false;
        float customPos = 0;
        if (posId == 1)
        {
            dirID = 1;
        }
        else if (posId == 2)
        {
            dirID = -1;
        }
        else if (posId == 3)
        {
        }
        else if (posId == 10)
        {
            // A positive offset docks the panel to the bottom and, when the layer has a MaxY, sets
            // world y to MaxY*1.14+0.5; for example, MaxY 2 gives 2.78. A negative offset mirrors
            // this with MinY. The MinValue and MaxValue checks treat those sentinels as no bound.
            if (posOffset > 0)
            {
                dirID = -1;
                var maxY = _layer.MaxY;
                if (maxY > float.MinValue)
                {
                    useCustomPos = true;
                    customPos = maxY * 1.14f + 0.5f;
                }
            }
            else if (posOffset < 0)
            {
                dirID = 1;
                var minY = _layer.MinY;
                if (minY < float.MaxValue)
                {
                    useCustomPos = true;
                    customPos = minY * 1.14f - 0.5f;
                }
            }
        }

        if (dirID > 0)
        {
            trans.anchorMin = new Vector2(0, 1);
            trans.anchorMax = new Vector2(1, 1);
            trans.pivot = new Vector2(0.5f, 1);
            trans.anchoredPosition = new Vector2(originalPos.x, UP_OFFSET_Y);

            BoxCollider2D bc = trans.gameObject.GetComponent<BoxCollider2D>();
            if (bc != null)
            {
                // The pivot sits on the top edge, so the collider moves down by half the panel
                // height to stay centred on it.
                bc.offset = new Vector2(0, -trans.sizeDelta.y / 2);
            }
        }
        else if (dirID < 0)
        {
            trans.anchorMin = new Vector2(0, 0);
            trans.anchorMax = new Vector2(1, 0);
            trans.pivot = new Vector2(0.5f, 0);
            trans.anchoredPosition = new Vector2(originalPos.x, DOWN_OFFSET_Y);

            BoxCollider2D bc = trans.gameObject.GetComponent<BoxCollider2D>();
            if (bc != null)
            {
                bc.offset = new Vector2(0, trans.sizeDelta.y / 2);
            }
        }
        else
        {
            trans.anchorMin = new Vector2(0, 0.5f);
            trans.anchorMax = new Vector2(1, 0.5f);
            trans.pivot = new Vector2(0.5f, 0.5f);
            trans.anchoredPosition = new Vector2(originalPos.x, 0);

            BoxCollider2D bc = trans.gameObject.GetComponent<BoxCollider2D>();
            if (bc != null)
            {
                bc.offset = new Vector2(0, 0 );
            }
        }

        if (useCustomPos)
        {
            var pos = trans.position;
            trans.position = new Vector3(pos.x, customPos, pos.z);
        }

        // The percentage shift applies after any custom world y. For example, posOffset 10 with a
        // design height of 1280 adds 128.
        if (posOffset != 0)
        {
            Vector2 v2 = trans.anchoredPosition;
            trans.anchoredPosition = new Vector2(v2.x, v2.y + height * (posOffset / 100f));
        }

        // Only an active panel with a PopupPanel replays its slide-in from the new position. The
        // handler is removed before it is added, so it stays registered once.
        if (BottomPanel.activeSelf && panel != null)
        {
            panel.UpdateOriginalPos();

            PopupPanelAnimInfo showPopupInfo = new PopupPanelAnimInfo();
            showPopupInfo.trackV1 = PopupPanelType.TutoBtn_Bottom_Panel;
            showPopupInfo.wayType = PopupPanelWayType.SLIDE_LEFT;

            panel.ShowPopupPanel(showPopupInfo);

            panel.OnShowDone -= this.OnButoBtnShow;
            panel.OnShowDone += this.OnButoBtnShow;
        }
    }

    public void SetArrowDir(int dirID, int type = 0)
    {
        // dirID 0 hides the arrow and stops its bob animation.
        if (dirID == 0)
        {
            Arrow.SetActive(false);

            var arrowIcon = Arrow.transform.GetChild(0);
            arrowIcon.gameObject.StopAllActions();
            return;
        }

        Arrow.SetActive(true);
        var icon = Arrow.transform.GetChild(0);
        RectTransform iconTrans = icon as RectTransform;
        // The base offset depends on what the mask helper leaves unmasked: 250 for targets, 120
        // for moves and 110 otherwise.
        iconTrans.localPosition = new Vector3(0, 110, 0);
        TutorMaskHelper th = (TutorMaskHelper)MaskLayer.GetComponent<TutorMaskHelper>();
        if (th != null)
        {
            switch (th.unmaskedObj)
            {
                case TOTUR_UNMASKED_OBJECT.Targets:
                {
                    iconTrans.localPosition = new Vector3(0, 250, 0);
                }
                    break;
                case TOTUR_UNMASKED_OBJECT.Moves:
                {
                    iconTrans.localPosition = new Vector3(0, 120, 0);
                }
                    break;
            }
        }


        // Old actions are stopped first so repeated calls do not stack loops. The icon then bobs
        // 20 units up and back down forever.
        icon.gameObject.StopAllActions ();
        MTMoveBy moveby1 = new MTMoveBy (SHOW_HAND_TIME, new Vector3 (0, 20, 0));
        MTMoveBy moveby2 = new MTMoveBy (HIDE_HAND_TIME, new Vector3 (0, -20, 0));
        MTSequence seq = new MTSequence (moveby1, moveby2);
        MTRepeatForever rep = new MTRepeatForever (seq);
        icon.gameObject.RunAction (rep);

        // dirID 1 resets the rotation to zero; 2, 3 and 4 rotate the arrow -90, 180 and
        // 90 degrees.
        if (dirID == 1)
        {
            Arrow.transform.eulerAngles = new Vector3(0, 0, 0);
        }
        else if (dirID == 2)
        {
            Arrow.transform.eulerAngles = new Vector3(0, 0, -90);
         }
        else if (dirID == 3)
        {
            Arrow.transform.eulerAngles = new Vector3(0, 0, 180);
        }
        else if (dirID == 4)
        {
            Arrow.transform.eulerAngles = new Vector3(0, 0, 90);
        }

        switch (type)
        {
            case 1:
            {
            }
                break;
            default:
            {
            }
                break;
        }
    }


    public void SetNpcWithId(int id)
    {
        // Ids are 1-based, so id 1 shows npcViews[0] and hides every other view. An id of 0 or one
        // past the end hides all views and clears the active one.
        id--;
        _npcId = id;
        _currActiveNPCView = null;
        for (int i = 0; i < npcViews.Length; i++)
        {
            if (id == i)
            {
                _currActiveNPCView = npcViews[i];
                npcViews[i].SetActive(true);
            }
            else
            {
                npcViews[i].SetActive(false);
            }
        }
    }

    public void ShowCenterPanel(bool isShow)
    {
        CenterPanel.SetActive(isShow);
        if (isShow)
        {
            var panel = CenterPanel.GetComponent<PopupPanel>();
            if (panel != null)
            {
                PopupPanelAnimInfo showPopupInfo = new PopupPanelAnimInfo();
                showPopupInfo.trackV1 = PopupPanelType.TutoBtn_Center_Panel;
                showPopupInfo.wayType = PopupPanelWayType.SLIDE_DOWN;

                // The handler is subscribed before the slide-down starts, so its completion
                // reaches the layer.
                panel.OnShowDone -= this.OnButoBtnShow;
                panel.OnShowDone += this.OnButoBtnShow;

                panel.ShowPopupPanel(showPopupInfo);
            }
        }
    }

    public void ShowBottomPanel(bool isShow)
    {
        BottomPanel.SetActive(isShow);
    }

    public void OnButoBtnShow()
    {
        _layer.OnButoBtnShow();

    }

    void OnMouseDown()
    {
    }

    void OnPressDown(GameObject go)
    {
        // Only clicks on this object itself reach touchDown.
        if (go == this.gameObject)
        {
			if(this.touchDown != null)
				this.touchDown();
        }
    }

    void OnBottomPanelClick(GameObject go)
    {
        if (go == this.BottomPanel)
        {
			if(this.onBottomPanelClick != null)
			{
				this.onBottomPanelClick();
                // The handler is cleared after one click, so a new one must be assigned for the
                // next bottom panel click.
                this.onBottomPanelClick = null;
			}
        }
    }

    public void SetTutorImage(string tutorName)
    {
        Sprite sprite = AssetUtility.CreateTutorImage(tutorName);
        // The current sprite is kept when no sprite is created or no SourceImge is set.
        if (sprite != null && SourceImge != null)
        {
            SourceImge.GetComponent<Image>().sprite = sprite;
        }
    }

    public void SetHandVis(bool isVis)
    {
        Hand.SetActive(isVis);
        if (!isVis)
        {
            // Hiding also stops the looping hand animation so it does not keep running while
            // inactive.
            Hand.StopAllActions();
        }
    }

    public void StartHandMove(Vector3 startPos, Vector3 endPos)
    {

        // Both points keep the hand's current z, so only x and y come from the arguments.
        Vector3 pos = new Vector3(startPos.x, startPos.y, Hand.transform.position.z);
        Vector3 pos2 = new Vector3(endPos.x, endPos.y, Hand.transform.position.z);
        Hand.transform.position = pos;
        // The hand starts fully transparent, so it stays unseen until the first fade-in.
        Hand.setOpacity(0);

        MTScaleTo biggerScale = new MTScaleTo(0, BIGGER_SCALE);
        MTFadeTo fade2 = new MTFadeTo(SHOW_HAND_TIME, 1);
        MTScaleTo showScale = new MTScaleTo(SHOW_HAND_TIME, BACK_SCALE);
        MTSpawn showSpawn = new MTSpawn(fade2, showScale);
        MTMoveTo moveTo = new MTMoveTo(MOVE_TIME, pos2, true);
        MTEaseInOut ease = new MTEaseInOut(moveTo, 3.0f);

        MTFadeOut fadeOut = new MTFadeOut(HIDE_HAND_TIME);
        MTScaleTo hideScale = new MTScaleTo(HIDE_HAND_TIME, BIGGER_SCALE);
        MTMoveBy endMoveBy = new MTMoveBy(HIDE_HAND_TIME, new Vector3(50, -50, 0));
        MTSpawn hideSpawn = new MTSpawn(fadeOut, hideScale, endMoveBy);
        MTPlace place = new MTPlace(pos, true);
        MTDelayTime delay = new MTDelayTime(SHOW_HAND_TIME);
        // The hand snaps to scale 100, then fades in while shrinking to 72 over 0.4 s and waits
        // 0.2 s. It eases to the end in 0.7 s, waits 0.05 s, then fades out while growing and
        // drifting (50, -50) over 0.6 s. It then jumps back to the start and waits 0.4 s, so each
        // cycle lasts 2.35 s.
        MTSequence seq = new MTSequence(biggerScale, showSpawn, new MTDelayTime(STAY_TIME), ease, new MTDelayTime(STAY_2_TIME), hideSpawn, place, delay);

        MTRepeatForever rep = new MTRepeatForever(seq);

        Hand.StopAllActions();
        Hand.RunAction(rep);
    }
}
