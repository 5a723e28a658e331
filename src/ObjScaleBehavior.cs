using DG.Tweening;
using UnityEngine;

namespace GeneralBehaviour
{
    /// <summary>
    /// Hides by shrinking to hideScale. Shows by growing from the current scale to a tenth past the
    /// original, then settling back to the full size.
    /// </summary>
    public class ObjScaleBehavior : ShowOrHideBehavior
    {
        public Vector3 hideScale = new Vector3(0.1f, 0.1f, 0.1f);
        private Vector3 oriScale;

        private void Awake()
        {
            // The original scale is captured once in Awake, so a later change to the scale by
            // other code is overwritten by Show.
            oriScale = transform.localScale;
        }

        internal void SetTarget(Vector3 _hideScale)
        {
            hideScale = _hideScale;
        }

        public override void Hide(bool immediatly = false)
        {
            if (immediatly == false)
            {
                transform.DOScale(hideScale, behaviorTime);
            }
            else
            {
                transform.localScale = hideScale;
            }

            // For an animated hide, the base class turns the object off after behaviorTime, as the
            // tween ends.
            base.Hide(immediatly);
        }

        public override void Show()
        {
            base.Show();
            transform.DOScale(oriScale * 1.1f, behaviorTime * 0.8f).onComplete = () =>
            {
                transform.DOScale(oriScale, behaviorTime * 0.2f);
            };
        }
    }
}
