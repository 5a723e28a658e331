// Stand-in for RTEditor's UpdateLayout, which can't be had here: the plain layout rebuild that
// StringInputWinManager asks for and then measures.
using UnityEngine;

namespace RTEditor
{
    public class UpdateLayout : MonoBehaviour
    {
        /// <summary>
        /// Lays the active children out top to bottom and makes this RectTransform as tall as they
        /// are together. The stand-in always lays out at once, whatever force says.
        /// </summary>
        public void Refresh(bool force)
        {
            float top = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i) is RectTransform item && item.gameObject.activeSelf)
                {
                    item.localPosition = new Vector3(item.localPosition.x, -top, item.localPosition.z);
                    top += item.rect.height;
                }
            }
            ((RectTransform)transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, top);
        }
    }
}
