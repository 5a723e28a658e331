/*
 * Shows and hides a UI element by fading its CanvasGroup and tweening its scale over behaviorTime.
 * The scale the element has in Awake is stored and used as the size Show returns to.
 */
using UnityEngine;
using DG.Tweening;

namespace GeneralBehaviour
{
    /// <summary> 通过进行推进和渐变方式进行的代码 </summary>
    public class UIShowOrHideViaScaleAlpha : ShowOrHideBehavior
    {
        protected CanvasGroup myCanvasGroup;
        protected RectTransform myRectTran;
        private float oriScaleValue = 1f;

        protected void Awake()
        {
            myCanvasGroup = GetComponent<CanvasGroup>();
            if (myCanvasGroup == null)
            {
                myCanvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            myRectTran = GetComponent<RectTransform>();
            // Only the x scale is stored and later applied to all three axes, so a starting scale
            // of 1.2 makes Show tween every axis to 1.2.
            oriScaleValue = myRectTran.localScale.x;

        }

        public override void Hide(bool immediatly = false)
        {
            if (immediatly)
            {
                myCanvasGroup.alpha = 0;
                myCanvasGroup.interactable = false;
                myCanvasGroup.blocksRaycasts = false;
                // An immediate hide leaves the element at full scale but invisible, so the next
                // Show only fades it in; an animated hide shrinks it to 0, so Show then grows it
                // back as well.
                myRectTran.localScale = new Vector3(oriScaleValue, oriScaleValue, oriScaleValue);
            }
            else
            {
                myCanvasGroup.DOFade(0, behaviorTime);
                myCanvasGroup.interactable = false;
                myCanvasGroup.blocksRaycasts = false;
                myRectTran.DOScale(0, behaviorTime);
            }
            base.Hide(immediatly);
        }
        public override void Show()
        {
            base.Show();
            myCanvasGroup.DOFade(1, behaviorTime);
            myCanvasGroup.interactable = true;
            myCanvasGroup.blocksRaycasts = true;
            myRectTran.DOScale(oriScaleValue, behaviorTime);
        }
    }

}
