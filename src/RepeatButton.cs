/*
 * Raises onLongPress repeatedly while the pointer is held on the object, with no click events;
 * releasing or leaving the object stops it at once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;

namespace GeneralBehaviour
{
    public class RepeatButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public float interval = 0.1f;
        public float delay = 1f;
        public UnityEvent onLongPress = new UnityEvent();
        bool isPointDown = false; float lastInvokeTime;
        float pointDownTime;
        void Start()
        {
            // Replaces any Inspector value with 0.1 s.
            delay = 0.1f;
        }

        void Update()
        {
            if (isPointDown == true)
            {
                if (Time.time - pointDownTime < delay)
                {
                    return;
                }
                // lastInvokeTime is not reset on press, so the first repeat fires as soon as delay
                // has passed, provided the previous repeat lies more than interval back.
                if (Time.time - lastInvokeTime > interval)
                {
                    onLongPress.Invoke();
                    lastInvokeTime = Time.time;
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            isPointDown = true;
            pointDownTime = Time.time;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isPointDown = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isPointDown = false;
        }
    }
}
