// Stand-in for Cinema Director's CutsceneItemAttribute: marks a cutscene item with its editor menu category, label and genres.
using System;

namespace CinemaDirector
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CutsceneItemAttribute : Attribute
    {
        public CutsceneItemAttribute(string category, string label, params CutsceneItemGenre[] genres)
        {
        }
    }
}
