/*
 * Exercises the sound manager and the window components in scenes built by the Example.Scene
 * helpers, sending clicks with Pointer and stepping frames with Frames. The sound tests swap in a
 * fresh AudioSource before each play, so isPlaying and clip.name describe only that call. They
 * also restore the static sound switches afterwards, because those switches are shared across
 * tests. The window tests check that opening and closing flip the CanvasGroup input flags at once
 * while alpha fades over a few steps. They also check that the input form builds one row per label
 * under itemsParent and reports its texts only when every field is filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Example.Scene;

namespace GeneralBehaviour.Tests
{
    public class WindowTests
    {
        /// <summary>
        /// Finds the InputField of row i by the path "i/InputFieldi" under itemsParent, e.g.
        /// "1/InputField1" for i = 1, so it depends on rows being named by label index.
        /// </summary>
        private static InputField Field(StringInputWinManager form, int i) =>
            form.itemsParent.Find($"{i}/InputField{i}").GetComponent<InputField>();

        [Fact]
        public void SoundManagerGivesEachActiveControlOneSoundThatPlaysOnClick()
        {
            var canvas = Make("Canvas", null).transform;
            var button = Make("Btn", canvas, typeof(Button));
            var ownClip = Make("OwnClip", canvas, typeof(Button), typeof(ButtonSound)).GetComponent<ButtonSound>();
            ownClip.soundAudioClip = new AudioClip { name = "own" };
            var toggle = Make("Toggle", canvas, typeof(Toggle));
            var hidden = Make("Hidden", Make("HiddenPanel", canvas).transform, typeof(Button));
            hidden.transform.parent.gameObject.SetActive(false);

            // SoundManager runs twice on the same canvas, yet each control ends up with a single
            // ButtonSound or ToggleSound. ownClip keeps the component it already had, and the
            // button under the inactive panel gets none.
            SoundManager(canvas);
            var manager = SoundManager(canvas);
            Assert.Single(button.GetComponentsInChildren<ButtonSound>());
            Assert.Single(ownClip.GetComponentsInChildren<ButtonSound>());
            Assert.Single(toggle.GetComponentsInChildren<ToggleSound>());
            Assert.Null(hidden.GetComponent<ButtonSound>());

            string Click(GameObject target)
            {
                // Each click gets a new AudioSource, so a source still playing from an earlier
                // click cannot make this one look played; null means nothing played.
                manager.interactiveAudioSource = new GameObject("Source").AddComponent<AudioSource>();
                Pointer(target, ExecuteEvents.pointerClickHandler);
                return manager.interactiveAudioSource.isPlaying ? manager.interactiveAudioSource.clip.name : null;
            }
            Assert.Equal("interactive", Click(button));
            Assert.Equal("own", Click(ownClip.gameObject));
            Assert.Equal("interactive", Click(toggle));
            // With interactable false, clicks on the button and the toggle play nothing.
            button.GetComponent<Button>().interactable = false;
            toggle.GetComponent<Toggle>().interactable = false;
            Assert.Null(Click(button));
            Assert.Null(Click(toggle));

            // With the static Instance cleared, a click on a button that still carries its
            // ButtonSound is sent with no assertion, so the test only requires that it does not
            // throw.
            SoundManager.Instance = null;
            button.GetComponent<Button>().interactable = true;
            Pointer(button, ExecuteEvents.pointerClickHandler);
        }

        [Fact]
        public void EachPlayMethodPlaysItsClipUnlessItsSwitchIsOff()
        {
            var manager = SoundManager();
            var extra = new AudioClip { name = "extra" };
            // Each row pairs a play method with the clip it should play and a setter for the
            // static switch that gates it. The two rows that pass a clip directly have no switch,
            // so their setter does nothing.
            var plays = new (Action play, string clip, Action<bool> setSwitch)[]
            {
                (manager.PlayInteractiveAudioClip, "interactive", on => SoundManager.interSoundIsOn = on),
                (manager.PlaySimpleSuccessAudioClip, "success", on => SoundManager.tipSoundIsOn = on),
                (manager.PlaySimpleErrorAudioClip, "error", on => SoundManager.tipSoundIsOn = on),
                (manager.PlayMinusScoreAudioClip, "minusScore", on => SoundManager.tipSoundIsOn = on),
                (() => manager.PlayAudioClip(extra), "extra", on => { }),
                (() => manager.PlayAudioClipSource(extra), "extra", on => { }),
            };
            try
            {
                foreach (var (play, clip, setSwitch) in plays)
                {
                    foreach (var on in new[] { false, true })
                    {
                        setSwitch(on);
                        manager.interactiveAudioSource = new GameObject("Source").AddComponent<AudioSource>();
                        play();
                        var source = manager.interactiveAudioSource;
                        // The named clip is expected when its switch is on or when it is the
                        // passed-in "extra", and nothing otherwise. For example,
                        // PlaySimpleErrorAudioClip with tipSoundIsOn false plays nothing.
                        Assert.Equal(on || clip == "extra" ? clip : null, source.isPlaying ? source.clip.name : null);
                    }
                }
            }
            finally
            {
                // Both switches are static, so they are set back to true even when an assertion
                // fails, keeping later tests from running muted.
                SoundManager.interSoundIsOn = SoundManager.tipSoundIsOn = true;
            }

            manager.interactiveAudioSource = new GameObject("Source").AddComponent<AudioSource>();
            // A null clip leaves the source silent rather than playing.
            manager.PlayAudioClipSource(null);
            Assert.False(manager.interactiveAudioSource.isPlaying);
        }

        [Fact]
        public void VoiceHooksRunAndUploadWithoutAHookShowsTheTipsWindow()
        {
            var manager = SoundManager();
            var calls = new List<string>();
            manager.startTranVoiceToStringAction = () => calls.Add("start");
            manager.endTranVoiceToStringAction = () => calls.Add("end");
            // Two starts in a row run the start hook twice, but only the second callback receives
            // the recognised text, so a later start replaces the earlier callback.
            manager.StartTranVoiceToString(text => calls.Add("first " + text));
            manager.StartTranVoiceToString(text => calls.Add("second " + text));
            manager.outputStringActionByZalleroMicrophoneToStringByAli("你好");
            manager.EndTranVoiceToString();
            Assert.Equal(new[] { "start", "start", "second 你好", "end" }, calls);

            var clip = new AudioClip();
            AudioClip uploaded = null;
            // With an upload hook assigned, StartUploadAudioClipDataToServer hands it the very
            // same clip object.
            manager.zalleroManagerUploadAudioClipToServerAction = ac => uploaded = ac;
            manager.StartUploadAudioClipDataToServer(clip, null);
            Assert.Same(clip, uploaded);

            var tips = TipsWindow();
            Frames(1);
            // The tips window is at alpha 0 after its first frame, so the later alpha of 1 comes
            // from the upload call.
            Assert.Equal(0f, tips.GetComponent<CanvasGroup>().alpha);
            // Without a hook, the upload instead opens the tips window with a fixed message, fully
            // faded in four steps later.
            manager.zalleroManagerUploadAudioClipToServerAction = null;
            manager.StartUploadAudioClipDataToServer(clip, null);
            Frames(4);
            Assert.Equal("当前模式不实际上传音频文件进行评判", tips.tipsText.text);
            Assert.Equal(1f, tips.GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void StaticWindowFadesOpenAndClosesFromItsCloseButton()
        {
            var window = TipsWindow();
            var group = window.GetComponent<CanvasGroup>();
            Frames(1);

            window.OpenWindow();
            // Opening enables input at the call, while alpha climbs over the next steps: partway
            // after two, 1 after four.
            Assert.True(group.interactable && group.blocksRaycasts);
            Frames(2);
            Assert.InRange(group.alpha, 0.1f, 0.9f);
            Frames(2);
            Assert.Equal(1f, group.alpha);

            // The button at TitleBar/CloseBtn closes the window, disabling input at once, and
            // alpha reaches 0 four steps later.
            Pointer(window.transform.Find("TitleBar/CloseBtn").gameObject, ExecuteEvents.pointerClickHandler);
            Assert.False(group.interactable || group.blocksRaycasts);
            Frames(4);
            Assert.Equal(0f, group.alpha);

            // Passing true opens or closes with no fade, so alpha jumps straight to 1 or 0.
            window.OpenWindow(true);
            Assert.Equal(1f, group.alpha);
            window.CloseWindow(true);
            Assert.Equal(0f, group.alpha);
        }

        [Fact]
        public void MessageDialogShowsOnlyEnterAndEnterClosesIt()
        {
            var dialog = InputWindow();
            Frames(1);
            // A message-only Show sets the text and shows enterBtn but hides cancelBtn.
            dialog.Show("已保存");
            Assert.Equal("已保存", dialog.tipsText.text);
            Assert.True(dialog.enterBtn.gameObject.activeSelf);
            Assert.False(dialog.cancelBtn.gameObject.activeSelf);
            Assert.True(dialog.GetComponent<CanvasGroup>().interactable);

            // Clicking enter closes the dialog, which turns off interactable at once.
            Pointer(dialog.enterBtn.gameObject, ExecuteEvents.pointerClickHandler);
            Assert.False(dialog.GetComponent<CanvasGroup>().interactable);
        }

        [Fact]
        public void InputFormBuildsItsFieldsAndEntersOnlyWhenAllAreFilled()
        {
            var form = InputWindow();
            var tips = TipsWindow();
            var group = form.GetComponent<CanvasGroup>();
            Frames(1);
            string[] entered = null;
            int cancels = 0;
            // There are three labels but only two content types, so the third field falls back to
            // Standard. Only the Password field gets an InputFieldShowTypeSwitcher.
            void Show(string message) => form.Show(message, new[] { "用户", "密码", "备注" }, new[] { InputField.ContentType.Standard, InputField.ContentType.Password },
                texts => entered = texts, () => cancels++);

            Show("登录");
            // The rows sit between the Text header and the Bottom bar and are named 0, 1 and 2
            // after their label index.
            Assert.Equal(new[] { "Text", "0", "1", "2", "Bottom" }, Enumerable.Range(0, form.itemsParent.childCount).Select(i => form.itemsParent.GetChild(i).name));
            Assert.Equal("密码", form.itemsParent.Find("1/Text").GetComponent<Text>().text);
            Assert.Equal(new[] { InputField.ContentType.Standard, InputField.ContentType.Password, InputField.ContentType.Standard },
                Enumerable.Range(0, 3).Select(i => Field(form, i).contentType));
            Assert.NotNull(Field(form, 1).GetComponent<InputFieldShowTypeSwitcher>());
            Assert.Null(Field(form, 0).GetComponent<InputFieldShowTypeSwitcher>());
            // After two steps the layout has settled: itemsParent is 500 high and the window is 64
            // taller than it.
            Frames(2);
            Assert.Equal(form.itemsParent.rect.height + 64, form.GetComponent<RectTransform>().rect.height);
            Assert.Equal(500f, form.itemsParent.rect.height);

            Field(form, 0).text = "admin";
            Field(form, 1).text = "secret";
            // Enter with the third field empty skips the enter callback, keeps the form open and
            // puts a message in the tips window.
            Pointer(form.enterBtn.gameObject, ExecuteEvents.pointerClickHandler);
            Assert.Null(entered);
            Assert.True(group.interactable);
            Assert.Equal("还有数据没填", tips.tipsText.text);

            // Cancel runs the cancel callback once and closes the form.
            Pointer(form.cancelBtn.gameObject, ExecuteEvents.pointerClickHandler);
            Assert.Equal(1, cancels);
            Assert.False(group.interactable);

            // Showing again with the same message and labels keeps the earlier texts. Only the
            // missing field needs filling, and enter then passes all three in row order.
            Show("登录");
            Assert.Equal("admin", Field(form, 0).text);
            Field(form, 2).text = "备注";
            Pointer(form.enterBtn.gameObject, ExecuteEvents.pointerClickHandler);
            Assert.Equal(new[] { "admin", "secret", "备注" }, entered);
            Assert.False(group.interactable);

            // A different message clears the fields but still leaves exactly five children, so
            // rows are not duplicated across shows.
            Show("注册");
            Assert.Equal("", Field(form, 0).text);
            Assert.Equal(5, form.itemsParent.childCount);
        }

        [Fact]
        public void WindowShownBeforeItsFirstFrameStaysOpenAndDialogShowsOnlyItsOwnContent()
        {
            // Both windows are shown before any frame runs, and they are still interactable after
            // the first frame, so first-frame setup does not close an already opened window.
            var tips = TipsWindow();
            tips.ShowTips("提示");
            var dialog = InputWindow();
            dialog.Show("已保存");
            Frames(1);
            Assert.True(tips.GetComponent<CanvasGroup>().interactable);
            Assert.True(dialog.GetComponent<CanvasGroup>().interactable);

            var form = InputWindow();
            var group = form.GetComponent<CanvasGroup>();
            string[] entered = null;
            void Show(string[] labels) => form.Show("登录", labels, null, texts => entered = texts);
            Show(new[] { "用户" });
            Frames(1);
            Assert.True(group.interactable);

            // A message-only Show on a form removes the input rows, leaving just Text and Bottom.
            form.Show("提示");
            Assert.Equal(new[] { "Text", "Bottom" }, Enumerable.Range(0, form.itemsParent.childCount).Select(i => form.itemsParent.GetChild(i).name));

            // Switching between labels and null labels rebuilds the rows each time, and enter
            // still returns the single filled field.
            Show(new[] { "用户" });
            Show(null);
            Show(new[] { "用户" });
            Field(form, 0).text = "admin";
            Pointer(form.enterBtn.gameObject, ExecuteEvents.pointerClickHandler);
            Assert.Equal(new[] { "admin" }, entered);

            // With null labels, enter yields an empty array rather than null, and it also closes
            // the form.
            Show(null);
            Pointer(form.enterBtn.gameObject, ExecuteEvents.pointerClickHandler);
            Assert.Empty(entered);
            Assert.False(group.interactable);
        }
    }
}
