// Stands in for Unity's UI (UnityEngine.UI) and UnityEvent here: images, texts, buttons and a scroll view.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public float preferredWidth
        {
            // The sprite's rect width is returned unchanged; Unity's Image divides it by the
            // image's pixels per unit.
            get { return sprite != null ? sprite.rect.width : 0; }
        }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Button : MonoBehaviour
    {
        [NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;

        public Image image
        {
            get { return GetComponent<Image>(); }
        }

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition = 1;
    }
}
