/*
 * Switches the required InputField between plain and password-masked display, caching the field in
 * Awake, so the public methods work only after Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GeneralBehaviour
{
    [RequireComponent(typeof(InputField))]
    public class InputFieldShowTypeSwitcher : MonoBehaviour
    {
        private InputField inputField;

        private void Awake()
        {
            inputField = GetComponent<InputField>();
        }

        public void ShowCharacter()
        {
            inputField.contentType = InputField.ContentType.Standard;
            // Redraws the shown text at once with the new masking.
            inputField.ForceLabelUpdate();
        }

        public void HideCharacter()
        {
            inputField.contentType = InputField.ContentType.Password;
            inputField.ForceLabelUpdate();
        }
    }
}
