using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Example.Scene;

// The engine stand-in's frame loop and selection are static, as the engine's are.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GeneralBehaviour.Tests
{
    public class BehaviourTests
    {
        [Fact]
        public void AesRoundTripsWithAKeyMadeFromTheDeviceId()
        {
            var key = AESUtility.GenerateAESKey("device-42");
            // The key must be the first 32 lowercase hex digits of the SHA-256 hash of the UTF-8
            // id, so one device id always gives the same key.
            Assert.Equal(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("device-42"))).Substring(0, 32).ToLowerInvariant(), key);

            // The ciphertext is Base64, and the Chinese text checks that multibyte UTF-8 survives
            // the round trip.
            var cipher = new AESUtility(key).AESEncrypt("你好, world");
            Assert.NotEmpty(Convert.FromBase64String(cipher));
            Assert.Equal("你好, world", new AESUtility(key).AESDecrypt(cipher));
        }

        [Fact]
        public void HoverTipsHideTheChildTextAtStartAndFollowThePointer()
        {
            var button = Make("Btn", null, typeof(Button));
            var tip = Make("Tip", button.transform, typeof(Text));
            button.AddComponent<ButtonHoverTips>();
            // One frame lets the hover script start, which is when the child text gets hidden.
            Frames(1);
            Assert.False(tip.activeSelf);

            Pointer(button, ExecuteEvents.pointerEnterHandler);
            Assert.True(tip.activeSelf);
            Pointer(button, ExecuteEvents.pointerExitHandler);
            Assert.False(tip.activeSelf);
        }

        [Fact]
        public void LongPressShowsTheRemoveButtonAndSelectingAnotherCancelsEditMode()
        {
            var item = Make("Item", null, typeof(Button));
            Make("Label", item.transform, typeof(Text));
            var remove = Make("RemoveBtn", item.transform, typeof(Button), typeof(OnDeselectActionBtn));
            remove.SetActive(false);
            var canRemove = item.AddComponent<CanRemoveBtn>();
            var onDeselect = remove.GetComponent<OnDeselectActionBtn>();
            // The remove button's deselect action is wired to CancelEditMode here, so deselecting
            // that button is what ends edit mode.
            onDeselect.action = new UnityEvent();
            onDeselect.action.AddListener(canRemove.CancelEditMode);

            Pointer(item, ExecuteEvents.pointerDownHandler);
            // A hold of 11 frames is too short and a hold of 13 frames is a long press, so the
            // threshold lies between these counts at the default frame time.
            Frames(11);
            Pointer(item, ExecuteEvents.pointerUpHandler);
            Frames(5);
            Assert.False(remove.activeSelf);

            Pointer(item, ExecuteEvents.pointerDownHandler);
            Frames(13);
            Pointer(item, ExecuteEvents.pointerUpHandler);
            Assert.True(remove.activeSelf);
            Assert.Same(remove, EventSystem.current.currentSelectedGameObject);
            // Edit mode leaves the remove button after Label at index 1 and turns the item's
            // Button off; cancelling puts it first again and turns the Button back on.
            Assert.Same(remove.transform, item.transform.GetChild(1));
            Assert.False(item.GetComponent<Button>().interactable);

            // Selecting any other object deselects the remove button, which fires its action.
            Make("Other", null, typeof(Button)).GetComponent<Button>().Select();
            Assert.False(remove.activeSelf);
            Assert.Same(remove.transform, item.transform.GetChild(0));
            Assert.True(item.GetComponent<Button>().interactable);
        }

        [Fact]
        public void PressSwitchAndRepeatButtonsFollowThePress()
        {
            var log = new List<string>();
            var press = Make("Press", null, typeof(PressSwitchButton)).GetComponent<PressSwitchButton>();
            press.pressEvent = new UnityEvent();
            press.releaseEvent = new UnityEvent();
            press.pressEvent.AddListener(() => log.Add("press"));
            press.releaseEvent.AddListener(() => log.Add("release"));
            Pointer(press.gameObject, ExecuteEvents.pointerDownHandler);
            Pointer(press.gameObject, ExecuteEvents.pointerUpHandler);
            Assert.Equal(new[] { "press", "release" }, log);

            var repeat = Make("Repeat", null, typeof(RepeatButton)).GetComponent<RepeatButton>();
            int repeats = 0;
            repeat.onLongPress.AddListener(() => repeats++);
            Frames(1);
            Pointer(repeat.gameObject, ExecuteEvents.pointerDownHandler);
            // At 0.05 s a frame, 0.05 s of holding gives no repeat yet, while 0.5 s in all gives
            // three to five; the range allows for where the first repeat falls.
            Frames(1, 0.05f);
            Assert.Equal(0, repeats);
            Frames(9, 0.05f);
            Assert.InRange(repeats, 3, 5);
            // Leaving the button ends the hold, so further frames add no repeats.
            Pointer(repeat.gameObject, ExecuteEvents.pointerExitHandler);
            var held = repeats;
            Frames(10, 0.05f);
            Assert.Equal(held, repeats);
        }

        [Fact]
        public void MultiButtonReportsDownRepeatsAndCancelInsteadOfUpOnDragOff()
        {
            var log = new List<string>();
            var button = Make("Multi", null, typeof(MultiButton)).GetComponent<MultiButton>();
            button.onClickDown.AddListener(() => log.Add("down"));
            button.onClickUp.AddListener(() => log.Add("up"));
            button.onClickCancel.AddListener(() => log.Add("cancel"));
            button.onLongPress.AddListener(() => log.Add("long"));
            Frames(1);

            Pointer(button.gameObject, ExecuteEvents.pointerDownHandler);
            // Four 0.06 s frames, 0.24 s in all, give two long-press events; leaving before
            // release turns the release into a cancel, and the later frames add no long press.
            Frames(4, 0.06f);
            Pointer(button.gameObject, ExecuteEvents.pointerExitHandler);
            Pointer(button.gameObject, ExecuteEvents.pointerUpHandler);
            Frames(4, 0.06f);
            Assert.Equal(new[] { "down", "long", "long", "cancel" }, log);

            log.Clear();
            Pointer(button.gameObject, ExecuteEvents.pointerDownHandler);
            // A press released at once gives only down and up, with no long press.
            Pointer(button.gameObject, ExecuteEvents.pointerUpHandler);
            Assert.Equal(new[] { "down", "up" }, log);
        }

        [Fact]
        public void PasswordSwitchChangesTheContentType()
        {
            var field = Make("Pwd", null, typeof(InputField), typeof(InputFieldShowTypeSwitcher));
            // Hiding switches the field to Password, and showing switches it back to Standard.
            field.GetComponent<InputFieldShowTypeSwitcher>().HideCharacter();
            Assert.Equal(InputField.ContentType.Password, field.GetComponent<InputField>().contentType);
            field.GetComponent<InputFieldShowTypeSwitcher>().ShowCharacter();
            Assert.Equal(InputField.ContentType.Standard, field.GetComponent<InputField>().contentType);
        }
    }
}
