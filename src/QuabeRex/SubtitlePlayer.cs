/*
 * Shows parsed subtitles in a UI Text in step with game time. Play parses the Subtitle string and
 * starts the clock. Update then walks the cues in order, showing each from its start and clearing
 * it after its end, and stops after the last. Pause and UnPause shift the start time by the paused
 * span so the cues keep their place.
 */
namespace QuabeRex
{
    using UnityEngine;
    using UnityEngine.UI;

    public class SubtitlePlayer : MonoBehaviour
    {
        [SerializeField, Tooltip("Text component to display subtitle.")]
        Text _text;

        enum State
        {
            Playing,
            Paused,
            Stopped
        }

        State _state = State.Stopped;

        float _startTime;
        float _pauseTime;
        Subtitle[] _subs;
        /// <summary>
        /// Index of the next cue; it only ever advances, so cues are shown in array order.
        /// </summary>
        int _cur;

        public string Subtitle { get; set; }

        public void Play()
        {
            _text.text = string.Empty;
            _startTime = Time.time;
            _subs = SubRipParser.Parse(this.Subtitle);
            _cur = 0;
            _state = State.Playing;
        }

        public void Pause()
        {
            if (_state == State.Playing)
                _pauseTime = Time.time;
            _state = State.Paused;
        }

        public void UnPause()
        {
            if (_state == State.Paused)
            {
                // For example, with a start of 10s, a pause at 15s and a resume at 20s, the start
                // becomes 15s, so the timestamp picks up again at 5s.
                _startTime += Time.time - _pauseTime;
                _state = State.Playing;
            }
        }

        public void Stop()
        {
            _state = State.Stopped;
        }

        void Update()
        {
            if (_state == State.Playing)
            {
                float timeStamp = Time.time - _startTime;

                if (_cur < _subs.Length)
                {
                    Subtitle sub = _subs[_cur];

                    // The comparisons are strict, so a cue appears only once its start has passed
                    // and is cleared on the first frame after its end, with at most one cue
                    // advancing per frame.
                    if (timeStamp > sub.EndTime.TotalSeconds)
                    {
                        _text.text = string.Empty;
                        _cur++;
                    }
                    else if (timeStamp > sub.StartTime.TotalSeconds)
                    {
                        _text.text = sub.Text;
                    }
                }
                else
                {
                    _state = State.Stopped;
                }
            }
        }
    }
}
