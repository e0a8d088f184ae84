using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// Shows one tutorial step (a tutoConf row) in the tutorial overlay (tutoBtn, from the Resources
/// prefab "Tutorial/tutoBtn"): the NPC with its text, the title, the picture, the panels, the
/// dimming with the step's objects lifted above it, the arrow on the first of them, the hand
/// swapping the step's control cells, and the taps that end the step. MinY and MaxY are the
/// lowest and highest rows of the step's highlighted cells.
/// </summary>
public class TutorLayer : MonoBehaviour
{
    private const string VIEW_PATH = "Tutorial/tutoBtn";

    private MTJSONObject _conf;
    private tutoBtn _view;
    private float _minY = float.MaxValue;
    private float _maxY = float.MinValue;
    private float _touchTime;

    public float MinY
    {
        get { return _minY; }
    }

    public float MaxY
    {
        get { return _maxY; }
    }

    public void Show(MTJSONObject conf, TutorObj objects)
    {
        _conf = conf;
        List<GridPosition> highlights = TutorManager.Cells(conf, KeytutoConfEnum.hightCells);
        for (int i = 0; i < highlights.Count; i++)
        {
            _minY = Mathf.Min(_minY, highlights[i].row);
            _maxY = Mathf.Max(_maxY, highlights[i].row);
        }
        _touchTime = Time.time + conf.GetFloat(KeytutoConfEnum.touchDelay.ToString());

        GameObject viewObj = AssetUtility.InstantiatePrefab(VIEW_PATH, false);
        if (viewObj == null)
        {
            MTDebug.LogError("TutorLayer::Show: no tutorial view " + VIEW_PATH);
            return;
        }
        transform.AddChild(viewObj.transform, false);
        _view = viewObj.GetComponent<tutoBtn>();
        _view.InitLayer(this);
        _view.touchDown = OnTouchDown;
        _view.onBottomPanelClick = OnBottomPanelClick;

        _view.SetMakeVis(TutorManager.Int(conf, KeytutoConfEnum.isMask) == 1);
        _view.SetMaskSize(TutorManager.Int(conf, KeytutoConfEnum.tutoType));
        Transform pointed = null;
        MTJSONObject names = conf[KeytutoConfEnum.gameObjNames.ToString()];
        TutorMaskHelper mask = _view.MaskLayer.GetComponent<TutorMaskHelper>();
        for (int i = 0; names != null && i < names.count; i++)
        {
            GameObject obj = objects.GetObject(names[i].s);
            if (obj == null)
            {
                continue;
            }
            if (pointed == null)
            {
                pointed = obj.transform;
            }
            mask.Unmask(obj, names[i].s == "target" ? TOTUR_UNMASKED_OBJECT.Targets : names[i].s == "moves" ? TOTUR_UNMASKED_OBJECT.Moves : TOTUR_UNMASKED_OBJECT.Other);
        }

        _view.SetNpcWithId(TutorManager.Int(conf, KeytutoConfEnum.npc));
        _view.SetTitle(TutorManager.Str(conf, KeytutoConfEnum.title));
        _view.SetContent(TutorManager.Str(conf, KeytutoConfEnum.desc));
        string img = TutorManager.Str(conf, KeytutoConfEnum.img);
        if (!string.IsNullOrEmpty(img))
        {
            _view.SetTutorImage(img);
        }
        _view.ShowCenterPanel(TutorManager.Int(conf, KeytutoConfEnum.showCenterBox) == 1);
        _view.SetBottomPanelPos(TutorManager.Int(conf, KeytutoConfEnum.introPos), conf.GetFloat(KeytutoConfEnum.introOffest.ToString()));
        _view.SetArrowDir(TutorManager.Int(conf, KeytutoConfEnum.arrowDir));
        if (pointed != null)
        {
            _view.Arrow.transform.position = pointed.position;
        }
        _view.SetContinueVis(TutorManager.Int(conf, KeytutoConfEnum.showContinue) == 1);
        MTJSONObject continuePos = conf[KeytutoConfEnum.continuePos.ToString()];
        if (continuePos != null && continuePos.count == 2)
        {
            _view.SetContinuePos(continuePos[0].i, continuePos[1].i);
        }
        _view.SetHandVis(false);
    }

    /// <summary>
    /// Once the text panel is in, the hand shows the swap of the step's first two control cells.
    /// </summary>
    public void OnButoBtnShow()
    {
        List<GridPosition> cells = TutorManager.Cells(_conf, KeytutoConfEnum.ctrlCells);
        if (cells.Count < 2 || LevelController.Current == null)
        {
            return;
        }
        Transform grid = LevelController.Current.currGridView.transform;
        _view.SetHandVis(true);
        _view.StartHandMove(grid.TransformPoint(new Vector3(cells[0].col, cells[0].row, 0)), grid.TransformPoint(new Vector3(cells[1].col, cells[1].row, 0)));
    }

    private void OnTouchDown()
    {
        if (Time.time >= _touchTime && TutorManager.Int(_conf, KeytutoConfEnum.showContinue) == 1)
        {
            TutorManager.Instance.TutoDone();
        }
    }

    private void OnBottomPanelClick()
    {
        if (Time.time >= _touchTime && TutorManager.Int(_conf, KeytutoConfEnum.showContinuebtn) == 1)
        {
            TutorManager.Instance.TutoDone();
        }
    }

    private void OnDestroy()
    {
        if (_view != null)
        {
            _view.MaskLayer.GetComponent<TutorMaskHelper>().ClearMaskHolder();
        }
    }
}
