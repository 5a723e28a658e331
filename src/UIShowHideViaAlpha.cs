/*
 * Shows and hides a UI element by fading a CanvasGroup, which is added if missing, over the base
 * class's behaviorTime, and switches input and raycasts when each fade starts.
 */
using UnityEngine;
using DG.Tweening;

namespace GeneralBehaviour
{
    /// <summary> 通过进行透明度的设定1,0，进行UI的隐藏与显示 </summary>
    public class UIShowHideViaAlpha : ShowOrHideBehavior
    {
        protected CanvasGroup myCanvasGroup;

        public void Awake()
        {
            myCanvasGroup = GetComponent<CanvasGroup>();
            if (myCanvasGroup == null)
            {
                myCanvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }
        /// <summary>
        /// Hide can snap to alpha 0, but Show always fades; in both cases input is switched at
        /// once, so an element that is fading out ignores clicks.
        /// </summary>
        public override void Hide(bool immediatly = false)
        {
            if (immediatly)
            {
                myCanvasGroup.alpha = 0;
                myCanvasGroup.interactable = false;
                myCanvasGroup.blocksRaycasts = false;
            }
            else
            {
                myCanvasGroup.DOFade(0, behaviorTime);
                myCanvasGroup.interactable = false;
                myCanvasGroup.blocksRaycasts = false;
            }
            base.Hide(immediatly);
        }
        public override void Show()
        {
            base.Show();
            myCanvasGroup.DOFade(1, behaviorTime);
            myCanvasGroup.interactable = true;
            myCanvasGroup.blocksRaycasts = true;
        }
    }
}
