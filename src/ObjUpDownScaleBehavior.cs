using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace GeneralBehaviour
{
    /// <summary>
    /// Moves the object along world Y to hide and show it.
    /// </summary>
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
                // DOMove sends the object to the absolute world position (0, -yDelta, 0), not to a
                // point relative to where it is.
                transform.DOMove(-Vector3.up * yDelta, behaviorTime, false);
            }

            base.Hide(immediatly);
        }

        public override void Show()
        {
            base.Show();

            // Also an absolute position: the object goes to (0, yDelta, 0) in world space wherever
            // it was placed.
            transform.DOMove(Vector3.up * yDelta, behaviorTime, false);
        }
    }
}
