// Stand-in for Cinema Director's RevertMode: whether a revertable item's changes are undone when the cutscene ends.
namespace CinemaDirector
{
    public enum RevertMode
    {
        Revert,
        Finalize
    }
}
