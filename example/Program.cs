/*
 * Exercises the GeneralBehaviour UI scripts and web helpers one after another on objects built
 * through Example.Scene, and prints one line per feature. Frames advances engine time in fixed
 * steps, and Pointer delivers pointer events. Later sections reuse earlier objects: the hover
 * button is selected and clicked again, and the SoundManager's MonoBehaviour also runs the HTTP
 * coroutines. The two HTTP sections wait on real time through Engine.RunUntil until their callback
 * fills answer.
 */
using System;
using System.IO;
using GeneralBehaviour;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.Scene;

// The host's part: builds what a scene would hold, runs frames, sends pointer events and prints
// what came of each. The backend is the stand-in server in stubs/Backend.
var canvas = Make("Canvas", null).transform;

var hoverBtn = Make("HoverBtn", canvas, typeof(Button));
var tip = Make("Tip", hoverBtn.transform, typeof(Text));
hoverBtn.AddComponent<ButtonHoverTips>();
// One frame lets the engine call Start on the new ButtonHoverTips before the tip's state is read.
Frames(1);
Console.WriteLine($"hover tips: hidden at Start: {!tip.activeSelf}");
Pointer(hoverBtn, ExecuteEvents.pointerEnterHandler);
Console.WriteLine($"hover tips: shown on enter: {tip.activeSelf}");

var itemBtn = Make("ItemBtn", canvas, typeof(Button));
var removeBtn = Make("RemoveBtn", itemBtn.transform, typeof(Button), typeof(OnDeselectActionBtn));
removeBtn.SetActive(false);
var canRemove = itemBtn.AddComponent<CanRemoveBtn>();
removeBtn.GetComponent<OnDeselectActionBtn>().action = new UnityEngine.Events.UnityEvent();
removeBtn.GetComponent<OnDeselectActionBtn>().action.AddListener(canRemove.CancelEditMode);
Pointer(itemBtn, ExecuteEvents.pointerDownHandler);
// Thirteen frames at the default 0.1 s put 1.3 s of engine time between pointer down and up.
Frames(13);
Pointer(itemBtn, ExecuteEvents.pointerUpHandler);
Console.WriteLine($"long-press remove: held 1.3 s, remove button shown: {removeBtn.activeSelf}, button interactable: {itemBtn.GetComponent<Button>().interactable}");
// Selecting another object makes the EventSystem send OnDeselect to the previous selection, whose
// action is wired above to CancelEditMode.
hoverBtn.GetComponent<Button>().Select();
Console.WriteLine($"long-press remove: another selected, remove button shown: {removeBtn.activeSelf}, button interactable: {itemBtn.GetComponent<Button>().interactable}");

var repeatBtn = Make("RepeatBtn", canvas, typeof(RepeatButton)).GetComponent<RepeatButton>();
int repeats = 0;
repeatBtn.onLongPress.AddListener(() => repeats++);
// Start must run before the press, or the button's Update would not yet be called.
Frames(1);
Pointer(repeatBtn.gameObject, ExecuteEvents.pointerDownHandler);
// 10 frames of 0.05 s give the 0.5 s hold; the 10 frames after release also count toward the
// printed repeats.
Frames(10, 0.05f);
Pointer(repeatBtn.gameObject, ExecuteEvents.pointerUpHandler);
Frames(10, 0.05f);
Console.WriteLine($"repeat button: held 0.5 s, repeats: {repeats}");

var password = Make("Password", canvas, typeof(InputField), typeof(InputFieldShowTypeSwitcher));
password.GetComponent<InputFieldShowTypeSwitcher>().HideCharacter();
Console.Write($"password switch: {password.GetComponent<InputField>().contentType}");
password.GetComponent<InputFieldShowTypeSwitcher>().ShowCharacter();
Console.WriteLine($" then {password.GetComponent<InputField>().contentType}");

var sound = SoundManager(canvas);
Pointer(hoverBtn, ExecuteEvents.pointerClickHandler);
Console.WriteLine($"click sound: playing {sound.interactiveAudioSource.clip.name}: {sound.interactiveAudioSource.isPlaying}");

var tips = TipsWindow();
var form = InputWindow();
Frames(1);
tips.ShowTips("保存成功");
// Four frames advance the fade by 0.4 s of engine time before alpha is read.
Frames(4);
Console.WriteLine($"tips window: \"{tips.tipsText.text}\", alpha {tips.GetComponent<CanvasGroup>().alpha}");

form.Show("登录", new[] { "用户名", "密码" }, new[] { InputField.ContentType.Standard, InputField.ContentType.Password },
    texts => Console.WriteLine($"input form: entered {string.Join(", ", texts)}"));
// These paths assume the form names item i as "i" and its field "InputField" followed by i.
form.itemsParent.Find("0/InputField0").GetComponent<InputField>().text = "admin";
form.itemsParent.Find("1/InputField1").GetComponent<InputField>().text = "secret";
Pointer(form.enterBtn.gameObject, ExecuteEvents.pointerClickHandler);
Frames(4);
Console.WriteLine($"input form: window height {form.GetComponent<RectTransform>().rect.height}, alpha after Enter {form.GetComponent<CanvasGroup>().alpha}");

var panel = Make("Panel", canvas, typeof(UIShowOrHideViaScaleAlpha)).GetComponent<UIShowOrHideViaScaleAlpha>();
panel.Hide();
// After 0.2 s the scale and alpha are read mid-tween; three more frames bring the total to 0.5 s.
Frames(2);
Console.Write($"show/hide: hiding, scale {panel.transform.localScale}, alpha {panel.GetComponent<CanvasGroup>().alpha:F2}");
Frames(3);
Console.WriteLine($"; hidden, active {panel.gameObject.activeSelf}");

var host = Backend.StandInServer.Start();
GeneralWebRequestUtility.SetHostUrl(host);
GeneralWebRequestUtility.SetToken("token-123");
object answer = null;
GeneralWebRequestUtility.Request(sound, "/api/items?page=1", GeneralWebRequestUtility.MethodType.GET, "", a => answer = a,
    GeneralHttpUtility.HandleType.kHttpTEXT);
// RunUntil advances frames by real elapsed time because the answer comes from a background task;
// after 10 s it gives up and answer stays null.
Engine.RunUntil(() => answer != null, 10);
Console.WriteLine($"HTTP GET: {answer}");

var file = Path.Combine(Path.GetTempPath(), "example-model.bin");
File.WriteAllBytes(file, new byte[2048]);
// Cleared so the wait below ends on the upload callback, not on the earlier GET answer.
answer = null;
// The owner must be active: Engine.StartCoroutine logs an error and returns null for an inactive
// one.
sound.StartCoroutine(GeneralHttpUtility.UploadFile(host + "/api/upload", file, "模型", "示例", "models/example-model.bin", 2048,
    null, node => answer = node));
Engine.RunUntil(() => answer != null, 10);
Console.WriteLine($"upload: {answer}");
