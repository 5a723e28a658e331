/*
 * Forwards pointer down to pressEvent and pointer up to releaseEvent, keeping no state; the ?.
 * skips an event that is null.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace GeneralBehaviour
{
    public class PressSwitchButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public UnityEvent pressEvent;
        public UnityEvent releaseEvent;

        public void OnPointerDown(PointerEventData eventData)
        {
            pressEvent?.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            releaseEvent?.Invoke();
        }


    }
}
