/*
 * Base for show and hide effects: subclasses start their tween in Show or Hide and then call the
 * base, which sets isVisible and the GameObject's active state. Deactivation happens either at
 * once or after behaviorTime.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace GeneralBehaviour
{
    public abstract class ShowOrHideBehavior : MonoBehaviour
    {
        [Tooltip("行为时间")]
        public float behaviorTime = 0.3f;
        protected bool isVisible = true;

        public bool IsVisible { get => isVisible; }

        public void SetBehaviorTime(float f)
        {
            behaviorTime = f;
        }

        public void SwitchShowOrHide()
        {
            // Chooses by activeInHierarchy rather than isVisible, so an object under an inactive
            // parent gets Show called.
            if (this.gameObject.activeInHierarchy == true)
            {
                Hide();
                isVisible = false;
            }
            else
            {
                Show();
                isVisible = true;
            }
        }

        public virtual void Hide(bool immediatly = false)
        {
            isVisible = false;
            if (immediatly == false)
            {
                // The coroutine runs on this object, so an animated Hide needs the object active
                // when it is called.
                this.StartCoroutine(DelayDisactive());
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }

        public virtual void Show()
        {
            isVisible = true;
            this.gameObject.SetActive(true);
        }

        protected IEnumerator DelayDisactive()
        {
            yield return new WaitForSeconds(behaviorTime);//动画时长
            yield return null;
            this.gameObject.SetActive(false);
        }
    }
}
