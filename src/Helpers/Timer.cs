using UnityEngine;

namespace Game.Helpers
{
    /// <summary>
    /// Polled once a frame: Tick returns true each time the interval has elapsed, at most
    /// repeats times (-1: without end).
    /// </summary>
    public class Timer
    {
        private readonly float _interval;
        private int _repeats;
        private float _elapsed;

        public Timer(float interval, int repeats = -1)
        {
            _interval = interval;
            _repeats = repeats;
        }

        // A negative deltaTime stands for the frame's Time.deltaTime.
        public bool Tick(float deltaTime = -1f)
        {
            if (_repeats == 0)
            {
                return false;
            }

            _elapsed += deltaTime < 0f ? Time.deltaTime : deltaTime;
            if (_elapsed < _interval)
            {
                return false;
            }

            // The remainder is kept, so the ticks keep pace with time; a long frame gives one tick.
            _elapsed = _interval > 0f ? _elapsed % _interval : 0f;
            if (_repeats > 0)
            {
                _repeats--;
            }

            return true;
        }
    }
}
