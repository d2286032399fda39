// Stand-in for Fingers (DigitalRubyShared), the asset-store touch-gesture library: the base of the
// gestures. FingersScript hands each touch to the gestures that track it; a gesture reports its
// result through StateUpdated and is back to Possible for the next touch.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DigitalRubyShared
{
    public delegate void GestureRecognizerStateUpdatedDelegate(GestureRecognizer gesture);

    public enum GestureRecognizerState
    {
        Possible,
        Ended,
        Failed
    }

    public abstract class GestureRecognizer
    {
        public event GestureRecognizerStateUpdatedDelegate StateUpdated;

        public GestureRecognizerState State { get; private set; }

        /// <summary>
        /// The object the gesture listens on; null listens everywhere.
        /// </summary>
        public object PlatformSpecificView { get; set; }

        public int MinimumNumberOfTouchesToTrack { get; set; } = 1;

        public int MaximumNumberOfTouchesToTrack { get; set; } = 1;

        /// <summary>
        /// One touch from its first point to its last.
        /// </summary>
        internal abstract void ProcessTouch(Vector2[] points);

        protected void EndTouch(GestureRecognizerState state)
        {
            State = state;
            if (StateUpdated != null)
            {
                Engine.Run(() => StateUpdated(this));
            }
            State = GestureRecognizerState.Possible;
        }
    }
}
