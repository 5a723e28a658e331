/*
 * Shows a tip Text while the pointer is over this object and hides it when the pointer leaves. If
 * none is assigned, Start takes the first Text on this object or its children and hides it at
 * startup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GeneralBehaviour
{
    public class ButtonHoverTips : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Text tipsText;

        public void OnPointerEnter(PointerEventData eventData)
        {
            tipsText.gameObject.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            tipsText.gameObject.SetActive(false);
        }

        void Start()
        {
            if (tipsText == null)
            {
                tipsText = transform.GetComponentInChildren<Text>();
            }
            if (tipsText != null)
            {
                tipsText.gameObject.SetActive(false);
            }
        }
    }
}
