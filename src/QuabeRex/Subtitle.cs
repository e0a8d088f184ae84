/*
 * Holds one subtitle cue: its display window and its text.
 */
namespace QuabeRex
{
    using System;

    public class Subtitle
    {
        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public string Text { get; set; }
    }
}
