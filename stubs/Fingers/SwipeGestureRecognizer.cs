// Stand-in for Fingers' SwipeGestureRecognizer (DigitalRubyShared): works out from a touch's points
// whether it was a swipe and which way it went, when the touch ends.
using System;
using UnityEngine;

namespace DigitalRubyShared
{
    public enum SwipeGestureRecognizerDirection
    {
        Any,
        Left,
        Right,
        Up,
        Down
    }

    /// <summary>
    /// GroceryStoreManager only declares a field of it; this stand-in's swipes always end when the touch ends.
    /// </summary>
    public enum SwipeGestureRecognizerEndMode
    {
    }

    public class SwipeGestureRecognizer : GestureRecognizer
    {
        /// <summary>
        /// Shortest move, first point to last, that counts as a swipe (screen units).
        /// </summary>
        const float MinimumDistance = 30f;

        /// <summary>
        /// How many times the move along the swipe's axis must exceed the move across it.
        /// </summary>
        public float DirectionThreshold { get; set; } = 1.5f;

        /// <summary>
        /// Which way the last swipe went; Any when it was not a swipe.
        /// </summary>
        public SwipeGestureRecognizerDirection EndDirection { get; private set; }

        // Rule: Ended when the first-to-last move is at least MinimumDistance long and one axis's move is
        // at least DirectionThreshold times the other's; the direction is that axis's sign; else Failed.
        internal override void ProcessTouch(Vector2[] points)
        {
            float dx = points[points.Length - 1].x - points[0].x;
            float dy = points[points.Length - 1].y - points[0].y;
            EndDirection = SwipeGestureRecognizerDirection.Any;
            if (Math.Sqrt(dx * dx + dy * dy) >= MinimumDistance)
            {
                if (Math.Abs(dx) >= DirectionThreshold * Math.Abs(dy))
                {
                    EndDirection = dx > 0 ? SwipeGestureRecognizerDirection.Right : SwipeGestureRecognizerDirection.Left;
                }
                else if (Math.Abs(dy) >= DirectionThreshold * Math.Abs(dx))
                {
                    EndDirection = dy > 0 ? SwipeGestureRecognizerDirection.Up : SwipeGestureRecognizerDirection.Down;
                }
            }
            EndTouch(EndDirection == SwipeGestureRecognizerDirection.Any ? GestureRecognizerState.Failed : GestureRecognizerState.Ended);
        }
    }
}
