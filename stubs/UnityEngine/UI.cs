// Stand-in for Unity's UI and component types the scripts use: UnityEngine.Events (UnityEvent,
// UnityAction), UnityEngine.UI (Button, Image, RawImage, Text), CanvasGroup, ParticleSystem, AudioSource,
// and TextMeshPro's TextMeshProUGUI. They keep their state; nothing is drawn or heard (sounds are printed).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public bool isEmitting
        {
            // Equals isPlaying in this stub; in Unity, Stop ends emission at once, while isPlaying
            // stays true until the live particles die.
            get { return isPlaying; }
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("[sound] " + (clip != null ? clip.name : "none"));
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;

        /// <summary>
        /// The Image on the button's own object.
        /// </summary>
        public Image image
        {
            // Adds an Image when none exists; Unity instead returns the target graphic cast to
            // Image, which can be null.
            get { return GetComponent<Image>() ?? gameObject.AddComponent<Image>(); }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
