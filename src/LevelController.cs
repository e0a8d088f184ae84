/*
 * Runs one match-three level scene in Unity: it builds the level model and engine, creates a view
 * for each grid, turns touches into cell swaps, and answers engine round changes with hints,
 * shuffles, extra-move offers, the post-win bonus phase or the end of the level. Awake loads data
 * and views in a fixed order, Start wires tutorial objects and the requirement preview, and
 * LevelDoStart, after an optional camera preview, moves play to Playing. A swap runs DoSwap and
 * then, after a short delay, OnSwapDone, which either commits it through the engine and spends a
 * move or animates the pieces back. OnEngineStateChange decides what follows each round. Current
 * reaches the live instance, and a group of static flags lets a cheat-driven simulation play the
 * level by itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;

/// <summary>
/// Awake stores this instance in the static current and OnDestroy clears it, so Current is null
/// before the scene loads and after it unloads; static callers such as StopHint check for that.
/// </summary>
public class LevelController : MonoBehaviour {
    /// <summary>
    /// Backing field for Current; it holds at most one controller, the most recently awoken one.
    /// </summary>
    private static LevelController current;
    public static LevelController Current { get { return current; } }

    /// <summary>
    /// Scene references assigned in the Inspector; Awake uses gridMask, gridCamera and gridsHolder
    /// without checks, while bottomBar is checked for null before use.
    /// </summary>
    public Transform bgHolder;
    public Transform board;
    public GridMask gridMask;
    public GridBorder gridBorder;
    public Transform gridsHolder;
    public GridCamera gridCamera;

    public LevelTopBar topBar;
    public LevelBottomBar bottomBar;
    public SettingsBar settingBar;
    public AlternateFlyMobPlatform alternateFlyMobPlatform;

    private CameraAdapter _cameraAdapter;
    /// <summary>
    /// Difference between the design height and the real camera height in pixels; with a design
    /// height of 1280, a camera height of 10 units and 100 pixels per unit it is 1280 - 1000 = 280.
    /// </summary>
    private float _uiYOffset;

    private Engine _engine;
    private LevelConfig _conf;
    private LevelModel _level;
    /// <summary>
    /// Grid views keyed by GridModel.id; InitGrids fills one entry per grid in the level model, and
    /// currGridView looks up the entry for level.currentGrid.
    /// </summary>
    private Dictionary<int, Grid> _grids;
    private LevelPlayStep _levelPlayStep;

    public LevelPlayStep PlayStep
    {
        get { return _levelPlayStep; }
        private set { _levelPlayStep = value; }
    }

    /// <summary>
    /// Pair currently shown as a swap hint; while it is set, CheckSwapHint does not pick a new one,
    /// and HideSwapHintAim uses it to find which views to restore.
    /// </summary>
    private SwapablePair _swapHintPair;
    /// <summary>
    /// Running hint coroutine, kept so StopSwapHint can stop exactly this instance before a new one
    /// starts.
    /// </summary>
    private IEnumerator _swapHintCoroutine;

    private LevelModeInfo _modeInfo;
    public LevelModeInfo mode { get { return _modeInfo; } }

    private GameObject _selectAnim;

    /// <summary>
    /// The cell the player selected first; touch handlers set it, and DoSwap and OnSwapDone clear
    /// it once a swap ends or is refused.
    /// </summary>
    private CellModel _swapActiveCell;
    /// <summary>
    /// The neighbour the active cell is swapped with; a non-null value makes OnTouchEnded swap
    /// instead of showing the selection marker.
    /// </summary>
    private CellModel _swapPassiveCell;

    /// <summary>
    /// Result of Engine.TrySwapping for the swap in progress; null means the swap is animated out
    /// and back, non-null means OnSwapDone commits it.
    /// </summary>
    private SwapablePair _currPair;
    /// <summary>
    /// True from DoSwap until OnSwapDone finishes; isMoveAble reads it so no second swap starts
    /// while pieces are moving.
    /// </summary>
    private bool _isSwapping;
    private Vector2 _swapDirection;

    /// <summary>
    /// Guards AddLevelPlayCount so the stored play count rises at most once per loaded level,
    /// whether through the first spent move, a win or a failure.
    /// </summary>
    private bool _isPlayCountAdded;

    /// <summary>
    /// Non-null while a shuffle animation runs; isMoveAble returns false until OnShuffleFinished
    /// clears it.
    /// </summary>
    private ShuffleCmd _shuffleCmd; 

    private GameObject _comboAnim;

    /// <summary>
    /// Time of the previous touch-down, read by OnTouchBegan to detect a second tap on the same
    /// cell within one second.
    /// </summary>
    private float _clickTime;

    private ElemMoveSpeedController _elemMoveSpeedController;
    public ElemMoveSpeedController elemMoveSpeedController
    {
        get { return _elemMoveSpeedController; }
    }

    /// <summary>
    /// Elements waiting to be placed on the board, filled by GiveAddFiveAwards and drained by
    /// AddElementFromBufferToBoard; created lazily on first add.
    /// </summary>
    private List<ElementModel> _elementBuffer;

    public LevelConfig conf { get { return _conf; } }
    public LevelModel level { get { return _level; } }
    /// <summary>
    /// Throws KeyNotFoundException if the current grid's id has no view, so it is only usable after
    /// InitGrids has run in Awake.
    /// </summary>
    public Grid currGridView { get { return _grids[level.currentGrid.id]; } }

    public float boardScale { get { return _boardScale; } }
    public CameraAdapter cameraAdapter {
        get { return _cameraAdapter; }
    }
    public float uiYOffset { 
        get { return _uiYOffset; }
    }

    private bool _isShowTutor;
    public bool IsShowTutor
    {
        get { return _isShowTutor; }
        set { _isShowTutor = value; }
    }

    /// <summary>
    /// Static, so the same difficulty controller and its state outlive each level scene and serve
    /// every LevelController instance.
    /// </summary>
    private static DiffController s_diffCtrler = new DiffController();
    public static DiffController diffCtrler {
        get { return s_diffCtrler; }
    }

    /// <summary>
    /// Set after each ended round from TutorManager.CheckActive; while true the round-end path
    /// skips start props, buffered elements and guides.
    /// </summary>
    [HideInInspector]
    public bool inTutor = false;
    private bool _canUsePropWhenShowTutor = false;
    public bool CanUsePropWhenShowTutor
    {
        get { return _canUsePropWhenShowTutor; }
        set { _canUsePropWhenShowTutor = value; }
    }
    /// <summary>
    /// While true, swaps by drag or release and bomb triggering by double tap are refused, leaving
    /// only prop use available to the player.
    /// </summary>
    [HideInInspector]
    public bool MustUsePropWhenShowTutor = false;

    /// <summary>
    /// Counter kept by outside callers; any value above zero blocks the long-press enlargement in
    /// OnLongPressed.
    /// </summary>
    private int _tutorReferenceCount;
    /// <summary>
    /// Static counter reset to zero in Start and in OnDestroy, so each level begins its in-level
    /// tutorial count from zero.
    /// </summary>
    public static int _inLvTutorIndex = 0;
    public int TutorReferenceCount
    {
        get { return _tutorReferenceCount; }
        set { _tutorReferenceCount = value; }
    }

    /// <summary>
    /// Absolute time, in the Time.time clock, before which the congratulation tip may not appear.
    /// </summary>
    private float _jammingTimeDelay;

    /// <summary>
    /// Seconds accumulated by Update since Awake, exposed read-only through TimeCount.
    /// </summary>
    private float _timeCount;
    public float jammingTimeDelay
    {
        // The setter takes a duration from now and keeps the later of the new and old deadlines;
        // at Time.time 10, setting 0.3 gives 10.3, and setting 1.633 at 10.1 then raises it to
        // 11.733, while a shorter later value never lowers it.
        set
        {
            _jammingTimeDelay = Mathf.Max(value + Time.time, _jammingTimeDelay);
        }
        get
        {
            return _jammingTimeDelay;
        }
    }

    public float TimeCount
    {
        get { return _timeCount; }
    }

    /// <summary>
    /// Z step per UpView count; each count adds -1 to a view's z, which UpView uses to draw a moved
    /// or hinted piece in front of its neighbours.
    /// </summary>
    private float _gridHolderZInterval = -1f;

    /// <summary>
    /// Adds count times the z step to the view's current local z; count 1 on a view at z 0 moves it
    /// to z -1, and ResetItemZOrder on the grid view is what puts it back.
    /// </summary>
    public void UpView(Transform view, int count)
    {
        TransformUtil.SetPositionZ(view, _gridHolderZInterval * count + view.localPosition.z, true);
    }

    public float GridZInterval
    {
        // The z step scaled down by 100000, so with the step at -1 it returns -0.00001.
        get { return _gridHolderZInterval / 100000f; }
    }

    /// <summary>
    /// Write-only; the value is read by MeetGameOverCondition, where anything other than None ends
    /// the level, and OnConfirmAddFive resets it.
    /// </summary>
    public LevelFailReason LevelFailState
    {
        set { _levelFailed = value; }
    }

    /// <summary>
    /// Per-level log record, created in InitLevelData and filled during play and by
    /// UpdateLevelLogInfo before it is sent to the tracker.
    /// </summary>
    public LevelLog levelLog;
    /// <summary>
    /// Scene time at which the last play-time slice began; UpdateLevelLogInfo adds the time since
    /// then to the level status and restarts the slice.
    /// </summary>
    private long _levelPlayTimeCount;

    /// <summary>
    /// Element enlarged by a long press, with its scale and position before enlargement, so
    /// OnTouchMoved and OnTouchEnded can restore it.
    /// </summary>
    private Element _enlargedElement;
    private Vector3 _enlargedElementOrigScale = new Vector3(1, 1, 1);
    private Vector3 _enlargedElementOrigPosition = new Vector3(0,0,0);
    private float _enlargeOffZ = 2;

    /// <summary>
    /// Reason the level is failing, None while play may go on.
    /// </summary>
    private LevelFailReason _levelFailed;

    private const string TUTOR_LEVEL_NAME = "level";
    /// <summary>
    /// Seconds between the final bonus round and the reward panel in EndAWinningGame.
    /// </summary>
    private const float DEFAULT_SHOW_UIREWARD_DELAY = 2.3f;

    /// <summary>
    /// False for a short time after BlockBackBtn; IsOperableBasically and CheckQuitLevel both
    /// require it, so input and quitting wait for it.
    /// </summary>
    private bool _isDelayDone;

    /// <summary>
    /// Setup order matters: the level model must exist before the mode, engine and views are built,
    /// and InitLevelView sets the board scale that gridCamera.Init reads afterwards.
    /// </summary>
    private void Awake()
    {
        current = this;
        _timeCount = 0;
        _levelPlayTimeCount = GameManager.Instance.CurrSceneTimeCount;
        _cameraAdapter = Camera.main.GetComponent<CameraAdapter>();
        // Computed before any view is built so later layout code can read uiYOffset.
        _uiYOffset = _cameraAdapter.designHeight - _cameraAdapter.cameraSize.height * _cameraAdapter.pixelsPerUnit;
        PopupPanelManager.Current.Reset();
        // Resets the tutorial counter for the scene before the level starts registering tutorial
        // objects.
        TutorManager.CurrentSceneTutor = 0;
        // Puts the mask at the local origin before gridMask.Init runs below.
        gridMask.transform.localPosition = new Vector3(0,0,0);
        // Loads the config and builds the LevelModel; if the config is missing it disables the
        // component and returns without creating the model.
        InitLevelData();
        InitLevelMode();
        InitEngine();
        InitLevelView();
        // Needs the current grid and the board scale, both set by the preceding initialisation
        // steps.
        gridCamera.Init(level.currentGrid, boardScale);  
        gridMask.Init(); 
        if (bottomBar != null)
        {
            bottomBar.Init();
        }
        // Keeps input and quitting blocked for the default half second after load.
        BlockBackBtn();
        InitItween();  
        // Keeps levelLog.currMoves in step with the level's remaining moves; OnDestroy unbinds the
        // same handler.
        ModelBinder.BindProp(ModelPropKey.LevelMoves.ToString(), OnMoveChanged);
        _elemMoveSpeedController = new ElemMoveSpeedController();
    }

    /// <summary>
    /// Runs after every Awake in the scene, so UIManager, LevelTopBar.Current and the other
    /// singletons it uses are ready here.
    /// </summary>
    private void Start()
    {
        Singleton<UIManager>.Instance.CreateUIHierarchy();
        _inLvTutorIndex = 0;
        // Hands the engine the same current grid that the camera, active range and target finders
        // are built on.
        _engine.grid = _level.currentGrid;
        GridCamera.current.LookAtGridInitPoint(_level.currentGrid);
        // Sets the grid's active range from the camera viewport before target finders are built,
        // since they work on the visible part of the grid.
        RefreshActiveRange();
        InitRequirePreview();
        _engine.InitAllTargetFinders();  
        Tracker.Instance.TrackLevelStart(_modeInfo, _level.seedId);
        // Registers top bar and bottom bar objects under fixed keys so tutorials can point at the
        // move counter, target panel and spoon prop.
        TutorObj tutor = new TutorObj(TUTOR_LEVEL_NAME);
        Singleton<TutorManager>.Instance.Register(TUTOR_LEVEL_NAME, tutor);
        GameObject moveObj = LevelTopBar.Current.GetMoveTextObj();
        GameObject targetObj = LevelTopBar.Current.GetTargetObj();
        tutor.AddObject("moves", moveObj);
        tutor.AddObject("target", targetObj); 
        // The bottom bar is optional; when it is absent the spoon object is not registered.
        if (LevelBottomBar.Current != null)
        {
            GameObject spoonObj = LevelBottomBar.Current.GetItem(PropsType.Spoon);
            tutor.AddObject("propSpoon", spoonObj);
        }
        // In the Start step OnEngineStateChange passes false as the second argument of
        // SetupGenerators; DoStart moves on to Playing.
        PlayStep = LevelPlayStep.Start;
        GamePlayTracker.Instance.StartTrackGamePlay();
        // The combo animation object is created once and reused by ShowCombAnim, which activates
        // and deactivates it per combo.
        if (_comboAnim == null)
        {
            _comboAnim = AssetUtility.CreateComboAnim();
            _comboAnim.SetActive(false);
        }
        
    }

    /// <summary>
    /// If the grid has a preview camera sequence, play starts only when that sequence completes;
    /// otherwise DoStart runs at once.
    /// </summary>
    public void LevelDoStart()
    {
        RegistCameraMove();
        if (_level.currentGrid.cameraInfo.HasPreview)
        {
            // This handler removes itself on its first call, so the start runs only once even
            // though later camera moves raise the same event.
            GridCamera.current.MoveCompleteEvent += DoStartAfterCameraSequenceOver;
            GridCamera.current.LookAtSequenceExceptFirst(_level.currentGrid.cameraInfo.cameraSequenceLevelBegin);
        }
        else
        {
            StartCoroutine(DoStart());
        }
    }

    /// <summary>
    /// Guides resume only if the caller asks for it, the engine round is over, no further round-end
    /// tutorial is pending and no start props were placed.
    /// </summary>
    public void OnTutorFinished(bool startGuide)
    {
        bool roundEnd = _engine.state == EngineState.RoundEnded;
        bool hasNextTutor = Singleton<TutorManager>.Instance.CheckHasNextTutorial((int)TutorTriggerMode.OnRoundEnd,level.id);
        // UseStartProps is called for its side effect: when it places props it returns true, the
        // board becomes unstable and guides wait for the next round.
        if (startGuide && roundEnd && !hasNextTutor && !UseStartProps())
        {
            StartGuideActions();
        }
    }

    /// <summary>
    /// Subscribes to the camera's move events; each call adds the handlers again, so calling it
    /// twice would make every handler run twice per event.
    /// </summary>
    public void RegistCameraMove()
    {
        GridCamera.current.MoveStartEvent += OnCameraMoveBegin;
        GridCamera.current.MovingEvent += OnCameraMove;
        GridCamera.current.MoveCompleteEvent += OnCameraMoveDone;
    }

    /// <summary>
    /// Before the camera moves, the current active range is saved for DeleteBubbleMoveOutScreen,
    /// every item is masked and nozzles and guides are hidden.
    /// </summary>
    private void OnCameraMoveBegin(Vector3 position)
    {
        _engine.OnCameraMoveBegan();
        activeRangeBeforeCameraMove = _level.currentGrid.activeRange;
        MaskUnMaskedItems();
        HideAllNozzles();
        StopGuideActions();
    }

    /// <summary>
    /// Keeps the active range and visibility rectangle following the camera on every movement step.
    /// </summary>
    private void OnCameraMove(Vector3 position)
    {
        RefreshActiveRange();
    }

    /// <summary>
    /// After the move, the range is refreshed first because unmasking, bubble removal and nozzle
    /// visibility all depend on the new active range.
    /// </summary>
    private void OnCameraMoveDone(Vector3 position)
    {
        RefreshActiveRange();
        UnMaskItemsMaskedWhenCameraMove();
        DeleteBubbleMoveOutScreen();
        level.currentGrid.OnCameraMoveFinished();
        ShowActiveNozzles();
        // Scroll-type cameras do not restart guides here.
        if (!_level.currentGrid.cameraInfo.IsScrollType)
        {
            StartGuideActions();
        }
    }

    /// <summary>
    /// Derives the active range as the intersection of the camera viewport and the grid range, then
    /// a padded rectangle used for border checks.
    /// </summary>
    private void RefreshActiveRange()
    {
        GridPosition start = GridCamera.current.viewport.start;
        GridPosition end = GridCamera.current.viewport.end;
        // Built from the viewport start cell with row and column spans equal to end minus start.
        GridRange viewRange = new GridRange(start.row, start.col, end.row-start.row, end.col-start.col);
        // Limits the range to cells that exist in the grid, so a viewport extending past the board
        // edge does not produce out-of-grid active cells.
        GridRange intersectionRange = Current.level.currentGrid.range.intersection(viewRange);
        _level.currentGrid.activeRange = intersectionRange;
        // Here only for Border Check, we have the extra plus one element visibilityRang
        {
            // With minCol 0, minRow 0, spans of 9 and scale 1, the rectangle starts at (-1 + eps,
            // -3 + eps) and is 10 - 2eps wide and high; eps shrinks it slightly on each side.
            float yOffsetFix = -2;
            float eps = 1e-05f;
            visibilityRange = new Rect((intersectionRange.minCol - 1) * boardScale + eps, (intersectionRange.minRow - 1) * boardScale + yOffsetFix + eps,
                                                    (intersectionRange.colSpan+1) * boardScale - eps * 2, (intersectionRange.rowSpan+1) * boardScale- eps * 2);
        }
    }

    /// <summary>
    /// Padded world-space rectangle of the visible board, set by RefreshActiveRange and drawn by
    /// OnDrawGizmos.
    /// </summary>
    public Rect visibilityRange = new Rect(Vector2.zero, Vector2.zero);
    /// <summary>
    /// Active range saved when a camera move begins and compared with the new range when the move
    /// ends.
    /// </summary>
    public GridRange activeRangeBeforeCameraMove;

    // 根据当前可见范围删掉过界的泡泡
    private void DeleteBubbleMoveOutScreen()
    {
        // Does nothing until the level-begin camera sequence has finished, so preview movements
        // never remove bubbles.
        if (!gridCamera.isLevelBeginSequenceOver)
        {
            return;
        }
        // No change in the active range means no cell can have left the screen.
        if (activeRangeBeforeCameraMove == _level.currentGrid.activeRange)
        {
            return;
        }
        // Walks only the cells that were active before the move; those that are no longer active
        // and hold a bubble obstacle lose it.
        for (int i = activeRangeBeforeCameraMove.minRow; i <= activeRangeBeforeCameraMove.maxRow; i++)
        {
            for (int j = activeRangeBeforeCameraMove.minCol; j <= activeRangeBeforeCameraMove.maxCol; j++)
            {
                if (!_level.currentGrid.IsActiveCell(i, j))
                {
                    CellModel cell = _level.currentGrid.GetCellAt(i, j);
                    if (cell != null && cell.HasObstacle() && cell.obstacle.type == ObstacleType.Bubble)
                    {
                        ObstacleModel obsModel = cell.obstacle;
                        // The obstacle's hp is zeroed and it is removed from the cell before its
                        // view is destroyed.
                        obsModel.hp = 0;
                        cell.RemoveObstacle();
                        currGridView.DestroyItem(currGridView.GetObstacle(obsModel), true);
                    }
                }
            }
        }
    }

    private float _boardInitY;

    private DirectionGuide _dirGuide;

    /// <summary>
    /// Number of swaps made by the simulation, incremented by DoSimSwap.
    /// </summary>
    int costNum = 0;


    /// <summary>
    /// Masks every element and obstacle view in the current grid so all of them are hidden by the
    /// grid mask while the camera moves.
    /// </summary>
    private void MaskUnMaskedItems()
    {
        List<List<CellModel>> cells = _level.currentGrid.cells;
        for (int i = 0; i < cells.Count; i++)
        {
            List<CellModel> rowCells = cells[i];
            for (int j = 0; j < rowCells.Count; j++)
            {
                CellModel cell = rowCells[j];
                if (cell != null)
                {
                    if (cell.element != null)
                    {
                        currGridView.GetElement(cell.element).isGridMasked = true;
                    }
                    if (cell.obstacle != null)
                    {
                        currGridView.GetObstacle(cell.obstacle).isGridMasked = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// After a move, each obstacle and element is unmasked only if its full range lies inside the
    /// viewport; others stay masked.
    /// </summary>
    private void UnMaskItemsMaskedWhenCameraMove()
    {
        List<List<CellModel>> cells = _level.currentGrid.cells;
        for (int i = 0; i < cells.Count; i++)
        {
            List<CellModel> rowCells = cells[i];
            for (int j = 0; j < rowCells.Count; j++)
            {
                CellModel cell = rowCells[j];
                if (cell != null)
                {

                    bool isInViewport = true;
                    if (cell.obstacle != null)
                    {
                        Obstacle obsView = currGridView.GetObstacle(cell.obstacle);
                        isInViewport = GridCamera.current.viewport.IsIn(cell.obstacle.range);
                        obsView.isGridMasked = !isInViewport;
                    }
                    // Elements flagged IsGridUnMasked are skipped and keep whatever mask state
                    // they already have.
                    if (cell.element != null && !cell.element.IsGridUnMasked)
                    {
                        Element elemView = currGridView.GetElement(cell.element);
                        isInViewport = GridCamera.current.viewport.IsIn(cell.element.range);
                        elemView.isGridMasked = !isInViewport;
                    } 
                }
            }
        }
    }

    /// <summary>
    /// Draws the two opposite corners of visibilityRange in the editor scene view.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(new Vector3(visibilityRange.xMin, visibilityRange.yMin, 0), 0.1f);
        Gizmos.DrawSphere(new Vector3(visibilityRange.xMax, visibilityRange.yMax, 0), 0.1f);
    }

    /// <summary>
    /// One-shot handler: it unsubscribes first so later camera moves do not restart the level.
    /// </summary>
    void DoStartAfterCameraSequenceOver(Vector3 position)
    {
        GridCamera.current.MoveCompleteEvent -= DoStartAfterCameraSequenceOver;
        StartCoroutine(DoStart());
    }

    /// <summary>
    /// Waits one frame before marking the engine unstable, which starts it processing, and
    /// switching to Playing.
    /// </summary>
    IEnumerator DoStart()
    {
        yield return null;
        Engine.Instance.isStable = false;
        PlayStep = LevelPlayStep.Playing;

        // Only loops while the static simulation flag is set; otherwise the coroutine ends on its
        // first check.
        StartCoroutine(SimulatePlay());
    }

    /// <summary>
    /// Returns null when the cell is outside the grid; for an existing cell the result depends on
    /// what the grid view returns for its element.
    /// </summary>
    public Element GetElementView(int row, int col)
    {
        CellModel cell = currGridView.model.GetCellAt(row, col);
        if (cell != null)
        {
            ElementModel elemModel = cell.element;
            Element elemView = currGridView.GetElement(elemModel);
            return elemView;
        }
        return null;
    }

    /// <summary>
    /// Unlike GetElementView, this reads cell.obstacle without checking the cell, so callers must
    /// pass a position inside the grid.
    /// </summary>
    public Obstacle GetObstacleView(int row, int col)
    {
        CellModel cell = currGridView.model.GetCellAt(row, col);
        ObstacleModel obsModel = cell.obstacle;
        Obstacle obsView = currGridView.GetObstacle(obsModel);
        return obsView;
    }

    /// <summary>
    /// Same lookup as GetObstacleView for the cell's addition view.
    /// </summary>
    public Addition GetAdditionView(int row, int col)
    {
        CellModel cell = currGridView.model.GetCellAt(row, col);
        AdditionModel additionModel = cell.addition;
        Addition additionView = currGridView.GetAddition(additionModel);
        return additionView;
    }

    /// <summary>
    /// Returns the jam view the grid view holds for the cell at the given position.
    /// </summary>
    public JamView GetJamView(int row, int col)
    {
        CellModel cell = currGridView.model.GetCellAt(row, col);
        JamView jmView = currGridView.GetJamView(cell);
        return jmView;
    }
    

    private void InitItween()
    {
        System.Guid guid = System.Guid.NewGuid();
        string st = guid.ToString();
        Dictionary<iTweenEvent.TweenType, Dictionary<string, Type>> te = EventParamMappings.mappings;
        te.Equals(null);
    }

    // We distinguish level mode by checking each target. Furthermore, maybe
    // more checkers should be appended, e.g., grid in other abilities.
    private void InitLevelMode()
    {
        // Mode flags are collected from the targets first, then the grid scan records the largest
        // clock count.
        _modeInfo = new LevelModeInfo();
        DetermineLevelModeByTargets(_level.targets);
        DetermineLevelModeByGrid(_level.currentGrid);
    }

    /// <summary>
    /// Collection targets with subType 3, 4 or 1 add FindMice, FindAntique or FindEnvelope; element
    /// targets add ExitMusicNote for subType 6 and CollectItems otherwise; other target types add
    /// nothing.
    /// </summary>
    private void DetermineLevelModeByTargets(List<TargetModel> targets)
    {
        for (int i = 0; i < targets.Count; i++) {
            TargetModel tm = targets[i];
            if (tm.type == ItemType.Collection) {
                if (tm.subType == 3) {
                    _modeInfo.AddType(LevelModeType.FindMice);
                }
                else if (tm.subType == 4) {
                    _modeInfo.AddType(LevelModeType.FindAntique);
                }
                else if (tm.subType == 1)
                    {
                        _modeInfo.AddType(LevelModeType.FindEnvelope);
                    }
            } else if (tm.type == ItemType.Element) {
                if (tm.subType == 6) {
                    _modeInfo.AddType(LevelModeType.ExitMusicNote);
                } else {
                    _modeInfo.AddType(LevelModeType.CollectItems);
                }
            }
        }
    }

    /// <summary>
    /// Scans only the active range, not the whole grid, for clock elements.
    /// </summary>
    private void DetermineLevelModeByGrid(GridModel grid)
    {
        GridRange gridRange = grid.activeRange;
        CellModel cell;
        ElementModel elemModel;
        for (int row = gridRange.minRow; row <= gridRange.maxRow; ++row) {
            for (int col = gridRange.minCol; col <= gridRange.maxCol; ++col) {
                cell = grid.GetCellAt(row, col);
                if (cell == null)
                    continue;
                elemModel = cell.element;
                if (elemModel != null && elemModel.type == ElementType.Clock) {
                    // Keeps the highest clock subType seen; clocks with subtypes 3 and 5 leave 5,
                    // and a level without clocks keeps the model's initial value.
                    _level.maxClockCountDownNumber = Mathf.Max(_level.maxClockCountDownNumber, elemModel.subType);
                }
            }
        }
    }

    /// <summary>
    /// Shows the requirement preview box and starts the fairy entry animation, which waits a tenth
    /// of a second.
    /// </summary>
    private void InitRequirePreview()
    {
        PopupPanelManager.Current.ShowLevelRequirePreviewBox();
        StartCoroutine(ShowFairyEnterEffect());
    }

    /// <summary>
    /// Undoes the subscriptions made in Awake and AddBackground/InitBoard and clears the static
    /// instance so Current does not point at a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        ModelBinder.UnbindProp(ModelPropKey.LevelMoves.ToString(), OnMoveChanged);
        _level.OnDestroy();
        current = null;
        _inLvTutorIndex = 0;
        DeviceOrientationInfo.instance.orientationChanged.RemoveListener(DeviceOrientationChanged);
        DeviceOrientationInfo.instance.orientationChanged.RemoveListener(SetBoarPosBaseScreen);
    }

    /// <summary>
    /// Throws KeyNotFoundException for an id that InitGrids did not register.
    /// </summary>
    public Grid GetGridViewById(int id)
    {
        return _grids[id];
    }
    /// <summary>
    /// For each cleared collection it adds rowSpan * colSpan * Toy points, so a 2x2 collection
    /// scores 4 times Toy, then notifies the engine, plays the fly animation and removes the model
    /// from the grid's collection list.
    /// </summary>
    public void CleanCollection()
    {
        List<CollectionModel> cleanCollections = level.currentGrid.cleanCollections;
        if (cleanCollections.Count > 0)
        {
            for (int i = 0; i < cleanCollections.Count; i++)
            {
                CollectionModel colModel = cleanCollections[i];
                int gridCellCount = colModel.rowSpan * colModel.colSpan;
                Engine.Instance.AddScore(gridCellCount * CommonConfig.Toy);
                Engine.Instance.OnCleanCollectionModel(colModel);
                PlayCollectionAnim(cleanCollections[i]);
                level.currentGrid.collections.Remove(cleanCollections[i]);
            }
        }
    }

    /// <summary>
    /// Shows the score popup at the collection's centre, moves its view above the grid and into the
    /// UI effects holder, then flies it to the collection target slot.
    /// </summary>
    public void PlayCollectionAnim(CollectionModel curColModel)
    {
        if (curColModel == null)
        {
            return;
        }
        int gridRowSpan = curColModel.rowSpan;
        int gridColSpan = curColModel.colSpan;
        // Centre in cell units; a collection at row 3 spanning 2 rows is centred on row 3.5, and
        // one spanning a single row stays on row 3.
        float elimTopLeftRow = curColModel.row + (gridRowSpan-1.0f)/2.0f;
        float elimTopLeftCol = curColModel.col + (gridColSpan-1.0f)/2.0f;
        int scoreToAdd = CommonConfig.Toy;
        // Capped at 6; a 2x3 collection passes 2.
        int colorCount = Mathf.Min(new int[] { 6, gridRowSpan, gridColSpan });
        EffectController.Current.ShowElimScore(elimTopLeftRow, elimTopLeftCol, scoreToAdd, ElementColor.None, colorCount);

        // If the grid view has no view for this collection, only the score popup is shown.
        Collection collectionView = currGridView.GetCollection(curColModel);
        if (collectionView == null)
        {
            return;
        }
        collectionView.gameObject.SetActive(true);
        SpriteRenderer sprite = collectionView.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            // Sorting layer AboveGrid keeps the flying collection drawn above the grid.
            sprite.sortingLayerName = "AboveGrid";
        }
        // Unmasked and reparented to the UI effects holder so the grid mask does not clip it while
        // it flies to the top bar.
        this.gridMask.UnmaskGameObject(collectionView.gameObject);
        TransformUtil.AddChild(EffectController.Current.uiEffectsHolder, collectionView.transform, true);
        TransformUtil.SetPositionZ(collectionView.transform, 0);
        List<TargetModel> targets = _level.targets;
        // Index of the last collection target in the list; all collection fly animations aim at
        // that top bar slot, and it stays 0 when no collection target exists.
        int curIndex = 0;
        for (int i = 0; i < targets.Count; i++)
        {
            TargetModel tm = targets[i];
            if (tm.type == ItemType.Collection)
            {
                curIndex = i;
            }
        }

        // Antique and mouse collections play their show animation before flying; every other type
        // takes the envelope branch with a shake sequence.
        if (curColModel.type == CollectionType.Antique || curColModel.type == CollectionType.Mice)
        {
            GameObject flyingTar = AssetUtility.InstantiatePrefab("Effects/Particle/target/target_flying", true, true);
            GameObject flyingTar2 = AssetUtility.InstantiatePrefab("Effects/Particle/target/target_flying2", true, true);
            flyingTar.transform.SetParent(collectionView.transform.parent);
            flyingTar.transform.localPosition = collectionView.transform.localPosition;
            // The first particle is destroyed after two seconds, while the second one flies along
            // with the collection.
            flyingTar.RunActions(new MTDelayTime(2), new MTDestroy(0));
            flyingTar2.transform.SetParent(collectionView.transform.parent);
            flyingTar2.transform.localPosition = collectionView.transform.localPosition;
            Spine.Unity.SkeletonAnimation skeletonAnimation = collectionView.gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            if (curColModel.type == CollectionType.Antique)
            {
                if (skeletonAnimation)
                {
                    skeletonAnimation.state.SetAnimation(0, "antiquebox_show" , false);
                }
                // The fly starts 0.833 s after the antique show animation begins.
                collectionView.RunActions(new MTDelayTime(0.833f), new MTCallFunc(() =>
                {
                    EffectController.Current.CollectionFlyToTargetByAnimCurve(collectionView.gameObject, curIndex, true, true, 0);
                    EffectController.Current.CollectionFlyToTargetByAnimCurve(flyingTar2, curIndex, false, true, 1,CollectionType.None,true);
                }));
            }
            else
            {
                if (skeletonAnimation)
                {
                    skeletonAnimation.Skeleton.SetToSetupPose();
                    skeletonAnimation.AnimationState.SetAnimation(0, "mice_show", false);
                }
                Vector3 collectPos = collectionView.transform.position;
                // The mouse view's world position is set from its column and row multiplied by
                // 1.14 before it flies.
                collectPos.x = curColModel.col * 1.14f;
                collectPos.y = curColModel.row * 1.14f;
                collectionView.transform.position = collectPos;

                collectionView.RunActions(new MTDelayTime(0.633f), new MTCallFunc(() =>
                {
                    EffectController.Current.CollectionFlyToTargetByAnimCurve(collectionView.gameObject, curIndex, true, curColModel.type != CollectionType.Antique, 0);
                    EffectController.Current.CollectionFlyToTargetByAnimCurve(flyingTar2, curIndex, false, true, 1, CollectionType.None, true);
                }));
            }
        }
        else
        {
            GameObject flyingTar2_envelope = AssetUtility.InstantiatePrefab("Effects/Particle/target/target_flying2_xin", true, true);
            GameObject flyingTar = AssetUtility.InstantiatePrefab("Effects/Particle/target/target_flying_xin", true, true);
            flyingTar.transform.SetParent(collectionView.transform.parent);
            flyingTar.transform.localPosition = collectionView.transform.localPosition;
            flyingTar.RunActions(new MTDelayTime(2), new MTDestroy(0));            

            int maxSpan = Math.Max(collectionView.model.colSpan, collectionView.model.rowSpan);

            float scale =  maxSpan;

            flyingTar2_envelope.transform.SetParent(collectionView.transform.parent);
            flyingTar2_envelope.transform.localPosition = collectionView.transform.localPosition;

            float delayTime = 0.1f;

            float xScale = collectionView.transform.localScale.x;
            // The shake size shrinks for larger collections: largest side 2 keeps factor 1, 3
            // gives 0.9, 4 gives 0.8 and 5 or more gives 0.7.
            int bigSide = Math.Max(gridColSpan, gridRowSpan);
            float t = 1f;
            if (bigSide == 3)
            {
                t = 0.9f;
            }
            else if (bigSide == 4)
            {
                t = 0.8f;
            }
            else if (bigSide > 4)
            {
                t = 0.7f;
            }
            // Each shake step rotates, scales and moves at the same time; the scales are multiples
            // of the view's current x scale and factor t.
            MTSpawn shake1 = CreateCollectionShake(95, 0.2f, 1.8f * xScale * t, 0.24f);

            MTSpawn shake2 = CreateCollectionShake(105, 0.1f, 1.57f * xScale * t, -0.07f) ;

            MTSpawn shake3 = CreateCollectionShake(94, 0.13f, 1.4f * xScale * t, -0.03f) ;

            MTSpawn shake4 = CreateCollectionShake(80, 0.13f, 1.49f * xScale * t, 0.015f) ;

            MTSpawn shake5 = CreateCollectionShake(88, 0.17f, 1.6f * xScale * t, 0.005f) ;

            MTSpawn shake6 = CreateCollectionShake(93, 0.1f, 1.56f * xScale * t, -0.01f) ;

            MTSpawn shake7 = CreateCollectionShake(90, 0.17f, 1.5f * xScale * t, -0.02f);

            // After a 0.1 s delay the seven shake steps run one after another, about 1 s in total.
            MTSequence shakeAction = new MTSequence(new MTDelayTime(delayTime),shake1, shake2 , shake3, shake4 , shake5 , shake6 , shake7);

            // When the shake ends the view is turned to 90 degrees and flown to the target
            // together with the envelope particle.
            collectionView.RunActions(shakeAction, new MTCallFunc(() =>
            {
                collectionView.transform.localRotation = Quaternion.Euler(0, 0, 90);
                EffectController.Current.CollectionFlyToTargetByAnimCurve(collectionView.gameObject, curIndex, true, curColModel.type != CollectionType.Antique,0,curColModel.type,false);
                EffectController.Current.CollectionFlyToTargetByAnimCurve(flyingTar2_envelope, curIndex, false, true, 1, curColModel.type,true);

            }));
            SoundManager.Instance.CollectToy();

        }
        // Mouse collections are also removed from the grid view after their animation is set up.
        if (curColModel.type == CollectionType.Mice)
        {

            currGridView.TryRemoveMouseCollection(curColModel);
        }
    }

    /// <summary>
    /// Combines a rotation to the given z angle, a uniform scale and a vertical offset that all run
    /// for the same duration.
    /// </summary>
    private MTSpawn CreateCollectionShake(int angle, float duration, float scale,float yOffset)
    {
        MTRotateTo rotate = new MTRotateTo(duration, Vector3.forward * angle);
        MTScaleTo scaleto = new MTScaleTo(duration, scale);
        MTMoveBy yPos = new MTMoveBy(duration, new Vector3(0,yOffset,0));
        MTSpawn spawn = new MTSpawn(rotate, scaleto,yPos);
        return spawn;
    }

    //**********************关卡内容*************************
    private void InitLevelData()
    {
        // A config left by the level editor takes priority over the current level, so editor test
        // runs use its config and seed.
        int seedId = 0;
        
        if (LevelEditor.LevelEditorController.testLevelConf != null)  // for level editor level test
        {
            _conf = LevelEditor.LevelEditorController.testLevelConf;
            seedId = LevelEditor.LevelEditorController.testLevelSeed;
        }
        else
        {
            int level = GameManager.Instance.currLevel;
            _conf = GameConfig.Instance.GetLevel(level);
            // Without a config the controller disables itself and returns, leaving the level model
            // unset.
            if (_conf == null) {
                MTDebug.LogErrorFormat("LevelController::InitLevelData: Init level<{0}> failed. The level config is not exist. Please launch game from the <Launcher> scene.", level);
                this.enabled = false;
                return;
            }
            int playCount = GameManager.Instance.CurrLevelStatus.PlayCount;

            // The seed depends on the level, its play count and the config's difficulty settings,
            // so repeated attempts at one level can get different seeds.
            seedId = s_diffCtrler.GetLevelSeed(level, playCount, _conf.DiffConf);
        }

        _level = new LevelModel(_conf, seedId);
        _isPlayCountAdded = false;

        levelLog = new LevelLog();
        levelLog.level = GameManager.Instance.currLevel;
        levelLog.seedId = seedId;
        // Both initial and current move counts start from the model's move count.
        levelLog.initMoves =  levelLog.currMoves = _level.moves;

        // Grid 0 becomes current; Start then hands it to the engine and camera.
        _level.SetCurrentGrid(0);
    }

    /// <summary>
    /// Returns active jelly cells, with those free of obstacles in shuffled order first and those
    /// under obstacles shuffled after them, so callers that take cells from the front prefer
    /// unobstructed ones.
    /// </summary>
    public List<CellModel> GetAvailableJammingTimeCells()
    {
        GridModel grid = level.currentGrid;
        List<CellModel> ret = new List<CellModel>();
        if (grid != null)
        {
            List<CellModel> cellsWithObs = new List<CellModel>();
            List<List<CellModel>> cellsArr = grid.cells;
            for (int i = 0; i < cellsArr.Count; i++)
            {
                List<CellModel> cellsRow = cellsArr[i];
                for (int j = 0; j < cellsRow.Count; j++)
                {
                    CellModel cell = cellsRow[j];
                    if(!_level.currentGrid.IsActiveCell(i, j))
                    {
                        continue;
                    }
                    if (cell == null || cell.element == null || !cell.element.isJelly)
                    {
                        continue;
                    }
                    if (cell.obstacle == null)
                    {
                        ret.Add(cell);
                    }
                    else
                    {
                        cellsWithObs.Add(cell);
                    }
                }
            }
            // Each group is shuffled on its own before they are joined, which keeps the
            // obstacle-free cells ahead of the others.
            ret.RandomShuffle();
            cellsWithObs.RandomShuffle();
            ret.AddRange(cellsWithObs);
        }
        return ret;
    }

    /// <summary>
    /// Adds one element to the buffer; AddElementFromBufferToBoard places it later.
    /// </summary>
    public void AddElementToBuffer(ElementModel model)
    {
        if (_elementBuffer == null)
        {
            _elementBuffer = new List<ElementModel>();
        }
        _elementBuffer.Add(model);
    }

    /// <summary>
    /// Returns false when the buffer is empty or there is no cell list; otherwise it places what
    /// fits and marks the engine unstable.
    /// </summary>
    private bool AddElementFromBufferToBoard()
    {
        if (_elementBuffer == null || _elementBuffer.Count == 0)
        {
            return false;
        }
        // Only active cells holding a jelly element and no obstacle can be replaced.
        CellModel[] cells = Engine.Instance.GetActiveCells(level.currentGrid, new Engine.CellFilter(VerifyStartPropReplace));
        if (cells == null)
        {
            return false;
        }
        float delay = 0.1f;
        float effectDuration = 0.5f;
        // Takes elements from the end of the buffer, one per target cell; with 3 buffered and 2
        // cells, the last two are placed and the first stays for the next call.
        for (int i = 0, eIdx = _elementBuffer.Count - 1; 
            i < cells.Length && eIdx > -1;
            i++, eIdx--)
        {
            // Each replacement is delayed 0.1 s more than the one before, so they appear one after
            // another.
            _engine.ReplaceElementWithEffect(cells[i].element, _elementBuffer[eIdx], effectDuration, delay * i);
            _elementBuffer.RemoveAt(eIdx);
        }
        // Marks the engine unstable so it processes the new elements.
        _engine.isStable = false;
        return true;
    }

    /// <summary>
    /// Filter shared by start props and buffered elements.
    /// </summary>
    private bool VerifyStartPropReplace(CellModel cell)
    {
        return !cell.HasObstacle() && cell.HasElement() && cell.element.isJelly;
    }

    /// <summary>
    /// Places bombs for each selected start prop on jelly cells, logs and consumes each placed prop
    /// once, and returns whether anything was placed.
    /// </summary>
    private bool UseStartProps()
    {
        Dictionary<StartPropType, int> startPropDict = GameManager.Instance.SelectedStartPropDict;
        if (startPropDict.Count == 0)
        {
            return false;
        }
        // The same filtered cells are shared by all props; cellIndex moves through them, so two
        // props never land on the same cell.
        CellModel[] cells = Engine.Instance.GetActiveCells(level.currentGrid, new Engine.CellFilter(VerifyStartPropReplace));
        if (cells == null)
        {
            return false;
        }
        float delay = 0.1f;
        float effectDuration = 0.5f;
        int cellIndex = 0;
        var brokenCells = new List<ElementModel>();
        var brokenProps = new List<StartPropType>();
        using (var enumerator = startPropDict.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                int cnt = enumerator.Current.Value;
                // A count of one or more places a single set of bombs; larger counts do not add
                // more.
                if (cnt < 1)
                {
                    continue;
                }
                StartPropType type = enumerator.Current.Key;
                brokenCells.Clear();
                // Color bomb and square place one bomb each, stripe places two with subtypes 1 and
                // 2.
                switch (type)
                {
                    case StartPropType.ColorBomb:
                        brokenCells.Add(new ElementModel(ElementType.Bomb, 4, ElementColor.None, 1, 1, 1, ElementColor.None, 0, 0));
                        break;
                    case StartPropType.Stripe:
                        brokenCells.Add(new ElementModel(ElementType.Bomb, 1, ElementColor.None, 1, 1, 1, ElementColor.None, 0, 0));
                        brokenCells.Add(new ElementModel(ElementType.Bomb, 2, ElementColor.None, 1, 1, 1, ElementColor.None, 0, 0));
                        break;
                    case StartPropType.Square:
                        brokenCells.Add(new ElementModel(ElementType.Bomb, 6, ElementColor.None, 1, 1, 1, ElementColor.None, 0, 0));
                        break;
                    default:
                        break;
                }
                // A prop that needs more cells than remain is skipped and not consumed; with one
                // cell left, stripe is skipped but a color bomb still fits.
                if (cells.Length - cellIndex < brokenCells.Count)
                {
                    continue;
                }
                for (int i = 0; i < brokenCells.Count; i++)
                {
                    // The delay grows with the cell index, so bombs appear in sequence across all
                    // props.
                    Engine.Instance.ReplaceElementWithEffect(cells[cellIndex].element, brokenCells[i], effectDuration, delay * cellIndex);
                    cellIndex++;
                }  
                brokenProps.Add(type);
            }
        }
        if (brokenProps.Count == 0)
        {
            return false;
        }
        // Each placed prop type is logged with count 1 and removed from the selection once.
        for (int i = 0; i < brokenProps.Count; i++)
        {
            levelLog.AddStartPropUsed(brokenProps[i], 1);
            GameManager.Instance.UseSelectedStartProp(brokenProps[i]);
        }
        // Marks the engine unstable so the new bombs are processed.
        _engine.isStable = false;
        return true;        
    }

    //**********************引擎******************************
    private void InitEngine()
    {
        // The engine singleton is set up with this level model; OnEngineStateChange then gets
        // every state change.
        _engine = Engine.Instance; 
        _engine.Init(_level);
        _engine.StateChangeEvent += OnEngineStateChange;
    }

    //**********************关卡视图******************************
    private float _boardScale = 1.0f;

    /// <summary>
    /// Background first, then board and grids, then top bar requirements and the hidden target
    /// panel.
    /// </summary>
    private void InitLevelView()
    {
        AddBackground();
        InitBoard();
        InitLevelRequires();
        InitBasicViews();
    }

    private void AddBackground()
    {
        // The background follows orientation changes for as long as this controller lives;
        // OnDestroy removes the listener.
        DeviceOrientationInfo.instance.orientationChanged.AddListener(DeviceOrientationChanged);
        DeviceOrientationChanged(DeviceOrientationInfo.instance.isLandscape);
    }

    /// <summary>
    /// In landscape the background moves right by half the camera width, in portrait down by half
    /// the camera height.
    /// </summary>
    private void DeviceOrientationChanged(bool isLandscape){
        if(isLandscape){
            bgHolder.transform.SetPositionY(0);
            bgHolder.transform.SetPositionX(_cameraAdapter.cameraSize.width * 0.5f);
        } else{
            bgHolder.transform.SetPositionX(0);
            bgHolder.transform.SetPositionY(_cameraAdapter.cameraSize.height * -0.5f);
        }
    }

    /// <summary>
    /// Records the board's starting y and takes the board's x scale as the cell scale used by the
    /// camera and visibility rectangle.
    /// </summary>
    private void InitBoard()
    {
        _boardInitY = board.transform.position.y;
        _boardScale = board.localScale.x;
        SetBoarPosBaseScreen(DeviceOrientationInfo.instance.isLandscape);
        DeviceOrientationInfo.instance.orientationChanged.AddListener(SetBoarPosBaseScreen);
        InitGrids();
        InitSelectAnim();
        InitDirection();
    }
    /// <summary>
    /// In landscape the board is placed at the origin; in portrait its y is the initial y minus
    /// half the camera height plus the design camera size.
    /// </summary>
    private void SetBoarPosBaseScreen(bool isLandscape)
    {
        if(isLandscape){            
            float globalPosY = -(_boardInitY - _cameraAdapter.cameraSize.width * 0.5f + _cameraAdapter.designCameraSize);
            board.SetPositionX(0);
            board.SetPositionY(0);
        } else{
            board.SetPositionX(0);
            board.SetPositionY(_boardInitY - _cameraAdapter.cameraSize.height * 0.5f + _cameraAdapter.designCameraSize);
        }
    }

    /// <summary>
    /// The target panel is hidden here and shown by ShowLevelTargetIcons during the opening effect.
    /// </summary>
    private void InitBasicViews()
    {
        LevelTopBar.Current.GetTargetObj().SetActive(false);
    }

    /// <summary>
    /// Hides all three requirement slots, then turns one back on for each target.
    /// </summary>
    private void InitLevelRequires()
    {
        int MAX_LEVEL_REQUIRE_COUNT = 3;
        for (int i = 0; i < MAX_LEVEL_REQUIRE_COUNT; i++)
        {
            LevelTopBar.Current.GetRequireObj(i).SetActive(false);
        }
        List<TargetModel> targets = _level.targets;
        InitMixedCustomersLevel(targets);
    }

    private bool InitMusicNoteLevel(TargetModel firstTarget, Transform customerHolder)
    {
        if ( firstTarget.type != ItemType.Element || firstTarget.subType != (int)ElementType.MusicNote) {
            return false;
        }
        GameObject customerObj = LevelTopBar.Current.GetRequireObj(0);
        customerObj.SetActive(true);
        Require customer = customerObj.GetComponent<Require>();
        customer.InitView(RequireType.LevelTopBar, firstTarget);
        customer.ReverseUI();
        customerObj.transform.localScale = new Vector3(1.1f, 1.1f, 1);
        return true;
    }

    private bool InitJamLevel(TargetModel firstTarget, Transform customerHolder)
    {
        if (firstTarget.type != ItemType.Jam) {
            return false;
        }
        GameObject customerObj = LevelTopBar.Current.GetRequireObj(0);
        customerObj.SetActive(true);
        Require customer = customerObj.GetComponent<Require>();
        customer.InitView(RequireType.LevelTopBar, firstTarget);
        customerObj.transform.localScale = new Vector3(1.1f, 1.1f, 1);
        return true;
    }

    private bool InitCollectionLevel(TargetModel firstTarget, Transform customerHolder)
    {
        if (firstTarget.type != ItemType.Collection) {
            return false;
        }
        GameObject customerObj = LevelTopBar.Current.GetRequireObj(0);
        customerObj.SetActive(true);
        Require customer = customerObj.GetComponent<Require>();
        customer.InitView(RequireType.LevelTopBar, firstTarget);
        customerObj.transform.localScale = new Vector3(1.1f, 1.1f, 1);
        return true;
    }

    private bool InitWalkLevel(TargetModel firstTarget, Transform customerHolder)
    {
        if ( firstTarget.type != ItemType.Element || firstTarget.subType != (int)ElementType.Waffle) {
            return false;
        }
        GameObject customerObj = LevelTopBar.Current.GetRequireObj(0);
        customerObj.SetActive(true);
        Require customer = customerObj.GetComponent<Require>();
        customer.InitView(RequireType.LevelTopBar, firstTarget);
        customer.ReverseUI();
        customerObj.transform.localScale = new Vector3(1.1f, 1.1f, 1);
        return true;
    }


    /// <summary>
    /// Activates and fills the top bar slot with the same index for each target, so the slot count
    /// limits how many targets can be shown.
    /// </summary>
    private bool InitMixedCustomersLevel(List<TargetModel> targetModels)
    {
        for (int i = 0; i < targetModels.Count; i++) {
            TargetModel target = targetModels[i];
            GameObject customerObj = LevelTopBar.Current.GetRequireObj(i);
            customerObj.SetActive(true);
            Require customer = customerObj.GetComponent<Require>();
            customer.InitView(RequireType.LevelTopBar, target);
        }
        return true;
    }

    public bool HasAnyCusotmerNotFinishSatisfiedAnim()
    {
        return false;
    }

    /// <summary>
    /// Creates one grid view per grid model and keys it by the model's id.
    /// </summary>
    private void InitGrids()
    {
        _grids = new Dictionary<int, Grid>();
        List<GridModel> grids = _level.grids;
        for(int i = 0; i < grids.Count; i++){
            GridModel grid = grids[i];
            _grids[grid.id] = AddGrid(grid);
        }
    }
 
    private void InitSelectAnim()
    {
        _selectAnim = AssetUtility.CreateSelectAnim();
        _selectAnim.SetActive(false);
    }

    /// <summary>
    /// Instantiates a grid prefab at the grid's minimum corner, sets up a touch collider and
    /// registers this controller's touch handlers on it.
    /// </summary>
    private Grid AddGrid(GridModel model)
    {
        GameObject gridObj = AssetUtility.InstantiatePrefab("Level/Grid/Grid", true, true);
        
        Transform trans = gridObj.transform;
        // The grid sits at its minimum column and row, matching cell coordinates to local
        // positions.
        trans.localPosition = new Vector3(model.range.minCol, model.range.minRow);
        gridsHolder.AddChild(trans, false);
        int rowSpan = model.range.rowSpan;
        int colSpan = model.range.colSpan;
        BoxCollider2D col = gridObj.GetComponent<BoxCollider2D>();
        // The collider is 30 by 30 and centred on the grid; 9 columns and 9 rows give an offset of
        // (4, 4).
        col.size = new Vector2(30, 30);
        col.offset = new Vector2((colSpan -1) * 0.5f, ( rowSpan -1) * 0.5f );
        
        TouchSimulator toucher = gridObj.GetComponent<TouchSimulator>();
        // All four touch callbacks of every grid are routed to this controller.
        toucher.RegisterEventHandler(OnTouchBegan, OnTouchMoved, OnTouchEnded, OnLongPressed);
        Grid gridView = gridObj.GetComponent<Grid>();
        gridView.model = model;
        gridView.collider = col;
        gridView.toucher = toucher;
        return gridView;
    }

    /// <summary>
    /// The direction guide exists only for levels that show direction; StartDirGuide and
    /// StopDirGuide do nothing otherwise.
    /// </summary>
    private void InitDirection()
    {
        if (_level.isShowDirection)
        {
            var dirCtrler = new GameObject("DirectionController");
            _dirGuide = dirCtrler.AddComponent<DirectionGuide>();
            TransformUtil.AddChild(board, dirCtrler.transform, false);
        }
    }

    public void StartDirGuide()
    {
        if (_dirGuide != null)
        {
            _dirGuide.Resume();
        }
    }

    public void StopDirGuide()
    {
        if (_dirGuide != null)
        {
            _dirGuide.Pause();
        }
    }

    /// <summary>
    /// Creates the guide on demand so the cheat also works in levels without direction display.
    /// </summary>
    public void CheatShowDirection()
    {
        if (_dirGuide == null)
        {
            var dirCtrler = new GameObject("DirectionController");
            _dirGuide = dirCtrler.AddComponent<DirectionGuide>();
            TransformUtil.AddChild(board, dirCtrler.transform, false);
        }
        _dirGuide.CheatShowDirection();
    }
    

    /// <summary>
    /// Static, so simulation state survives a level restart and the next LevelController keeps
    /// simulating.
    /// </summary>
    private static bool isSimulating = false;
    private static float curTimeScale = 1.0f;
    private static bool _isInvencible = false;
    private static string startTime = "";
    /// <summary>
    /// Ignored while a simulation runs; otherwise it saves the time scale, forces normal speed and
    /// starts the auto-play loop.
    /// </summary>
    public void StartSim(bool isInvencible=false)
    {
        if (isSimulating)
        {
            return;
        }

        CheatPanel.isOutPutFile = true;
        CheatPanel.GetCurrentSimLvIndex();

        _isInvencible = isInvencible;

        // Saved so StopSim can restore it.
        curTimeScale = Time.timeScale;
        Time.timeScale = 1.0f;
        LevelController.isSimulating = true;

        // Timestamp formatted as year_month_day_hour_minute_second for naming output files.
        startTime = string.Format("{0:yyyy_MM_dd_hh_mm_ss}", DateTime.Now);
        StartCoroutine(SimulatePlay());
        
    }

    /// <summary>
    /// Clears the simulation flag, which ends SimulatePlay at its next check, and restores the
    /// saved time scale.
    /// </summary>
    public void StopSim()
    {
        LevelController.isSimulating = false;
        Time.timeScale = curTimeScale;
        CheatPanel.isOutPutFile = false;
    }

    string SaveFileName = "dd";
    void SaveSimData()
    {
        string resultfile = Application.persistentDataPath + "/sim" + startTime + "_.csv";
        SaveFileName = Application.persistentDataPath + "/create" + startTime + "_.csv";
        string NoExistObj = Application.persistentDataPath + "/NoObj" + startTime + ".csv";
        System.IO.FileStream fs = new System.IO.FileStream(resultfile, System.IO.FileMode.Append);
        System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, System.Text.Encoding.Default);
        int currentScore = LevelTopBar.Current.Score;
        sw.Write("lv:" + GameManager.Instance.currLevel + "," + costNum.ToString() + " move,"+ currentScore + "score,"+ simResult + "," + _level.GetRemainTargetStr() + "\n");
        sw.Close();
        fs.Close();

        System.IO.FileStream file = new System.IO.FileStream(SaveFileName, System.IO.FileMode.Append);
        System.IO.StreamWriter sws = new System.IO.StreamWriter(file, System.Text.Encoding.Default);
        sws.Write(AssetUtility.TestInstantiateList);
        AssetUtility.TestInstantiateList = "";
        sws.Close();
        file.Close();

        System.IO.FileStream NoObjfile = new System.IO.FileStream(NoExistObj, System.IO.FileMode.Append);
        System.IO.StreamWriter NoObjsw = new System.IO.StreamWriter(NoObjfile, System.Text.Encoding.Default);
        NoObjsw.Close();
        NoObjfile.Close();
    }

    string simResult = "Lose";
    /// <summary>
    /// A win sets the result to Win before the cheat panel restarts the simulated level; a default
    /// call leaves the stored result unchanged.
    /// </summary>
    public void SimRestartLv(bool isWin=false)
    {
        if (isWin)
        {
            simResult = "Win";
        }
        CheatPanel.RestartSimLv();
    }


    /// <summary>
    /// Loops once per frame while simulating and the level is unfinished, swapping whenever input
    /// would be allowed; running out of moves without invincibility restarts the level.
    /// </summary>
    private IEnumerator SimulatePlay(float time=0)
    {
        while (LevelController.isSimulating && (!_level.isComplete))
        {
            if (_level.moves <= 0 && !_isInvencible)
            {

                SimRestartLv();
                break;
            }

            // Player checks with the simulation exclusion off; in invincible mode moves are not
            // required, only a stable, playing board.
            if ( IsOperatable(false) || (_isInvencible && IsOperableBasically()))
            {
                yield return new WaitForSeconds(time);

             DoSimSwap();
            }

            yield return null;
        }
    }

    /// <summary>
    /// Picks a swap for the simulation: the first pair whose match the AI estimate says removes
    /// something, otherwise a random pair.
    /// </summary>
    void DoSimSwap()
    {
        List<SwapablePair> pairs = Engine.Instance.GetAllSwapablePairs(_level.currentGrid.activeRange);
        if (pairs != null && pairs.Count > 0)
        {
            bool canMatch = false;
            // This comparison relies on enum order: when the first pair's type is below
            // Square_Normal, pairs are scanned for a useful match.
            if ((int)pairs[0].type < (int)SwapType.Square_Normal)
            {
                for (int i = 0; i < pairs.Count; i++)
                {
                    SwapablePair pair = pairs[i];
                    if (pair.activeMatchInfo != null)
                    {

                        List<CellModel> cells = pair.activeMatchInfo.matchCells;
                        if (AI.Instance.EstimateEliminateResult(cells, _level) != EliminateResult.Nothing)
                        {
                            canMatch = true;
                        }
                    }
                    if (pair.passiveMatchInfo != null)
                    {

                        List<CellModel> cells = pair.passiveMatchInfo.matchCells;
                        if (AI.Instance.EstimateEliminateResult(cells, _level) != EliminateResult.Nothing)
                        {
                            canMatch = true;
                        }
                    }

                    // The first pair with any useful match is swapped and the scan stops.
                    if (canMatch)
                    {
                        _swapActiveCell = pair.activeCell;
                        _swapPassiveCell = pair.passiveCell;
                        costNum++;
                        DoSwap();
                        break;
                    }
                }
            }

            if (!canMatch)
            {
                // When the first pair's type is Square_Normal or later, index 0 is used instead of
                // a random pick.
                int recIndex = 0;
                if ((int)pairs[0].type < (int)SwapType.Square_Normal)
                {
                    recIndex = UnityEngine.Random.Range(0, pairs.Count);
                }

                _swapHintPair = pairs[recIndex];
                _swapActiveCell = _swapHintPair.activeCell;
                _swapPassiveCell = _swapHintPair.passiveCell;
                costNum++;
                DoSwap();
            }
        }
    }

    /// <summary>
    /// Input needs a stable board, Playing step, the delay done and moves left; with the default
    /// argument an active simulation also blocks it.
    /// </summary>
    public bool IsOperatable(bool isSimulatingCheck = true)
    {
        bool opFlag = (IsOperableBasically() && (_level == null || _level.moves > 0));

        if (isSimulatingCheck)
        {
            opFlag = opFlag && (!isSimulating);
        }

        return opFlag;
    }

    /// <summary>
    /// The simulation calls this directly when invincible, which skips the moves check.
    /// </summary>
    private bool IsOperableBasically()
    {
        return isMoveAble() && PlayStep == LevelPlayStep.Playing && this._isDelayDone;
    }

    /// <summary>
    /// Stable engine, no swap animation and no shuffle in progress.
    /// </summary>
    private bool isMoveAble()
    {
        return _engine.isStable && !_isSwapping && _shuffleCmd == null;
    }

    /// <summary>
    /// Collects the swappable neighbours of the cell and asks the tutorial manager whether any of
    /// them may be touched.
    /// </summary>
    private bool CheckCellClickableInTutor(CellModel targetCell)
    {
        List<CellModel> cells = Engine.Instance.GetAdjacentCells(targetCell.row, targetCell.col, 1, 0, (CellModel cell) => {
            return cell.isSwappable;
        }, true);
        return Singleton<TutorManager>.Instance.CheckCellClickable(cells);
    }

    private void OnTouchBegan(Vector2 point)
    {
        // If we are simulating the game, the user should not play the game.
        if (!IsOperatable(true)) {
            return;
        }
        if (_isShowTutor)
        {
            return;
        }
        // Cells are centred on integer coordinates, so adding 0.5 and flooring rounds to the
        // nearest cell: x 2.6 gives column 3, x 2.4 gives column 2.
        int col = Mathf.FloorToInt(point.x + 0.5f);
        int row = Mathf.FloorToInt(point.y + 0.5f);
        CellModel cell = level.currentGrid.GetActiveCellAt(row, col);
        if (!Singleton<TutorManager>.Instance.IsAllowMove(cell))
        {
            return;
        }
        if (LevelBottomBar.Current != null && LevelBottomBar.Current.UsingProps(cell))
        {
            return;
        }
        
        _selectAnim.SetActive(false);
        
        float time = Time.timeSinceLevelLoad;
        // A second touch on the selected cell within one second triggers its bomb, when HOP_TYPE
        // is 0 and no prop use is forced.
        if (cell != null && _swapActiveCell == cell 
            && time - _clickTime < 1f
            && _engine != null
            && GameConfig.HOP_TYPE == 0
            && !Current.MustUsePropWhenShowTutor)
        {
            if (!TutorManager.isTutorAct() || CheckCellClickableInTutor(cell))
            {
                if (_engine.TriggerBombByClick(cell))
                {
                    Singleton<TutorManager>.Instance.TutoDone();
                }
            }
        }
        
        // Recorded before the selection changes, so the next touch compares against this one.
        _clickTime = time;
        // A swappable cell next to the selected one in its row or column becomes the swap partner;
        // any other swappable cell replaces the selection; a non-swappable or empty touch clears
        // it.
        if (cell != null && cell.swapable) {
            if (_swapActiveCell != null && ((_swapActiveCell.row == cell.row && Mathf.Abs(_swapActiveCell.col - cell.col) == 1) || (_swapActiveCell.col == cell.col && Mathf.Abs(_swapActiveCell.row - cell.row) == 1))) {
                _swapPassiveCell = cell;
            }
            else {
                _swapActiveCell = cell;
            }
        } else {
            _swapActiveCell = null;
        }
    }

    /// <summary>
    /// Any drag first restores a long-pressed element, so enlargement lasts only while the finger
    /// stays still.
    /// </summary>
    private void OnTouchMoved(Vector2 point)
    {
        if(_enlargedElement!=null)
        {
                _enlargedElement.transform.localScale = _enlargedElementOrigScale;
                _enlargedElement.transform.localPosition = _enlargedElementOrigPosition;
                _enlargedElementOrigScale = new Vector3(1, 1, 1);
                _enlargedElement = null;
        }
        if (!IsOperatable(true) || _swapActiveCell == null ) {
            return;
        }
        if (_isShowTutor)
        {
            return;
        }
        int col = Mathf.FloorToInt(point.x + 0.5f);
        int row = Mathf.FloorToInt(point.y + 0.5f);
        if (!_level.currentGrid.IsActiveCell(row, col)) {
            return;
        }
        // The drag is measured from the partner if one is chosen, else from the selected cell.
        CellModel secCell = _swapPassiveCell != null ? _swapPassiveCell : _swapActiveCell;
        int secRow = secCell.row;
        int secCol = secCell.col;
        // The target is one step toward the touch, with rows checked first; from (4,4), a touch at
        // (6,5) targets (5,4), and a touch on the reference cell itself does nothing.
        if (Mathf.Abs(row - secRow) > 0) {
            row = secRow + (row > secRow ? 1 : -1);
            col = secCol;
        }
        else if (Mathf.Abs(col - secCol) > 0) {
            row = secRow;
            col = secCol + (col > secCol ? 1 : -1);
        }
        else {
            return;
        }
        CellModel cell = level.currentGrid.GetCellAt(row, col);
        if(!Singleton<TutorManager>.Instance.IsAllowMove(cell))
        {
            cell = null;
        }
        // With a partner already chosen, the partner becomes the moving cell and the new cell its
        // partner, so the drag continues from the last chosen cell.
        if (cell != null && cell.swapable && !Current.MustUsePropWhenShowTutor) 
        {
            // second swap
            if (_swapPassiveCell != null) {
                _swapActiveCell = _swapPassiveCell;
                _swapPassiveCell = cell;
            } else { // first swap
                _swapPassiveCell = cell;
            }
            DoSwap();
        }
    }

    /// <summary>
    /// Restores an enlarged element, plays the tap reaction when no partner was chosen, then either
    /// swaps or shows the selection marker.
    /// </summary>
    private void OnTouchEnded(Vector2 point)
    {
        if(_enlargedElement!=null)
        {
            _enlargedElement.transform.localScale = _enlargedElementOrigScale;
            _enlargedElement.transform.localPosition = _enlargedElementOrigPosition;
            _enlargedElementOrigScale = new Vector3(1, 1, 1);
            _enlargedElement = null;
        }
        // Tap reaction: the element's click animation and sound, plus the obstacle's click if
        // there is one, even when input is otherwise blocked.
        if (_swapPassiveCell == null)
        {
            int col = Mathf.FloorToInt(point.x + 0.5f);
            int row = Mathf.FloorToInt(point.y + 0.5f);
            CellModel cell = level.currentGrid.GetActiveCellAt(row, col);
            if (cell != null && cell.HasElement())
            {
                Element eleView = currGridView.GetElement(cell.element);
                eleView.ShowClickAnim();
                SoundManager.Instance.PlayTapOnElementSound(cell.element.type);

                ObstacleModel obsModel = cell.obstacle;
                Obstacle obsView = currGridView.GetObstacle(obsModel);
                if (obsView != null)
                {
                    obsView.OnClick();
                }
            }
        }
        if (!IsOperatable(true) || _swapActiveCell == null) {
            return;
        }
        if (_isShowTutor)
        {
            return;
        }
        
        // A chosen partner means a tap-tap swap; otherwise the marker moves to the selected cell
        // under the grid's Guides holder.
        if (_swapPassiveCell != null && !Current.MustUsePropWhenShowTutor) {
            DoSwap();
        } else {
            _selectAnim.transform.SetPositionXY(_swapActiveCell.col, _swapActiveCell.row);
            if (_selectAnim.transform.parent != currGridView.GetHolder(GridHolderType.Guides))
            {
                currGridView.GetHolder(GridHolderType.Guides).AddChild(_selectAnim.transform, false);
            }
                    
            _selectAnim.SetActive(true);
        }
    }

    public void HideSelectAnim()
    {
        if (_selectAnim != null && _selectAnim.activeSelf)
        {
            _selectAnim.SetActive(false);
        }
    }

    /// <summary>
    /// Number of skin variants per combo size; ShowCombAnim picks from 1 up to this number.
    /// </summary>
    private int _smallComboNum = 7;
    private int _middleComboNum = 5;
    private int _bigComboNum = 3;
    /// <summary>
    /// Skin names ShowCombAnim never uses; each size still has at least one allowed name, which
    /// lets its selection loop end.
    /// </summary>
    private readonly HashSet<string> COMBO_EXCLUDES = new HashSet<string> { "small_2", "big_2", "middle_5", "small_7", }; 

    /// <summary>
    /// A long press on a swappable element doubles its scale and brings it 2 units forward in z;
    /// blocked while a tutorial holds references.
    /// </summary>
    private void OnLongPressed(Vector2 point)
    {
        if (!IsOperatable(true))
        {
            return;
        }
        if (_isShowTutor)
        {
            return;
        }
        if(_tutorReferenceCount > 0)
        {
            return;
        };
        int col = Mathf.FloorToInt(point.x + 0.5f);
        int row = Mathf.FloorToInt(point.y + 0.5f);
        CellModel cell = level.currentGrid.GetActiveCellAt(row, col);
        if (!Singleton<TutorManager>.Instance.IsAllowMove(cell))
        {
            return;
        }
        if (LevelBottomBar.Current != null && LevelBottomBar.Current.UsingProps(cell))
        {
            return;
        }
        if (cell != null && cell.swapable)
        {
            Element elem = GetElementView(row, col);
            if(elem != null)
            {
                _enlargedElement = elem;
                _enlargedElementOrigScale =  elem.transform.localScale;
                _enlargedElementOrigPosition = elem.transform.localPosition;
                elem.transform.localScale =  new Vector3(2,2,1);
                elem.transform.localPosition = new Vector3(_enlargedElementOrigPosition.x, _enlargedElementOrigPosition.y, _enlargedElementOrigPosition.z - _enlargeOffZ);
            }
            
        } 
    }

    /// <summary>
    /// Refuses swaps blocked by a border, otherwise starts the move animation, asks the engine
    /// whether the swap is valid and schedules OnSwapDone after 0.167 s.
    /// </summary>
    private void DoSwap()
    {
        _swapDirection = new Vector2(_swapPassiveCell.col - _swapActiveCell.col, _swapPassiveCell.row - _swapActiveCell.row);

        Element eleAtFirst = currGridView.GetElement(_swapActiveCell.element);
        Element eleAtSecond = currGridView.GetElement(_swapPassiveCell.element);

        Obstacle obsAtfirst = currGridView.GetObstacle(_swapActiveCell.obstacle);
        Obstacle obsAtsecond = currGridView.GetObstacle(_swapPassiveCell.obstacle);

        // A border between the cells plays a bump animation on the first piece, clears both
        // selections and ends without spending a move.
        if (_engine.grid.IsBorderBlock(_swapActiveCell.row, _swapActiveCell.col, _swapPassiveCell.row - _swapActiveCell.row, _swapPassiveCell.col - _swapActiveCell.col)) {
            eleAtFirst.ShowBorderBlockAnim(_swapDirection);
            if (obsAtfirst != null) {
                obsAtfirst.ShowBorderBlockAnim(_swapDirection);
            }
            _swapActiveCell = null;
            _swapPassiveCell = null;

            SoundManager.Instance.SwapFail();
            return;
        }
        Singleton<TutorManager>.Instance.TutoDone();
        HideSwapHintAim();
        _isSwapping = true;
        
        // Only checks the swap; OnSwapDone commits it with DoSwapping if this returns a pair.
        _currPair = _engine.TrySwapping(_swapActiveCell, _swapPassiveCell);  
        eleAtFirst.ShowMoveAnim(true, _swapDirection);
        // The moving piece is drawn one step in front so it passes over the other piece.
        UpView(eleAtFirst.transform, 1);
        if(obsAtfirst != null){
            obsAtfirst.ShowMoveAnim(true, _swapDirection);
            UpView(obsAtfirst.transform, 1);
        }
        eleAtSecond.ShowMoveAnim(false, -_swapDirection);

        if (obsAtsecond != null) {
            obsAtsecond.ShowMoveAnim(false, -_swapDirection);
        }
        // Called with false for the first leg; OnSwapDone passes true for the return leg of a
        // refused swap.
        gameObject.RunActions(new MTDelayTime(0.167f), new MTCallFuncO(OnSwapDone, false));
        Vector3 effectPos = new Vector3((eleAtFirst.col + eleAtSecond.col) / 2.0f, (eleAtFirst.row + eleAtSecond.row) / 2.0f);
        // Vertical swaps rotate the effect by 90 degrees.
        float zAngle = eleAtFirst.col == eleAtSecond.col ? 90 : 0;
        EffectController.Current.ShowEffectAndDestroy("Effects/Particle/brick_change/brick_move", effectPos, 0, 0.5f, 1.0f, null, null, zAngle);
        // Tracking and sound reflect whether the engine accepted the swap.
        if (_currPair != null)
        {
            GamePlayTracker.Instance.TrackExchangeOperation(_swapActiveCell.row, _swapActiveCell.col, _swapPassiveCell.row, _swapPassiveCell.col, true);
            SoundManager.Instance.SwapAction();
        }
        else
        {
            GamePlayTracker.Instance.TrackExchangeOperation(_swapActiveCell.row, _swapActiveCell.col, _swapPassiveCell.row, _swapPassiveCell.col, false);
            SoundManager.Instance.SwapFail();
        }
    }

    /// <summary>
    /// Called after each swap animation leg; it swaps the view positions, then ends, commits or
    /// reverses depending on the leg and the engine result.
    /// </summary>
    private void OnSwapDone(object reverse)
    {
        // Selections cleared in the meantime mean nothing is left to finish.
        if (_swapActiveCell == null || _swapPassiveCell == null) {
            return;
        }
        Element eleAtFirst = currGridView.GetElement(_swapActiveCell.element);
        Element eleAtSecond = currGridView.GetElement(_swapPassiveCell.element);

        Obstacle obsAtFirst = currGridView.GetObstacle(_swapActiveCell.obstacle);
        Obstacle obsAtSecond = currGridView.GetObstacle(_swapPassiveCell.obstacle);

        if (eleAtFirst != null && eleAtSecond != null) {
            // Views trade x and y, and obstacles follow their elements; on the return leg this
            // trade puts both back.
            eleAtFirst.transform.SwapPositionXY(eleAtSecond.transform);
        }
        if (obsAtFirst != null) {
            Vector3 pos = eleAtFirst.transform.localPosition;
            obsAtFirst.transform.SetPositionXY(pos.x, pos.y);
        }
        if (obsAtSecond != null) {
            Vector3 pos = eleAtSecond.transform.localPosition;
            obsAtSecond.transform.SetPositionXY(pos.x, pos.y);
        }
        // Return leg of a refused swap: pieces settle, z order resets, the hint reappears and
        // input is released.
        if ((bool)reverse) {
            eleAtFirst.ShowStillAnim();
            if (obsAtFirst != null) {
                obsAtFirst.ShowStillAnim();
            }
            currGridView.ResetItemZOrder(eleAtSecond);
            eleAtSecond.ShowStillAnim();
            if (obsAtSecond != null) {
                currGridView.ResetItemZOrder(obsAtSecond);
                obsAtSecond.ShowStillAnim();
            }

            ShowSwapHintAnim();
            _swapActiveCell = null;
            _swapPassiveCell = null;
            _isSwapping = false;
        }
        else if (_currPair != null) {
            // Accepted swap: the engine applies it, a successful switch is announced, selections
            // clear and one move is spent.
            eleAtFirst.ShowStillAnim();
            if (obsAtFirst != null) {
                obsAtFirst.ShowStillAnim();
            }
            if (eleAtSecond != null) {
                eleAtSecond.ShowStillAnim();
            }
            if (obsAtSecond != null) {
                obsAtSecond.ShowStillAnim();
            }
            _engine.DoSwapping(_currPair);

            ModelBinder.OnPropChanged(ModelPropKey.SuccessfulSwitch.ToString());
            _currPair = null;
            _swapActiveCell = null;
            _swapPassiveCell = null;
            _isSwapping = false;
            _level.moves--;
            // Once the move count drops below the configured moves, the play count rises through
            // the once-only guard.
            if (_level.moves < _conf.moves) {
                AddLevelPlayCount();
            }
        } else {
            // Refused swap: pieces animate back and OnSwapDone runs again with reverse set.
            currGridView.ResetItemZOrder(eleAtFirst);
            eleAtFirst.ShowMoveAnim(false, -_swapDirection);
            if (obsAtFirst != null) {
                currGridView.ResetItemZOrder(obsAtFirst);
                obsAtFirst.ShowMoveAnim(false, -_swapDirection);
            }
            eleAtSecond.ShowMoveAnim(true, _swapDirection);
            UpView(eleAtSecond.transform, 1);
            if (obsAtSecond != null) {
                obsAtSecond.ShowMoveAnim(true, _swapDirection);
                UpView(obsAtSecond.transform, 1);
            }
            gameObject.RunActions(new MTDelayTime(0.167f), new MTCallFuncO(OnSwapDone, true));
            Vector3 effectPos = new Vector3((eleAtFirst.col + eleAtSecond.col) / 2.0f, (eleAtFirst.row + eleAtSecond.row) / 2.0f);
            float zAngle = eleAtFirst.col == eleAtSecond.col ? 90 : 0;
            EffectController.Current.ShowEffectAndDestroy("Effects/Particle/brick_change/brick_move_0", effectPos, 0, 0.5f, 1.0f, null, null, zAngle);
        }
    }

    /// <summary>
    /// Restarts the hint timer and does nothing more while a tutorial is active.
    /// </summary>
    private void StartSwapHint()
    {
        StopSwapHint();
        if (TutorManager.isTutorAct())
        {
            return;
        }
        _swapHintCoroutine = CheckSwapHint();
        StartCoroutine(_swapHintCoroutine);
    }

    /// <summary>
    /// Static entry point that does nothing when no controller is alive.
    /// </summary>
    public static void StopHint()
    {
        if(Current != null)
        {
            Current.StopSwapHint();
        }
    }

    /// <summary>
    /// Stops the timer, restores hinted views and forgets the hint pair so a new hint can be
    /// picked.
    /// </summary>
    public void StopSwapHint()
    {
        if(_swapHintCoroutine != null)
        {
            StopCoroutine(_swapHintCoroutine);
            _swapHintCoroutine = null;
        }
        HideSwapHintAim();
        _swapHintPair = null;
    }

    /// <summary>
    /// Replaces the current hint with the given pair right away.
    /// </summary>
    public void ShowSwapHintAnim(SwapablePair pair)
    {
        HideSwapHintAim();
        _swapHintPair = pair;
        ShowSwapHintAnim();
    }

    /// <summary>
    /// Every HINT_INTERVAL seconds, if no hint is showing and input is allowed, shows the first
    /// swappable pair, or else the first sorted bomb when no pair exists.
    /// </summary>
    private IEnumerator CheckSwapHint()
    {
        while (true)
        {
            yield return new WaitForSeconds(GameConfig.HINT_INTERVAL);
            if (_swapHintPair == null && IsOperatable())
            {
                List<SwapablePair> pairs = Engine.Instance.GetAllSwapablePairs(_level.currentGrid.activeRange);
                if (pairs != null && pairs.Count > 0) {
                    // Setting the hint pair blocks further picks until StopSwapHint clears it.
                    _swapHintPair = pairs[0];
                    ShowSwapHintAnim();
                } else {
                    // The bomb hint does not set the hint pair, so it can be shown again on the
                    // next interval.
                    List<CellModel> cells = currGridView.model.GetSortedBombs();
                    if (cells.Count > 0) {
                        ShowBombClickHintAnim(cells[0]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parallel lists: each index holds a hinted element and its obstacle view, which may be null.
    /// </summary>
    List<Obstacle> _swapHintObstacleViews = new List<Obstacle>();
    List<Element> _swapHintElems = new List<Element>();
    /// <summary>
    /// Collects the pieces to animate: the second cell alone when there is no active match,
    /// otherwise every match cell except the second cell's element, each once.
    /// </summary>
    private void ShowSwapHintAnim()
    {
        if (_swapHintPair == null) {
            return;
        }
        CellModel firstCell = _swapHintPair.activeCell;
        CellModel secondCell = _swapHintPair.passiveCell;
        Element eleAtFirst = currGridView.GetElement(firstCell.element);
        Element eleAtSecond = currGridView.GetElement(secondCell.element);
        Obstacle obsAtFirst = currGridView.GetObstacle(firstCell.obstacle);
        Obstacle obsAtSecond = currGridView.GetObstacle(secondCell.obstacle);
        Vector2 direction = new Vector2(secondCell.col - firstCell.col, secondCell.row - firstCell.row);
        _swapHintElems.Clear();
        _swapHintObstacleViews.Clear();
        if (_swapHintPair.activeMatchInfo == null) {
            _swapHintElems.Add(eleAtSecond); 
            _swapHintObstacleViews.Add(obsAtSecond);
        } else {
            List<CellModel> cells = _swapHintPair.activeMatchInfo.matchCells;
            for (int i = 0;i < cells.Count; i++)
            {
                CellModel c = cells[i];
                Element e = currGridView.GetElement(c.element);
                if(!_swapHintElems.Contains(e) && e != eleAtSecond)
                {
                    _swapHintElems.Add(e);
                    _swapHintObstacleViews.Add(currGridView.GetObstacle(c.obstacle));
                }
            }
        }

        // For these three special types only the first element pulses in place; other swaps nudge
        // it toward its partner and pulse the whole match.
        if (_swapHintPair.type == SwapType.Square_Normal || _swapHintPair.type == SwapType.Striped_Normal || _swapHintPair.type == SwapType.Cross_Normal) {
            eleAtFirst.ShowHintAnim(Vector2.zero);
        } else {
            eleAtFirst.ShowHintAnim(direction);
            UpView(eleAtFirst.transform, 1);
            if (obsAtFirst != null) {
                obsAtFirst.ShowHintAnim(direction);
                UpView(obsAtFirst.transform, 1);
            }
            for (int i = 0; i < _swapHintElems.Count; i ++)
            {
                Element ele = _swapHintElems[i];
                ele.ShowHintAnim(Vector2.zero);
                UpView(ele.transform, 1);
                Obstacle obs = _swapHintObstacleViews[i];
                if (obs != null)
                {
                    obs.ShowHintAnim(Vector2.zero);
                    UpView(obs.transform, 1);
                }
            }
        }
    }
    
    /// <summary>
    /// Hints a bomb by pulsing the cell's element in place and bringing it forward.
    /// </summary>
    private void ShowBombClickHintAnim(CellModel cell)
    {
        _swapHintElems.Clear();
        _swapHintObstacleViews.Clear();
        Element eleView = currGridView.GetElement(cell.element);
        if (eleView != null)
        {
            _swapHintElems.Add(eleView);
            eleView.ShowHintAnim(Vector2.zero);
            UpView(eleView.transform, 1);
        }
    }
    /// <summary>
    /// Restores the first piece and every listed piece to still animation and normal z order; it
    /// returns at once when no hint pair is set.
    /// </summary>
    private void HideSwapHintAim()
    {
        if (_swapHintPair == null) {
            return;
        }
        CellModel firstCell = _swapHintPair.activeCell;
        Element eleAtFirst = currGridView.GetElement(firstCell.element);
        Obstacle obsAtFirst = currGridView.GetObstacle(firstCell.obstacle);
        if (eleAtFirst != null) {
            eleAtFirst.ShowStillAnim();
            currGridView.ResetItemZOrder(eleAtFirst);
        }
        if (obsAtFirst != null) {
            obsAtFirst.ShowStillAnim();
            currGridView.ResetItemZOrder(obsAtFirst);
        }
        for (int i = 0; i < _swapHintElems.Count; i++)
        {
            Element ele = _swapHintElems[i];
            if (ele != null)
            {
                ele.ShowStillAnim();
                currGridView.ResetItemZOrder(ele);
            }
            Obstacle obs = _swapHintObstacleViews[i];
            if (obs != null)
            {
                obs.ShowStillAnim();
                currGridView.ResetItemZOrder(obs);
            }
        }
    }

    /// <summary>
    /// Forces the win and lets the round-end handler start the post-win phase.
    /// </summary>
    public void CheatShowJammingWin()
    {
        _level.CheatWin();
        _engine.setCheatRoundEnd();
        OnEngineStateChange(EngineState.RoundEnded);
    }

    /// <summary>
    /// Forces the win and goes straight to rewards without the bonus phase.
    /// </summary>
    public void CheatWin()
    {
        _level.CheatWin();
        _engine.setCheatRoundEnd();
        StartCoroutine(EndAWinningGame(0));
    }

    /// <summary>
    /// First completion: enters JammingTime, schedules the congratulation tip at least 0.3 s later
    /// and reports the pass.
    /// </summary>
    private void OnLevelSucceed()
    {
        jammingTimeDelay = 0.3f;
        PlayStep = LevelPlayStep.JammingTime;
        StartCoroutine(DelayShowWin());
        SoundManager.Instance.PlayJammingTimeBGM();
        settingBar.OnLevelWin();
        GameManager.Instance.GameResult = GameResult.Pass;
        GamePlayTracker.Instance.UploadGamePlayTrack(GameResult.Pass);
        GamePlayTracker.Instance.SaveGamePlayTrackToFile(GameResult.Pass);
    }

    /// <summary>
    /// Waits until the deadline in jammingTimeDelay, which combo animations may push back, then
    /// shows the congratulation tip.
    /// </summary>
    IEnumerator DelayShowWin()
    {
        levelLog.moveStepLeft = _level.moves;
        float delayTime = 0f;
        float timeStamp = Time.time;
        // A deadline already passed gives no wait.
        if (timeStamp < jammingTimeDelay)
        {
            delayTime = jammingTimeDelay - timeStamp;
        }
        yield return new WaitForSeconds(delayTime);
        StopGuideActions();
        PopupPanelManager.Current.ShowCongratulationTip();
        SoundManager.Instance.YouDidIt();
    }

    /// <summary>
    /// Called when the congratulation tip hides; starts the engine's final boom sequence.
    /// </summary>
    public void OnHideCongratulationTip()
    {
        StartCoroutine(Engine.Instance.ShowGrandFinalBoom());
    }

    /// <summary>
    /// Grants one energy and coins, marks the level passed, gives a star unless this is the bonus
    /// level, logs success and shows rewards after the delay.
    /// </summary>
    private IEnumerator EndAWinningGame(float delay)
    {
        GameManager.Instance.User.EnergyStatus.AddEnergy(1, TrackGotSource.LevelReward, false);
        LevelStatus levelStatus = GameManager.Instance.CurrLevelStatus;
        // First-pass tracking is sent only if the level was not passed before.
        if (!levelStatus.IsPass)
        {
            FacebookHelper.Instance.TrackPassLevel(levelStatus.Level);
            GameManager.Instance.AdjustHelper.FirstPassLevel(levelStatus.Level);
        }
        levelStatus.IsPass = true;
        PropertyViewDelayInfo<int> starDelayInfo = null;
        if (GameManager.Instance.CurrLevelStatus != BonusDataManager.Instance.BonusLevelStatus)
        {
            // The star and gold are registered with a float.MaxValue delay before the values are
            // added, and the delay info objects go to UILevelReward.
            starDelayInfo = UserInfo.Current.starPropertyView.AddDelayInfo(float.MaxValue, 1);
            GameManager.Instance.User.StarInfo.AddStar(1, TrackGotSource.PassLevel);
        }else
        {
            BonusDataManager.Instance.PassBonusLevel(GameManager.Instance.CurrLevelStatus.Level);
        }
        PropertyViewDelayInfo<int> goldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, LevelTopBar.Current.CoinReward);
        GameManager.Instance.User.AddCash(LevelTopBar.Current.CoinReward, TrackGotSource.LevelReward);
        
        LevelSuccOrFail(LevelLogResult.Succ);
        yield return new WaitForSeconds(delay);
        UILevelReward.Show(starDelayInfo, goldDelayInfo);
        SoundManager.Instance.PlayLevelWinBGM();
    }

    /// <summary>
    /// Central reaction to engine state: running rounds stop guides and set up generators; ended
    /// rounds lead to win, shuffle, failure or the next turn.
    /// </summary>
    private void OnEngineStateChange(EngineState state)
    {
        if (_engine.isRoundRunning) {
            StopGuideActions();
            // The first argument tells generators whether a swap happened this round; the second
            // is false only during the Start step.
            _level.SetupGenerators(_engine.round.isSwapDoneThisRound, PlayStep != LevelPlayStep.Start);
        } else if (_engine.isRoundEnded) {
            elemMoveSpeedController.Reset();
            if (_level.isComplete) {
                AddLevelPlayCount();
                // In JammingTime each ended round fires remaining bombs, which starts another
                // round, until none remain; then rewards follow.
                bool triggerClock = Engine.Instance.FindExistBombs();

                if (PlayStep == LevelPlayStep.JammingTime)
                {
                    if (triggerClock)
                    {
                        Engine.Instance.TriggerBomb();
                    }
                    else if (isSimulating)
                    {
                        SimRestartLv(true);
                    }
                    else
                    {
                        StartCoroutine(EndAWinningGame(DEFAULT_SHOW_UIREWARD_DELAY));
                    }
                } 
                else
                {
                    // The first time the level is complete, the post-win phase starts instead of
                    // rewards.
                    OnLevelSucceed();
                }
            } else {
                // A dead board is shuffled; if the shuffle changes nothing the level fails
                // immediately.
                bool noMoreSwappable = !_engine.CheckSwappable();
                bool noTriggers = !_level.currentGrid.HasAnyTriggerableElement();
                if (noMoreSwappable && noTriggers) {
                    if (DoShuffle()) {
                        noMoreSwappable = false;
                    }
                    else {
                        LevelEndWithFailure();
                        AddLevelPlayCount();
                        EndLevelThenShowStartBox();
                    }
                }

                // After a failed shuffle both flags stay true, so this block is skipped.
                if (!noMoreSwappable || !noTriggers) {
                    // No moves left or a set fail reason opens the extra-move offer; the
                    // simulation skips it.
                    if(MeetGameOverCondition())
                    {
                        if (!isSimulating)
                        {
                            OnLevelFail();
                        }
                    }
                    else 
                    {
                        // The first check of the level is flagged, then the flag is cleared.
                        inTutor = Singleton<TutorManager>.Instance.CheckActive((int)TutorTriggerMode.OnRoundEnd, 0, _level.id, _level.costMoves, _tutorCheckFirstTime);
                        _tutorCheckFirstTime = false;
                        // Each call runs only if the previous one returned false: start props,
                        // then buffered elements, then guides.
                        if (!inTutor 
                            && !UseStartProps()
                            && !AddElementFromBufferToBoard())
                        {
                            StartGuideActions();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True until the first round-end tutorial check.
    /// </summary>
    bool _tutorCheckFirstTime = true;

    /// <summary>
    /// The level is over if moves reach zero or any fail reason is set.
    /// </summary>
    private bool MeetGameOverCondition()
    {
        if (_level.moves <= 0 )
        {
            return true;
        }
        return _levelFailed != LevelFailReason.None;
    }

    /// <summary>
    /// Fills the log and sends level end and detail tracking.
    /// </summary>
    public void LevelSuccOrFail(LevelLogResult result)
    {
        UpdateLevelLogInfo(result);
        Tracker.Instance.TrackLevelEnd(levelLog);
        Tracker.Instance.TrackLevelDetail(levelLog);
    }

    /// <summary>
    /// Asks the engine to shuffle; changed cells start a shuffle command that blocks input until it
    /// finishes.
    /// </summary>
    public bool DoShuffle()
    {
        List<CellModel> changedCells = _engine.Shuffle();
        if (changedCells != null && changedCells.Count > 0)
        {
            // OnShuffleFinished clears the command and releases input.
            _shuffleCmd = new ShuffleCmd(changedCells);
            _shuffleCmd.DoneEvent += OnShuffleFinished;
            _shuffleCmd.Start();
            levelLog.shuffleCount++;
            return true;
        }
        return false;
    }

    public void OnShuffleFinished(BaseCommand cmd)
    {
        _shuffleCmd = null;
        if (GamePlayTracker.Instance == null)
        {
            MTDebug.LogError("OnShuffleFinished:GamePlayTracker.Instance is null");
        }
        if (_engine == null)
        {
            MTDebug.LogError("OnShuffleFinished:_engine is null");
        }
    }

    /// <summary>
    /// Shows a random skin of the named combo at the viewport centre, hides it after 1.633 s, and
    /// returns that duration; the win tip also waits for it.
    /// </summary>
    public float ShowCombAnim(string animName)
    {
        if (_comboAnim == null)
        {
            return 0;
        }
       
        Spine.Unity.SkeletonAnimation animation = _comboAnim.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        if (animation == null || animation.state == null)
        {
            return 0;
        }

        float animationDuration = 1.633f;

        jammingTimeDelay = animationDuration;

        _comboAnim.transform.SetPositionXY(gridCamera.viewport.centerX,gridCamera.viewport.centerY);
        _comboAnim.transform.SetPositionZ(0);

        EffectController.Current.gridEffectsHolder.AddChild(_comboAnim.transform, false);
        _comboAnim.SetActive(true);
        // The variant count comes from the name: middle and big have their own counts, any other
        // name uses the small count.
        int k= _smallComboNum;
        if (animName == "middle")
        {
            k = _middleComboNum;
        }
        else if (animName == "big")
        {
            k = _bigComboNum;
        }
        string skinName;
        // Draws 1 to k until the name is not excluded; for middle, k is 5 and middle_5 is
        // excluded, leaving 1 to 4.
        do
        {
            int i = UnityEngine.Random.Range(0, k) + 1;
            skinName = animName + "_" + i.ToString();
        }
        while (COMBO_EXCLUDES.Contains(skinName));

        // The skin is set on the skeleton before the animation starts, and LateUpdate applies it
        // in the same frame.
        animation.initialSkinName = skinName;
        animation.Skeleton.SetSkin(skinName);
        animation.state.SetAnimation(0, animName, false);
        animation.LateUpdate();
        _comboAnim.RunActions(new MTDelayTime(animationDuration), new MTCallFunc(() => {
            if (_comboAnim != null)
            {         
                _comboAnim.SetActive(false);
            }
        }));

        SoundManager.Instance.Combo(skinName);

        return animationDuration;
    }

    /// <summary>
    /// Blocks input and quitting for the given seconds; a second call during the wait starts
    /// another timer, and each one sets the flag when it ends.
    /// </summary>
    public void BlockBackBtn(float delay = 0.5f)
    {
        this._isDelayDone = false;
        StartCoroutine(DelayDone(delay));
    }

    private IEnumerator DelayDone(float delay)
    {
        yield return new WaitForSeconds(delay);
        this._isDelayDone = true;
    }

    private void Update()
    {
        // Accumulates frame time for TimeCount.
        _timeCount += Time.deltaTime;
    }

    /// <summary>
    /// Quitting is allowed only when the stored level number is 5 or more.
    /// </summary>
    public bool CanQuitLevel()
    {
        return GameManager.Instance.User.LevelStatus.Level >= 5;
    }

    /// <summary>
    /// Quit needs the delay done, normal input allowed and the level threshold met.
    /// </summary>
    public bool CheckQuitLevel()
    {
        return this._isDelayDone && IsOperatable(true) && CanQuitLevel();
    }

    /// <summary>
    /// Adds one to the stored play count, at most once per loaded level.
    /// </summary>
    private void AddLevelPlayCount()
    {
        if (!_isPlayCountAdded) {
            LevelStatus ls = GameManager.Instance.CurrLevelStatus;
            ls.PlayCount = ls.PlayCount + 1;
            _isPlayCountAdded = true;
        }
    }

    /// <summary>
    /// Ends play, counts the failure and shows the extra-moves box half a second later.
    /// </summary>
    private void OnLevelFail()
    {
        _levelPlayStep = LevelPlayStep.Ended;
        levelLog.failedCount++;
        StartCoroutine(ShowAddFiveBoxWithDelay());
    }

    private IEnumerator ShowAddFiveBoxWithDelay()
    {
        float delay = 0.5f;
        yield return new WaitForSeconds(delay);
        PopupPanelManager.Current.ShowAdd5Box();
    }

    /// <summary>
    /// Adds the bought moves and clears the fail reason, so OnAddFiveLevelHide continues play.
    /// </summary>
    public void OnConfirmAddFive(AddMovesData addMovesData)
    {
        levelLog.addFiveStep++;
        _level.moves += addMovesData.AddMove;
        _levelFailed = LevelFailReason.None;
    }

    //When add5box hide
    public void OnAddFiveLevelHide(AddMovesData addData)
    {
       
        // Continues when moves are positive and no fail reason is set; otherwise the level ends as
        // failed, with a clock animation first if clocks ran out.
        if (_level.moves > 0 && _levelFailed == LevelFailReason.None)  // Add Five to continue playing
        { 
            PlayStep = LevelPlayStep.Playing;
            // Clocks are counted up by the number of added moves.
            _engine.TryTriggerClockCountUp(addData.AddMove);
            // Bombs from the boosters go into the buffer and are placed right away when cells
            // allow.
            this.GiveAddFiveAwards(addData.AddBoosters);
            AddElementFromBufferToBoard();
            // Guides start only if the board is already stable; otherwise they start after the
            // next round.
            if (_engine.isStable)
            {
                StartGuideActions();
            }
        }
        else  // Failed
        {
            LevelEndWithFailure();
            float delayTime = 0;
            // A clock timeout plays the clock animation and delays the fail box by one second.
            if (_levelFailed == LevelFailReason.ClockTimeUp)
            {
                PlayClockTimeOverAnim();
                delayTime = 1f;
            }
            StartCoroutine(ShowFailedBox(delayTime));
        }
    }

    private void LevelEndWithFailure()
    {
        GameManager.Instance.GameResult = GameResult.Fail;
        GamePlayTracker.Instance.UploadGamePlayTrack(GameResult.Fail);
        GamePlayTracker.Instance.SaveGamePlayTrackToFile(GameResult.Fail);
        LevelSuccOrFail(LevelLogResult.Failed);
    }

    /// <summary>
    /// Maps each booster to bomb types and buffers them num times; stripe adds a horizontal and a
    /// vertical bomb per unit, so num 2 buffers four.
    /// </summary>
    private void GiveAddFiveAwards(SystemAwardItem[] boosters)
    {
        for (int i = 0; i < boosters.Length; i++)
        {
            BombType bType1 = BombType.None;
            BombType bType2 = BombType.None;
            SystemAwardItem curBooster = boosters[i];
            if (curBooster.type == SysteItemType.StartProp)
            {
                StartPropType startPropType = (StartPropType)curBooster.subType;
                if (startPropType == StartPropType.Stripe)
                {
                    bType1 = BombType.Horizontal;
                    bType2 = BombType.Vertical;
                }
                else if (startPropType == StartPropType.Square)
                {
                    bType1 = BombType.Cross;
                }
                else if (startPropType == StartPropType.ColorBomb)
                {
                    bType1 = BombType.Color;
                }
            }
            else if (curBooster.type == SysteItemType.Prop)
            {
                PropsType propType = (PropsType)curBooster.subType;
                // Spoon props are granted directly to the user instead of going to the board.
                if (propType == PropsType.Spoon)
                {
                    GameManager.Instance.User.GetAward(curBooster, TrackGotSource.AddMoves);
                }
            }

            for (int m = 0; m < curBooster.num; m++)
            {
                if (bType1 != BombType.None)
                {
                    AddElementToBuffer(ElementModel.CreateBomb(bType1));
                }
                if (bType2 != BombType.None)
                {
                    AddElementToBuffer(ElementModel.CreateBomb(bType2));
                }
            }
        }
    }

    /// <summary>
    /// Plays the time-over animation on active clocks whose subType is 0 or below.
    /// </summary>
    private void PlayClockTimeOverAnim()
    {
        CellModel[] cells = _engine.GetActiveCells(_level.currentGrid, ElementType.Clock, ElementColor.None, false);
        for (int i = 0; i < cells.Length; i++)
        {
            ElementModel elem = cells[i].element;
            if (elem.subType > 0)
            {
                continue;
            }
            Element elemView = currGridView.GetElement(elem);
            elemView.ShowClockElimAnim("Over_over");
        }
    }

    /// <summary>
    /// After the delay, every fourth play count with energy left shows a prop purchase offer
    /// instead of the start box; play count 8 shows it, 7 does not.
    /// </summary>
    private IEnumerator ShowFailedBox(float delay)
    {
        yield return new WaitForSeconds(delay);
        
        int failedCount = GameManager.Instance.CurrLevelStatus.PlayCount;
        int showMorePropBuyNum = 4;
        if (failedCount % showMorePropBuyNum == 0 && GameManager.Instance.User.EnergyStatus.Energy > 0)
        {
            TriggerMorePropBuy();
        }
        else
        {
            EndLevelThenShowStartBox();
        }
    }

    void EndLevelThenShowStartBox()
    {
        SoundManager.Instance.PlayLevelFailBGM();
        PopupPanelManager.Current.ShowStartBox(GameManager.Instance.currLevel, PopupPanelWayType.Normal, ShowStartBoxReason.fromCurrentFailedLevel);
    }

    /// <summary>
    /// Half the time offers a random start prop, otherwise the spoon; the type number 1 or 2 is
    /// passed to the purchase box.
    /// </summary>
    void TriggerMorePropBuy()
    {
        int propTypeToBuy = UnityEngine.Random.value < 0.5f ? 1 : 2;
        
        int propIdToBuy = 0;

        if (propTypeToBuy == 1)
        {
            StartPropType[] startProps = new StartPropType[] { StartPropType.ColorBomb, StartPropType.Square, StartPropType.Stripe };
            propIdToBuy = (int)startProps[UnityEngine.Random.Range(0, startProps.Length)];
        }
        else if (propTypeToBuy == 2)
        {
            PropsType propType = PropsType.Spoon;
            propIdToBuy = (int)propType;
        }

        PropBuyInfo propBuyInfo = new PropBuyInfo(propIdToBuy, propTypeToBuy);
        PopupPanelManager.Current.ShowMorePropBuyBox(propBuyInfo, PopupPanelWayType.Normal); 
    }

    /// <summary>
    /// Called when the purchase box closes; continues to the start box.
    /// </summary>
    public void OnMorePropBuyBoxHide()
    {
        EndLevelThenShowStartBox();
    }
    
    /// <summary>
    /// Hides every nozzle of the current grid.
    /// </summary>
    public void HideAllNozzles()
    {
        List<OutBubbleNozzleModel> nozzles = level.currentGrid.outBubbleNozzles;
        if (nozzles == null || nozzles.Count == 0)
        {
            return;
        }
        foreach (OutBubbleNozzleModel nozzleModel in nozzles)
        {
            OutBubbleNozzle nozzleView = currGridView.GetOutBubbleNozzle(nozzleModel);
            if (nozzleView != null)
            {
                nozzleView.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows a nozzle only when its target cell is active.
    /// </summary>
    private void ShowActiveNozzles()
    {
        List<OutBubbleNozzleModel> nozzles = level.currentGrid.outBubbleNozzles;
        if (nozzles == null || nozzles.Count == 0)
        {
            return;
        }
        foreach (OutBubbleNozzleModel nozzleModel in nozzles)
        {
            OutBubbleNozzle nozzleView = currGridView.GetOutBubbleNozzle(nozzleModel);
            if (nozzleView != null)
            {

                if (level.currentGrid.IsActiveCell(nozzleModel.targetPos.row, nozzleModel.targetPos.col))
                {
                    nozzleView.gameObject.SetActive(true);
                }
            }
        }

    }

    //Preview Move Out	
    public void OnLevelPreviewMoveOut()
    {
        // Called when the requirement preview leaves; starts the opening effects.
        StartOpenningEffect();
    }

    /// <summary>
    /// Curtain opens at once, target icons at 0.9 s, the moves panel at 1 s; the three coroutines
    /// run in parallel.
    /// </summary>
    private void StartOpenningEffect()
    {
        ShowFairyLeftEffect();
        StartCoroutine(PullCurtain());
        StartCoroutine(ShowLevelTargetIcons());
        StartCoroutine(ShowMovesPanel());
    }

    /// <summary>
    /// Plays the open animation on each curtain child; a missing curtain object is skipped.
    /// </summary>
    IEnumerator PullCurtain()
    {
        Transform curtains = bgHolder.Find("CurtainView");
        if (curtains != null)
        {
            for (int i = 0; i < curtains.childCount; i++)
            {
                Spine.Unity.SkeletonAnimation skeletonAnimation = curtains.GetChild(i).GetComponent<Spine.Unity.SkeletonAnimation>();
                skeletonAnimation.state.SetAnimation(0, "open", false);
            }
        }
        yield return null;
    }

    /// <summary>
    /// Shows the target panel, then pops each active slot from zero to 1.2, down to 0.9, then its
    /// saved scale, 0.4 s in total.
    /// </summary>
    IEnumerator ShowLevelTargetIcons()
    {
        float openDelay = 0.9f;
        yield return new WaitForSeconds(openDelay);
        LevelTopBar.Current.GetTargetObj().SetActive(true);
        for (int i = 0; i < 3; i++)
        {
            GameObject req = LevelTopBar.Current.GetRequireObj(i);
            if (!req.activeSelf)
            {
                continue;
            }
            Vector3 scale = req.transform.localScale;
            req.transform.localScale = new Vector3(0, 0, 1);
            req.RunActions(new MTScaleTo(0.2f, 1.2f, 1.2f, 1.0f), new MTScaleTo(0.1f, 0.9f, 0.9f, 1.0f), new MTScaleTo(0.1f, scale));
        }
    }

    /// <summary>
    /// Shows the moves panel after one second if the top bar has one.
    /// </summary>
    IEnumerator ShowMovesPanel()
    {
        float openDelay = 1;
        yield return new WaitForSeconds(openDelay);
        GameObject movesPanel = LevelTopBar.Current.GetMovesPanel();
        if (movesPanel)
        {
            movesPanel.SetActive(true);
        }
    }

    /// <summary>
    /// After 0.1 s plays the fairy entry and moves its renderer above the grid.
    /// </summary>
    IEnumerator ShowFairyEnterEffect()
    {
        yield return new WaitForSeconds(0.1f);
        Transform fairyEnter = bgHolder.Find("fairyEnter");
        if (fairyEnter != null)
        {
            fairyEnter.gameObject.SetActive(true);
            Spine.Unity.SkeletonAnimation skeletonAnimation = fairyEnter.GetComponent<Spine.Unity.SkeletonAnimation>();
            skeletonAnimation.state.SetAnimation(0, "enter1", false);
            Spine.Unity.SkeletonRenderer renderer = fairyEnter.GetComponentInChildren<Spine.Unity.SkeletonRenderer>();
            if (renderer != null)
            {       
                Renderer tempRenderer = renderer.gameObject.GetComponentInChildren<Renderer>();
                if(tempRenderer != null)
                {
                    tempRenderer.sortingLayerName = "AboveGrid";
                }
            }
        }
    }

    /// <summary>
    /// Plays the fairy exit animation and destroys its object after two seconds.
    /// </summary>
    void ShowFairyLeftEffect()
    {
        Transform fairyEnter = bgHolder.Find("fairyEnter");
        if (fairyEnter != null)
        {
            Spine.Unity.SkeletonAnimation skeletonAnimation = fairyEnter.GetComponent<Spine.Unity.SkeletonAnimation>();
            skeletonAnimation.state.SetAnimation(0, "enter2", false);
            fairyEnter.gameObject.RunActions(new MTDelayTime(2f), new MTDestroy(0));
        }
    }

    /// <summary>
    /// Checks targets against the current grid's active range.
    /// </summary>
    public bool TargetCompeleteCurrentScreen()
    {
        return TargetCompeleteInRange(currGridView.model.activeRange);
    }

    /// <summary>
    /// Returns false when no checked mode applies; otherwise false if any cell in range still holds
    /// unfinished work, true otherwise.
    /// </summary>
    public bool TargetCompeleteInRange(GridRange range)
    {
        bool checkMusicNote = _modeInfo.HasType(LevelModeType.ExitMusicNote);
        bool checkEnvelope = _modeInfo.HasType(LevelModeType.FindEnvelope);
        bool checkJam = _modeInfo.HasType(LevelModeType.SprawlJam);
        bool checkTreasure = _modeInfo.HasType(LevelModeType.FindTreasure);
        if (!(checkMusicNote || checkEnvelope || checkJam || checkTreasure))
        {
            return false;
        }
        GridModel gridModel = currGridView.model;
        int rowFrom = range.minRow;
        int rowTo = range.maxRow;
        int colFrom = range.minCol;
        int colTo = range.maxCol;

        CellModel tmpCell;
        for (int i = rowFrom; i <= rowTo; i++)
        {
            for (int j = colFrom; j <= colTo; j++)
            {
                tmpCell = gridModel.GetCellAt(i, j);
                if(tmpCell != null)
                {
                    if(checkMusicNote)
                    {
                        if(tmpCell.HasElement() && tmpCell.element.type == ElementType.MusicNote)
                        {
                            return false;
                        }
                    }
                    if (checkEnvelope)
                    {
                        // An uncollected collection is pending only while its cell still has an
                        // addition.
                        if (tmpCell.HasCollection() && !tmpCell.collectionModel.isCollected && tmpCell.HasAddition())
                        {
                            return false;
                        }
                    }
                    // In jam mode every existing cell must already have jam.
                    if(checkJam && !tmpCell.hasJam)
                    {
                        return false;
                    }
                    if(checkTreasure)
                    {
                        if (tmpCell.HasElement() && tmpCell.element.type == ElementType.Waffle && tmpCell.element.subType == (int)WaffleAscDegree.First)
                        {
                            return false;
                        }
                    }
                }  
            }
        }
        return true;
    }

    /// <summary>
    /// Starts swap hint, direction guide and idle hint together; StopGuideActions stops the same
    /// three.
    /// </summary>
    public void StartGuideActions()
    {
        StartSwapHint();
        StartDirGuide();
        StartIdleHint();
    }

    public void StopGuideActions()
    {
        StopSwapHint();
        StopDirGuide();
        StopIdleHint();
    }

    /// <summary>
    /// Running idle hint coroutine, kept so it can be stopped.
    /// </summary>
    private IEnumerator _fullyIdle;

    /// <summary>
    /// Restarts the idle hint and does nothing more while a tutorial is active.
    /// </summary>
    public void StartIdleHint()
    {
        StopIdleHint();
        if (TutorManager.isTutorAct())
        {
            return;
        }
        StartFullyIdleHint();
    }

    private void StartFullyIdleHint()
    {
        _fullyIdle = CheckAndMakeIdleHint();
        StartCoroutine(_fullyIdle);
    }

    /// <summary>
    /// Every 3 seconds, with 30 percent chance, plays the cotton candy effect on the next cell in a
    /// fixed list, cycling through it.
    /// </summary>
    private IEnumerator CheckAndMakeIdleHint()
    {
        float waitInterval = 3f;
        // The cell list is taken once at start; a null list ends the coroutine at once.
        CellModel[] cells = Engine.Instance.GetActiveCells(level.currentGrid, new Engine.CellFilter(VerifyFullyIdle));
        if (cells != null)
        {
            int index = 0;
            while (true)
            {
                yield return new WaitForSeconds(waitInterval);
                if (UnityEngine.Random.Range(0,100) < 30)
                {
                    CellModel cell = cells[index];
                    if (cell.HasElement() && cell.element.isCottonCandy)
                    {
                        EffectController.Current.ShowEffectAndDestroy("Effects/Particle/CottonCandy/CottonCandy_still", new Vector2(cell.col, cell.row), 0, 1.6f, 1.0f, null, null, 12345);
                    }
                    // The index advances only when an effect was attempted, wrapping back to 0.
                    if (++index >= cells.Length)
                    {
                        index = 0;
                    }
                }

            }
        }
    }

    /// <summary>
    /// Available cells with a cotton candy element.
    /// </summary>
    private bool VerifyFullyIdle(CellModel cell)
    {
        if (cell.available && cell.HasElement() && cell.element.isCottonCandy)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stops the idle hint coroutine.
    /// </summary>
    public void StopIdleHint()
    {
        StopFullyIdleHint();
    }

    private void StopFullyIdleHint()
    {
        if (_fullyIdle != null)
        {
            StopCoroutine(_fullyIdle);
            _fullyIdle = null;
        }
    }

    /// <summary>
    /// Fills the level log; outside the launcher scene flow it does nothing.
    /// </summary>
    public void UpdateLevelLogInfo(LevelLogResult result)
    {
        if (!GameManager.Instance.isLauncherScene())
        {
            return;
        }
        // Adds the time since the last update to stored play time and starts a new slice.
        if (GameManager.Instance.User != null && GameManager.Instance.CurrLevelStatus != null)
        {
            long levelPlayTimeSpan = GameManager.Instance.CurrSceneTimeCount - _levelPlayTimeCount;
            GameManager.Instance.CurrLevelStatus.PlayTime = GameManager.Instance.CurrLevelStatus.PlayTime + levelPlayTimeSpan;
            _levelPlayTimeCount = GameManager.Instance.CurrSceneTimeCount;
        }

        if (levelLog == null)
        {
            return;
        }

        string targetInfo = string.Empty;
        List<TargetModel> targets = _level.targets;
        for (int i = 0; i < targets.Count; i++)
        {
            TargetModel target = targets[i];
            if (!target.isComplete)
            {
                // Unfinished targets log type, eliminated and required counts; finished ones log
                // the required count twice.
                targetInfo += string.Format("{0}.{1}.{2};", (int)target.type, target.numElim, target.numReq);
            }
            else
            {
                targetInfo += string.Format("{0}.{1}.{2};", (int)target.type, target.numReq, target.numReq);
            }
        }
        // The final semicolon is removed, so two targets give entries like 1.3.10;2.5.5.
        if (targetInfo.Length > 0)
        {
            targetInfo = targetInfo.Substring(0, targetInfo.Length - 1);
        }
        levelLog.targetInfo = targetInfo;
        levelLog.result = result;
        levelLog.challengeCount = GameManager.Instance.CurrLevelStatus.PlayCount;
        levelLog.coinObtained = LevelTopBar.Current.CoinReward;
        levelLog.timePassed = GameManager.Instance.CurrSceneTimeCount;

        // Keeps the higher of the stored and current remaining moves.
        if (_level.moves > levelLog.moveStepLeft)
        {
            levelLog.moveStepLeft = _level.moves;
        }
    }

    /// <summary>
    /// Bound in Awake to the level moves property; copies the model's moves into the log.
    /// </summary>
    public void OnMoveChanged(object value)
    {
        if (levelLog != null) {
            levelLog.currMoves = _level.moves;
        }
    }

    /// <summary>
    /// Speeds up falling elements when the board stays unstable over many passes; limits are
    /// tighter in normal play.
    /// </summary>
    public void UpdateElementMoveSpeedInfo(int unstableTimes)
    {
        int checkingBeginTimes = 3;
        float defaultMoveSpeedFactor = 1.3f;

        if (_levelPlayStep == LevelPlayStep.JammingTime)
        {
            checkingBeginTimes = 2;
            defaultMoveSpeedFactor = 1.5f;
        }
        // Normal play: 5 passes gives 1.2, 7 would give 1.4 but is capped at 1.3; in JammingTime
        // the start is 2 and the cap 1.5.
        if (unstableTimes > checkingBeginTimes)
        {
            float moveSpeedFactor = 1.0f + 0.1f * (unstableTimes - checkingBeginTimes);
            moveSpeedFactor = Mathf.Min(moveSpeedFactor, defaultMoveSpeedFactor);
            elemMoveSpeedController.UpdateSpeed(moveSpeedFactor);
            // In JammingTime the common generator is enabled when the count first passes the
            // start, at 3 passes.
            if (unstableTimes - checkingBeginTimes == 1 && _levelPlayStep == LevelPlayStep.JammingTime)
            {
                LevelController.Current.level.ItemGeneratorManager.EnableCommonGenerator();
            }
        } 
    }
}
