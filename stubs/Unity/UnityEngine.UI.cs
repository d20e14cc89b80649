// A plain stand-in for Unity's UI and events: only what src/ and the host call.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction listeners;

        public void AddListener(UnityAction call) => listeners += call;

        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Image : Component
    {
        public RectTransform rectTransform = new();
    }

    public class RawImage : Component
    {
        public Texture texture;
    }

    public class Text : Component
    {
        public string text = string.Empty;
    }

    public class Button : Component
    {
        public UnityEvent onClick = new();
    }
}
