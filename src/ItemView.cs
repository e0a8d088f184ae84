using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;
using Spine;
using Spine.Unity;

/// <summary>
/// Base view of a board item (elements and obstacles): a container at the item's cell holding the
/// pooled Spine art. Subclasses pick the skin from the model and play their animations through
/// ShowAnim.
/// </summary>
public abstract class ItemView : MonoBehaviour
{
    protected ItemModel _model;
    protected SkeletonAnimation _anim;
    protected string _animPrefix = string.Empty;
    protected float _zOffset;

    private bool _isGridMasked;
    private GameObject _pooledObj;
    private bool _isAnimated;

    /// <summary>
    /// Set once the art is under the container. The item shows its state on its first frame, when
    /// the grid views all exist; an animation started before then keeps playing in the item's skin.
    /// </summary>
    public ItemModel model
    {
        get { return _model; }
        set
        {
            _model = value;
            InitView();
        }
    }

    public SkeletonAnimation anim
    {
        get { return _anim; }
    }

    public int row
    {
        get { return _model.row; }
    }

    public int col
    {
        get { return _model.col; }
    }

    public GameObject pooledObj
    {
        get { return _pooledObj; }
        set { _pooledObj = value; }
    }

    /// <summary>
    /// A masked item only shows inside the part of the board the camera shows.
    /// </summary>
    public bool isGridMasked
    {
        get { return _isGridMasked; }
        set
        {
            _isGridMasked = value;
            if (LevelController.Current == null || LevelController.Current.gridMask == null)
            {
                return;
            }
            if (_isGridMasked)
            {
                LevelController.Current.gridMask.MaskGameObject(gameObject);
            }
            else
            {
                LevelController.Current.gridMask.UnmaskGameObject(gameObject);
            }
        }
    }

    protected virtual void Start()
    {
        if (_isAnimated)
        {
            UpdateAnimSkin();
        }
        else
        {
            UpdateView();
        }
    }

    public abstract void UpdateHolder(Grid grid);

    protected abstract void UpdateAnimSkin(string animName = null, bool loop = false, float startTime = 0f);

    protected virtual void InitView()
    {
        _animPrefix = string.Empty;
        _zOffset = 0f;
        if (_anim != null)
        {
            _anim.AnimationState.Complete -= OnAnimCompleteDelegate;
        }
        _anim = GetComponentInChildren<SkeletonAnimation>(true);
        if (_anim != null)
        {
            _anim.AnimationState.Complete += OnAnimCompleteDelegate;
        }
    }

    public virtual void UpdateView()
    {
        UpdateAnimSkin();
    }

    /// <summary>
    /// Hook for animations that chain on when one ends; the base view chains nothing.
    /// </summary>
    public virtual void OnAnimCompleteDelegate(TrackEntry trackEntry)
    {
    }

    /// <summary>
    /// Runs once the break animation of a hit has played: a dead item's view leaves the board
    /// (unless something else, like a flight to the targets, has already taken it off the grid),
    /// a live one shows its new state.
    /// </summary>
    public virtual void OnHPChange()
    {
        if (!_model.isDead)
        {
            UpdateView();
            return;
        }
        Grid grid = LevelController.Current.currGridView;
        ItemView kept;
        if (grid.items.TryGetValue(_model, out kept) && kept == this)
        {
            grid.DestroyItem(this, true);
        }
    }

    /// <summary>
    /// False when the hit counted for no target (index below 0), so no copy flies to the targets.
    /// </summary>
    public virtual bool ShowCollectAnim(int index)
    {
        return index >= 0;
    }

    /// <summary>
    /// Before the pooled art goes back to the pool (or the view is taken over by a flight), its
    /// skeleton stops reporting to this view and pending actions stop.
    /// </summary>
    public void OnRecycled()
    {
        if (_anim != null)
        {
            _anim.AnimationState.Complete -= OnAnimCompleteDelegate;
        }
        this.StopAllActions();
        if (_pooledObj != null)
        {
            _pooledObj.StopAllActions();
        }
    }

    /// <summary>
    /// Higher rows sit further back, so a piece overlapping the row above is drawn over it.
    /// </summary>
    public void AdjustZOrder(Grid grid)
    {
        int order = _model.row * grid.model.colSpan + _model.col;
        transform.SetPositionZ(_zOffset - order * LevelController.Current.GridZInterval, true);
    }

    public void ShowAnim(string name, bool loop = false, float startTime = 0f)
    {
        if (_anim == null)
        {
            return;
        }
        _isAnimated = true;
        TrackEntry entry = _anim.AnimationState.SetAnimation(0, name, loop);
        if (startTime > 0f)
        {
            entry.TrackTime = startTime;
        }
    }

    public void AddAnim(string name, bool loop)
    {
        if (_anim == null)
        {
            return;
        }
        _anim.AnimationState.AddAnimation(0, name, loop, 0f);
    }

    /// <summary>
    /// Puts on the skin and, when animName is given, plays it; without one the current animation
    /// goes on in the new skin.
    /// </summary>
    protected void SetAnimSkin(string skin, string animName, bool loop, float startTime)
    {
        if (_anim == null)
        {
            return;
        }
        _anim.Skeleton.SetSkin(skin);
        _anim.Skeleton.SetToSetupPose();
        if (animName != null)
        {
            ShowAnim(animName, loop, startTime);
        }
    }

    /// <summary>
    /// The suffix of a directional animation, e.g. "_up" for (0, 1); reverse names the opposite
    /// side. No direction gives no suffix.
    /// </summary>
    protected string GetDirectionalName(Vector2 direction, bool reverse = false)
    {
        if (reverse)
        {
            direction = -direction;
        }
        if (direction.y > 0)
        {
            return "_up";
        }
        if (direction.y < 0)
        {
            return "_down";
        }
        if (direction.x < 0)
        {
            return "_left";
        }
        if (direction.x > 0)
        {
            return "_right";
        }
        return string.Empty;
    }

    protected virtual void OnDestroy()
    {
        if (_anim != null)
        {
            _anim.AnimationState.Complete -= OnAnimCompleteDelegate;
        }
    }
}
