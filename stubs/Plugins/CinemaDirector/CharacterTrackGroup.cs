// Stand-in for Cinema Director's CharacterTrackGroup: an actor track group whose actor is a character.
namespace CinemaDirector
{
    public class CharacterTrackGroup : ActorTrackGroup
    {
    }
}
