/*
 * Runs action and then deactivates its own GameObject when the event system deselects it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace GeneralBehaviour
{
    public class OnDeselectActionBtn : MonoBehaviour, IDeselectHandler
    {
        public UnityEvent action;

        public void OnDeselect(BaseEventData eventData)
        {
            action?.Invoke();
            this.gameObject.SetActive(false);
        }
    }
}
