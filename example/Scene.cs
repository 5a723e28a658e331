using System;
using GeneralBehaviour;
using RTEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// What a scene and the input module would give the scripts: the objects with their fields set
    /// as in the Inspector, frames and pointer events. A window is built inactive and then
    /// activated, as a scene loads it, so its Awake sees the whole tree.
    /// </summary>
    public static class Scene
    {
        public static GameObject Make(string name, Transform parent, params Type[] components)
        {
            var gameObject = new GameObject(name, typeof(RectTransform));
            gameObject.transform.SetParent(parent);
            foreach (var type in components)
            {
                gameObject.AddComponent(type);
            }
            return gameObject;
        }

        public static void Pointer<T>(GameObject target, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler =>
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), handler);

        public static void Frames(int count, float deltaTime = 0.1f)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Frame(deltaTime);
            }
        }

        public static SoundManager SoundManager(params Transform[] roots)
        {
            var gameObject = new GameObject("SoundManager");
            gameObject.SetActive(false);
            var manager = gameObject.AddComponent<SoundManager>();
            manager.btnsTransRoot = roots;
            manager.interactiveAudioSource = gameObject.AddComponent<AudioSource>();
            manager.interactiveAudioClip = new AudioClip { name = "interactive" };
            manager.simpleSuccessAudioClip = new AudioClip { name = "success" };
            manager.simpleErrorAudioClip = new AudioClip { name = "error" };
            manager.minusScoreAudioClip = new AudioClip { name = "minusScore" };
            gameObject.SetActive(true);
            return manager;
        }

        /// <summary> TitleBar with TitleText and CloseBtn, and a Panel with its message Text. </summary>
        private static GameObject Window(string name)
        {
            var window = Make(name, null);
            window.SetActive(false);
            var titleBar = Make("TitleBar", window.transform).transform;
            Make("TitleText", titleBar, typeof(Text));
            Make("CloseBtn", titleBar, typeof(Button));
            Make("Text", Make("Panel", window.transform).transform, typeof(Text));
            return window;
        }

        public static TipsWinManager TipsWindow()
        {
            var window = Window("TipsWin");
            var tips = window.AddComponent<TipsWinManager>();
            window.SetActive(true);
            return tips;
        }

        /// <summary> The form items go into the Panel, above its Bottom row, and UpdateLayout lays the Panel out. </summary>
        public static StringInputWinManager InputWindow()
        {
            var window = Window("StringInputWin");
            var panel = window.transform.Find("Panel");
            var bottom = Make("Bottom", panel).transform;
            Make("EnterBtn", bottom, typeof(Button));
            Make("CancelBtn", bottom, typeof(Button));
            var manager = window.AddComponent<StringInputWinManager>();
            manager.itemsParent = (RectTransform)panel;
            manager.updateLayout = panel.gameObject.AddComponent<UpdateLayout>();
            manager.itemPrefab = ItemPrefab("ItemPrefab", window.transform);
            manager.pwdItemPrefab = ItemPrefab("PwdItemPrefab", window.transform);
            manager.pwdItemPrefab.Find("InputField").gameObject.AddComponent<InputFieldShowTypeSwitcher>();
            window.SetActive(true);
            return manager;
        }

        private static RectTransform ItemPrefab(string name, Transform parent)
        {
            var item = Make(name, parent);
            item.SetActive(false);
            Make("Text", item.transform, typeof(Text));
            Make("InputField", item.transform, typeof(InputField));
            return (RectTransform)item.transform;
        }
    }
}
