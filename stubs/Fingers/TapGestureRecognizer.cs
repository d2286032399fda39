// Stand-in for Fingers' TapGestureRecognizer (DigitalRubyShared): a touch that ends near where it began.
using System;
using UnityEngine;

namespace DigitalRubyShared
{
    public class TapGestureRecognizer : GestureRecognizer
    {
        /// <summary>
        /// Farthest a tap's touch may stray from its first point (screen units).
        /// </summary>
        const float MaximumDistance = 10f;

        internal override void ProcessTouch(Vector2[] points)
        {
            bool near = true;
            foreach (var point in points)
            {
                float dx = point.x - points[0].x, dy = point.y - points[0].y;
                near &= Math.Sqrt(dx * dx + dy * dy) <= MaximumDistance;
            }
            EndTouch(near ? GestureRecognizerState.Ended : GestureRecognizerState.Failed);
        }
    }
}
