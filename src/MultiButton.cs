/*
 * Pointer handler that raises onClickDown on press and onLongPress repeatedly while held. Each
 * press ends with at most one of onClickUp or onClickCancel, whichever of releasing or leaving the
 * object comes first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;

namespace GeneralBehaviour
{
    public class MultiButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public float interval = 0.1f;
        public float delay = 1f;
        public UnityEvent onLongPress = new UnityEvent();
        public UnityEvent onClickDown = new UnityEvent();
        public UnityEvent onClickUp = new UnityEvent();
        public UnityEvent onClickCancel = new UnityEvent();
        bool isPointDown = false; float lastInvokeTime;
        float pointDownTime;
        void Start()
        {
            // Overrides any Inspector value, so repeats begin 0.1 s after the press.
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
                // With interval 0.1 and a press at t=5.0, the first repeat fires on the first
                // frame at or after 5.1, and later repeats fire on frames more than 0.1 s apart.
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
            onClickDown?.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isPointDown)
            {
                isPointDown = false;
                onClickUp?.Invoke();
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (isPointDown)
            {
                onClickCancel?.Invoke();
                isPointDown = false;
            }
        }
    }

}
