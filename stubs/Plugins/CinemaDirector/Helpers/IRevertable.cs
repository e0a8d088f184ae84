// Stand-in for Cinema Director's IRevertable: an item that can record the state it changes so the cutscene can put it back.
namespace CinemaDirector.Helpers
{
    public interface IRevertable
    {
        RevertMode RuntimeRevertMode { get; }
        RevertInfo[] CacheState();
    }
}
