// Stand-in for Unity's UI, event system and UnityEvent (UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.Events), which can't be had here. There is no input module: the host sends pointer
// events with ExecuteEvents.Execute, as an input module would.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray())
            {
                listener();
            }
        }

        internal UnityEvent Clone() => new UnityEvent { listeners = new List<UnityAction>(listeners) };
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    /// <summary> Holds the current selection; selecting another object sends OnDeselect to the previous one. </summary>
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            var previous = currentSelectedGameObject;
            if (selected == previous)
            {
                return;
            }
            currentSelectedGameObject = selected;
            if (previous != null)
            {
                // Only the deselect is sent; Unity's EventSystem also sends OnSelect to the newly
                // selected object, which this stub never does.
                ExecuteEvents.Execute(previous, new BaseEventData(this), ExecuteEvents.deselectHandler);
            }
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, e) => h.OnPointerExit((PointerEventData)e);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, e) => h.OnDeselect(e);

        /// <summary> Calls functor on each handler of type T on target, while target is active. </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            // Only the GameObject's activity is checked; Unity also skips handlers on disabled
            // behaviours.
            var handlers = target.activeInHierarchy ? target.components.OfType<T>().ToArray() : new T[0];
            foreach (var handler in handlers)
            {
                functor(handler, eventData);
            }
            return handlers.Length > 0;
        }
    }
}

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public float colorMultiplier;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public ColorBlock colors { get; set; } = new ColorBlock { colorMultiplier = 1 };

        public void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    /// <summary> A pointer click invokes onClick while the button is interactable. </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Only interactable is checked here. Unity's Button also requires the left mouse
            // button and an active, enabled component, and a CanvasGroup that is not interactable
            // blocks it.
            if (interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable
    {
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Password }

        public string text { get; set; } = "";

        public ContentType contentType { get; set; }

        /// <summary> Nothing is drawn here, so there is no label to bring up to date. </summary>
        public void ForceLabelUpdate()
        {
        }
    }
}
