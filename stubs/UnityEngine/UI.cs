// Stand-in for the Unity engine (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): plain widgets and
// events; the host presses buttons with onClick.Invoke() and pointers with OnPointerDown.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public class EventSystem : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is ignored and no pointer data is kept, unlike Unity's
        /// PointerEventData.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public TextAnchor alignment;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] Vector2 position = new Vector2(0, 1);

        public ScrollRectEvent onValueChanged { get; } = new ScrollRectEvent();

        /// <summary>Setting a different position raises onValueChanged at once.</summary>
        public Vector2 normalizedPosition
        {
            set
            {
                if (value.x != position.x || value.y != position.y)
                {
                    position = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        /// <summary>
        /// Empty body in this stub, since nothing scrolls; Unity's StopMovement zeroes the scroll
        /// rect's velocity.
        /// </summary>
        public void StopMovement()
        {
        }
    }
}
