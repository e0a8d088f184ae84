/// <summary>
/// Base for helper target choice; higher values mean higher priority, and subclasses must override
/// GetCellPriority.
/// </summary>
public class TargetFinder{

    /* Very important targets, e.g. entrance/exit tunnels. */
    public const int FORCED_TARGET = 1000;  // always show the targets on screen
    public const int COLLECT_TARGET = 900;
    public const int SPRAW_JAM = 900;
    public const int FIND_TOYS = 900;

    /* ingredients */
    public const int OBSTALCES_OVER_MUSICNOTE = 900;
    public const int CELL_TOWARDS_MUSICNOTE_EXIT = 900;
    public const int REACH_LOLLIPOP = 900;


    /* reference target */
    // CertainItems like 'Candy', 'BombL', etc.  
    public const int DEFAULT_CERTAIN_ITEMS = 500;

    public const int DEFAULT_TARGET = 400;  // the default target that all the items have this value

    protected int _priority;

    public TargetFinder() {
        _priority = 0;
    }

    public virtual void Setup() {

    }

    /// <summary>
    /// The base returns -1, below every priority constant, so an unoverridden finder never outranks
    /// a real target.
    /// </summary>
    public virtual int GetCellPriority(CellModel cell, CellModel fishCell) {
        MTDebug.LogError("should not be here!!");
        return -1;
    }

    public int Priority {
        set {
            _priority = value;
        }
        get {
            return _priority;
        }
    }
}
