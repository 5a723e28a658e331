/*
 * Plays a click sound only while the attached Button is interactable: the assigned clip when set,
 * otherwise the SoundManager's interactive sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GeneralBehaviour
{
    public class ButtonSound : MonoBehaviour, IPointerClickHandler
    {
        private Button myButton;

        public AudioClip soundAudioClip = default;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Clicks on a disabled button, or on an object without a Button, stay silent.
            if (myButton != null && myButton.interactable)
            {
                if (soundAudioClip != null)
                {
                    SoundManager.Instance?.PlayAudioClip(soundAudioClip);
                }
                else if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlayInteractiveAudioClip();
                }
            }
        }
        private void Awake()
        {
            myButton = GetComponent<Button>();
        }
    }
}
