/*
 * Plays a sound when the Toggle on this object is clicked while interactable: the assigned clip if
 * there is one, otherwise the shared interaction clip through SoundManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GeneralBehaviour
{
    public class ToggleSound : MonoBehaviour, IPointerClickHandler
    {
        Toggle myToggle;
        [Tooltip("为空时自动播放交互音效，若赋值，则播放指定音频")]
        public AudioClip soundAudioClip;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (myToggle.interactable)
            {
                if (soundAudioClip != null)
                {
                    // PlayAudioClip doesn't read interSoundIsOn, so a custom clip plays even with
                    // interaction sounds switched off.
                    SoundManager.Instance?.PlayAudioClip(soundAudioClip);
                }
                else
                {
                    SoundManager.Instance?.PlayInteractiveAudioClip();
                }
            }
        }
        void Awake()
        {
            myToggle = GetComponent<Toggle>();
        }
    }
}
