// Stand-in for Fingers' FingersScript (DigitalRubyShared): the scene's one gesture hub. Unity's touch
// input is not here; the host feeds touches through FeedTouches.
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
    public class FingersScript : MonoBehaviour
    {
        readonly List<GestureRecognizer> gestures = new List<GestureRecognizer>();

        /// <summary>
        /// The scene's FingersScript, made on first use when there is none.
        /// </summary>
        public static FingersScript Instance
        {
            get
            {
                FingersScript found = FindObjectOfType<FingersScript>();
                if (found == null)
                {
                    found = new GameObject("FingersScript").AddComponent<FingersScript>();
                }
                return found;
            }
        }

        public void AddGesture(GestureRecognizer gesture)
        {
            gestures.Add(gesture);
        }

        /// <summary>
        /// One touch over the view: it begins at the first point, moves through the middle ones and ends
        /// at the last. Every gesture on that view (or on none) that tracks a single touch gets it.
        /// </summary>
        public void FeedTouches(GameObject view, params Vector2[] points)
        {
            if (points.Length == 0)
            {
                return;
            }
            foreach (var gesture in gestures.ToArray())
            {
                bool onView = gesture.PlatformSpecificView == null || gesture.PlatformSpecificView == (object)view;
                if (onView && gesture.MinimumNumberOfTouchesToTrack <= 1 && gesture.MaximumNumberOfTouchesToTrack >= 1)
                {
                    gesture.ProcessTouch(points);
                }
            }
        }
    }
}
