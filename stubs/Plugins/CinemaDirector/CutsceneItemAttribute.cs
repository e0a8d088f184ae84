// Stand-in for Cinema Director's CutsceneItemAttribute: the editor menu category, label and genres of a cutscene item.
using System;

namespace CinemaDirector
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CutsceneItemAttribute : Attribute
    {
        private readonly string _category;
        private readonly string _label;
        private readonly CutsceneItemGenre[] _genres;

        public CutsceneItemAttribute(string category, string label, params CutsceneItemGenre[] genres)
        {
            _category = category;
            _label = label;
            _genres = genres;
        }

        public string Category { get { return _category; } }
        public string Label { get { return _label; } }
        public CutsceneItemGenre[] Genres { get { return _genres; } }
    }
}
