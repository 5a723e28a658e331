/*
 * Provides UI windows that fade in and out through a CanvasGroup. TFStaticWindow holds the open
 * and close logic and wires an optional title-bar close button. TipsWinManager shows a single
 * message, while StringInputWinManager shows either a message with an OK button or a form of
 * labelled input rows. Each subclass stores itself in a static Instance in Awake, looks up missing
 * child references by path in Start, and hides itself there at once unless a Show call has already
 * opened it. A Show call that comes before Start calls Start itself to fill tipsText. The form
 * version rebuilds rows only when the tip or labels change, rewires its buttons on every call and
 * resizes the window two frames later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RTEditor;
using System;
using DG.Tweening;

namespace GeneralBehaviour
{
    /// <summary> 静态窗口抽象 </summary>
    public class TFStaticWindow : MonoBehaviour
    {
        /// <summary>
        /// Found or added in Awake, so subclasses that override Awake must call base.Awake before
        /// OpenWindow or CloseWindow are used.
        /// </summary>
        protected CanvasGroup myCanvasGroup;
        protected Button closeBtn;
        /// <summary>
        /// Records the last OpenWindow or CloseWindow call rather than fade progress; Start reads
        /// it so it doesn't hide a window that was opened early.
        /// </summary>
        protected bool isOpen=false;

        protected virtual void Awake()
        {
            myCanvasGroup = GetComponent<CanvasGroup>();
            if (myCanvasGroup == null)
            {
                myCanvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            // The close button is optional; a window without TitleBar/CloseBtn closes only when
            // CloseWindow is called from code.
            Transform trancloseBtn = transform.Find("TitleBar/CloseBtn");

            if (trancloseBtn != null)
            {
                closeBtn = trancloseBtn.GetComponent<Button>();
                closeBtn.onClick.AddListener(() => { this.CloseWindow(); });
            }
        }

        public void CloseWindow(bool immediatly=false)
        {
            if (immediatly)
            {
                myCanvasGroup.alpha = 0;
            }
            else
            {
                // Interaction and raycasts are switched off right away below, so the window stops
                // taking clicks during its 0.3 second fade.
                myCanvasGroup.DOFade(0, .3f);
            }
            myCanvasGroup.interactable = false;
            myCanvasGroup.blocksRaycasts = false;
            isOpen = false;
        }
        public virtual void OpenWindow(bool immediatly = false)
        {
            if (immediatly)
            {
                myCanvasGroup.alpha = 1f;
            }
            else
            {
                // Input is enabled at once, while the alpha is still rising.
                myCanvasGroup.DOFade(1, .3f);
            }
            
            myCanvasGroup.interactable = true;
            myCanvasGroup.blocksRaycasts = true;
            isOpen = true;
        }
    }


    public class StringInputWinManager : TFStaticWindow
    {
        public static StringInputWinManager Instance;

        /// <summary>
        /// Read by UpdateWinSize and assigned in Start, so resizing needs Start to have run.
        /// </summary>
        RectTransform myRectTran;
        public Text titleText;
        public Text tipsText;
        public RectTransform itemsParent;
        public RectTransform itemPrefab;
        public RectTransform pwdItemPrefab;

        /// <summary>
        /// These three arrays run in parallel, one entry per label of the current form, and all of
        /// them are null when no form rows exist.
        /// </summary>
        GameObject[] itemsObjs;
        Text[] labelTexts;
        InputField[] inputFields;
        public Transform bottomTran;
        public Button enterBtn;
        public Button cancelBtn;
        public UpdateLayout updateLayout;

        protected override void Awake()
        {
            if (Instance != null)
            {
                Instance = null;
            }
            Instance = this;
            base.Awake();
        }
        private void Start()
        {
            myRectTran = transform.GetComponent<RectTransform>();
            if (titleText == null)
            {
                titleText = transform.Find("TitleBar/TitleText").GetComponent<Text>();
            }
            if (tipsText == null)
            {
                tipsText = transform.Find("Panel/Text").GetComponent<Text>();
            }
            if (enterBtn == null)
            {
                enterBtn = transform.Find("Panel/Bottom/EnterBtn").GetComponent<Button>();
            }
            if (cancelBtn == null)
            {
                cancelBtn = transform.Find("Panel/Bottom/CancelBtn").GetComponent<Button>();
            }
            if (bottomTran == null)
            {
                bottomTran = transform.Find("Panel/Bottom");
            }
            // Starts hidden with no fade so it doesn't flash on the first frame, unless Show has
            // already opened it.
            if (!isOpen)
            {
                CloseWindow(true);
            }
        }
        private void Update()
        {

        }

        // 展示字符串信息
        public void Show(string _msgString)
        {
            OpenWindow(false);
            if (tipsText == null)
            {
                Start();
            }
            tipsText.text = _msgString;
            // Destroying the rows also clears labelTexts, so a later form call with the same tip
            // and labels builds fresh rows.
            ClearContent();
            enterBtn.gameObject.SetActive(true);
            cancelBtn.gameObject.SetActive(false);
            // Dropping listeners left by an earlier form call means Enter here only closes the
            // window.
            enterBtn.onClick.RemoveAllListeners();
            enterBtn.onClick.AddListener(() => { this.CloseWindow(); });
        }
        // 展示输入窗口
        public void Show(string _msgString, string[] _labelStrings,InputField.ContentType[] contentTypes, Action<string[]> enterAction, Action cancelAction = null)
        {
            OpenWindow();
            if (tipsText == null)
            {
                Start();
            }
            // When the tip and labels match the rows on screen, those rows and any text typed into
            // them are kept; content types take no part in the comparison.
            if (!IsSameData(_msgString, _labelStrings))
            {
                ClearContent();
                tipsText.text = _msgString;
                if (_labelStrings != null && _labelStrings.Length > 0)
                {
                    labelTexts = new Text[_labelStrings.Length];
                    inputFields = new InputField[_labelStrings.Length];
                    itemsObjs = new GameObject[_labelStrings.Length];
                    for (int i = 0, num = _labelStrings.Length; i < num; i++)
                    {
                        // A missing or short contentTypes falls back to Standard: with labels
                        // {"A","B"} and contentTypes {Password}, row 0 uses pwdItemPrefab and row
                        // 1 uses itemPrefab.
                        InputField.ContentType tp = contentTypes != null && contentTypes.Length > i ? contentTypes[i] : InputField.ContentType.Standard;
                        RectTransform tran;
                        if (tp == InputField.ContentType.Password)
                        {
                            tran = Instantiate(pwdItemPrefab, itemsParent);
                        }
                        else
                        {
                            tran = Instantiate(itemPrefab, itemsParent);
                        }
                        tran.gameObject.SetActive(true);
                        // Each prefab copy needs children named Text and InputField, since Find
                        // returns null otherwise and the GetComponent call would then throw.
                        tran.name = i.ToString();
                        labelTexts[i] = tran.Find("Text").GetComponent<Text>();
                        labelTexts[i].text = _labelStrings[i];
                        inputFields[i] = tran.Find("InputField").GetComponent<InputField>();
                        inputFields[i].gameObject.name = "InputField" + i;
                        inputFields[i].contentType = tp;
                        itemsObjs[i] = tran.gameObject;
                    }
                    // Puts the button bar last among its siblings, so it follows the new rows when
                    // it shares their parent.
                    bottomTran.SetAsLastSibling();
                }
            }
            enterBtn.gameObject.SetActive(true);
            cancelBtn.gameObject.SetActive(true);
            enterBtn.onClick.RemoveAllListeners();
            // Listeners are replaced on every call, so only the enterAction and cancelAction of
            // the latest Show fire.
            enterBtn.onClick.AddListener(() => {
                // A form with no rows counts as filled, so Enter then passes an empty array.
                if (HaveFilled())
                {
                    // Uses this call's label count, none for null labels; it matches inputFields
                    // because the fields were built or kept for these same labels.
                    string[] tempStrs = new string[_labelStrings == null ? 0 : _labelStrings.Length];
                    for (int i = 0, num = tempStrs.Length; i < num; i++)
                    {
                        tempStrs[i] = inputFields[i].text;
                    }
                    enterAction(tempStrs);
                    CloseWindow();
                }
                else
                {
                    // The window stays open so the remaining empty fields can still be filled.
                    TipsWinManager.Instance?.ShowTips("还有数据没填");
                }
            });
            cancelBtn.onClick.RemoveAllListeners();
            cancelBtn.onClick.AddListener(() => {
                if (cancelAction != null)
                {
                    cancelAction();
                }
                CloseWindow();
            });

            // Started after the rows exist, so the new height takes them into account.
            StartCoroutine(UpdateWinSize());
        }
        /// <summary>
        /// Refreshes the layout and waits two frames so the Panel rect reflects the new rows before
        /// it is read; the window height is that height plus 64, so a Panel of 236 gives 300.
        /// </summary>
        IEnumerator UpdateWinSize()
        {
            updateLayout.Refresh(true);
            yield return 0;
            yield return 0;
            float valueAll = 64 + transform.Find("Panel").GetComponent<RectTransform>().rect.height;
            myRectTran.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, valueAll);
        }
        /// <summary>
        /// 是否是同样的展示数据
        /// </summary>
        /// <param name="_tipsStr"></param>
        /// <param name="_labelStrs"></param>
        /// <returns></returns>
        bool IsSameData(string _tipsStr, string[] _labelStrs)
        {
            // An empty tip never matches, and neither do null labels, so such calls always clear
            // the rows and set the tip again.
            if (!string.IsNullOrEmpty(_tipsStr) && _tipsStr == tipsText.text)
            {
                if (_labelStrs != null && labelTexts != null && _labelStrs.Length == labelTexts.Length)
                {
                    for (int i = 0, num = _labelStrs.Length; i < num; i++)
                    {
                        if (_labelStrs[i] != labelTexts[i].text)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// 是否填写数据
        /// </summary>
        /// <returns></returns>
        bool HaveFilled()
        {
            // Null means there are no form rows, which counts as filled; any single empty field
            // fails the check.
            if (inputFields != null)
            {
                for (int i = 0, num = inputFields.Length; i < num; i++)
                {
                    if (string.IsNullOrEmpty(inputFields[i].text))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 清除TFInputWithLabel内容
        /// </summary>
        void ClearContent()
        {
            if (itemsObjs != null)
            {
                for (int i = 0; i < itemsObjs.Length; i++)
                {
                    // Destroy takes effect at the end of the frame; the arrays are dropped now so
                    // later checks no longer see these rows.
                    Destroy(itemsObjs[i]);
                }
                // labelTexts goes too, so IsSameData can't match the texts of destroyed items.
                itemsObjs = null;
                labelTexts = null;
                inputFields = null;
            }
        }
    }
    /// <summary> 提示窗口：展示一条提示信息 </summary>
    public class TipsWinManager : TFStaticWindow
    {
        public static TipsWinManager Instance;

        public Text tipsText;

        protected override void Awake()
        {
            if (Instance != null)
            {
                Instance = null;
            }
            Instance = this;
            base.Awake();
        }
        private void Start()
        {
            if (tipsText == null)
            {
                tipsText = transform.Find("Panel/Text").GetComponent<Text>();
            }
            // ShowTips can run Start early through its fallback, and isOpen then keeps this step
            // from hiding the tip it just opened.
            if (!isOpen)
            {
                CloseWindow(true);
            }
        }

        // 展示提示信息
        public void ShowTips(string _tipsString)
        {
            if (tipsText == null)
            {
                Start();
            }
            // The text is set before OpenWindow, so the new message is already in place when the
            // fade starts.
            tipsText.text = _tipsString;
            OpenWindow();
        }
    }
}
