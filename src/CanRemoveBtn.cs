/*
 * Turns a long press into an edit mode that reveals a child named RemoveBtn. Pointer down starts
 * timing; once the press lasts over 1.2 seconds, Update moves the remove button to the last
 * sibling so it draws on top, shows and selects it, and disables this object's own Button. Pointer
 * up only ends the press, so edit mode lasts until CancelEditMode reverses those steps.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GeneralBehaviour
{
    public class CanRemoveBtn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        bool down = false;//鼠标是否处于按下状态
        float downTime = 0;//鼠标按下计时
        bool isEditMode = false;//是否为编辑模式 （删除按钮是否显示）

        Button removeBtn;//删除按钮对象

        private void Awake()
        {
            if (transform.Find("RemoveBtn") != null)
            {
                removeBtn = transform.Find("RemoveBtn").GetComponent<Button>();
            }
            if (removeBtn != null)
            {
                // While hidden it stays first sibling, so the other children draw over it.
                removeBtn.transform.SetAsFirstSibling();
            }
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            down = true;
            downTime = Time.time;
        }


        public void OnPointerUp(PointerEventData eventData)
        {
            down = false;
        }

        /// <summary>
        /// These steps run on every frame the press continues past 1.2 seconds, not once, until
        /// pointer up clears down.
        /// </summary>
        void Update()
        {
            //处于按下状态且距离按下大于1.2s触发
            if (down && removeBtn != null && Time.time - downTime > 1.2f)
            {
                if (removeBtn != null)
                {
                    removeBtn.transform.SetAsLastSibling();
                }

                removeBtn.gameObject.SetActive(true);
                removeBtn.Select();
                GetComponent<Button>().interactable = false;//设为不可交互，避免与别的事件冲突
                isEditMode = true;//修改状态为编辑模式
            }
        }

        /// <summary>
        /// 注销编辑模式
        /// </summary>
        public void CancelEditMode()
        {
            if (isEditMode && removeBtn != null)
            {
                if (removeBtn != null)
                {
                    removeBtn.transform.SetAsFirstSibling();
                }

                removeBtn.gameObject.SetActive(false);
                // Restores the clicks that were disabled on entering edit mode.
                GetComponent<Button>().interactable = true;
                
                isEditMode = false;
            }
        }
    }
}
