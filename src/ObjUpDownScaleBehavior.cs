/*
 * Shows by tweening the object up by yDelta in world space over behaviorTime, and hides by
 * tweening it down before the base class deactivates it. An immediate Hide skips the drop, so a
 * later Show leaves the object yDelta higher than before.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace GeneralBehaviour
{
    public class ObjUpDownScaleBehavior : ShowOrHideBehavior
    {
        private Renderer[] renderers;

        private float yDelta = 0.1f;
        private Vector3 oriScale;

        private void Awake()
        {
            renderers = GetComponentsInChildren<Renderer>();
        }

        private void Start()
        {
            oriScale = transform.localScale;
        }

        public override void Hide(bool immediatly = false)
        {
            if (immediatly == false)
            {
                transform.DOMove(transform.position - Vector3.up * yDelta, behaviorTime, false);
            }

            base.Hide(immediatly);
        }

        public override void Show()
        {
            base.Show();
            transform.DOMove(transform.position + Vector3.up * yDelta, behaviorTime, false);
        }
    }
}
