// Stand-in for Cinema Director's CutsceneItemGenre: the kinds of track a cutscene item belongs on.
namespace CinemaDirector
{
    public enum CutsceneItemGenre
    {
        GlobalItem,
        ActorItem,
        CharacterItem,
        TransformItem
    }
}
