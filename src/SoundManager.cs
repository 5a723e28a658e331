/*
 * Plays the shared UI sound effects through one AudioSource and passes speech and upload requests
 * on to whatever code has filled the public delegate fields. Awake makes the newest instance the
 * static Instance. It then walks the configured roots and adds a ButtonSound to each Button and a
 * ToggleSound to each Toggle below them that lacks one. The static switches gate the fixed clips:
 * interSoundIsOn gates the interaction clip, and tipSoundIsOn gates the success, error and
 * minus-score clips. The speech and upload methods only store the caller's callbacks in fields and
 * fire the start, end or upload delegates.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GeneralBehaviour
{
    /// <summary> 控制通用的音效（交互音效），其他的待集成的音效需要挂在物体上的SoundController来切换 </summary>
    public class SoundManager : MonoBehaviour
    {
        /// <summary>
        /// Holds whichever SoundManager ran Awake last; other scripts reach the sounds through this
        /// field.
        /// </summary>
        public static SoundManager Instance;

        /// <summary>
        /// These are static, so the switches are shared by every instance and keep their values
        /// when instances are replaced; PlayAudioClip and PlayAudioClipSource never read them.
        /// </summary>
        public static bool interSoundIsOn = true;
        public static bool tipSoundIsOn = true;
        public static bool stepSoundIsOn = true;

        public Transform[] btnsTransRoot;
        public AudioSource interactiveAudioSource;
        public AudioClip interactiveAudioClip;
        public AudioClip simpleSuccessAudioClip;
        public AudioClip simpleErrorAudioClip;
        public AudioClip minusScoreAudioClip;
        public AudioSource stepSoundAudioSource;

        /// <summary>
        /// Fired by StartTranVoiceToString and EndTranVoiceToString; nothing in these files
        /// subscribes to them, so without outside subscribers those calls only store the callback.
        /// </summary>
        public System.Action startTranVoiceToStringAction;
        public System.Action endTranVoiceToStringAction;
        /// <summary>
        /// Holds only the callback from the most recent StartTranVoiceToString call; whatever
        /// produces recognised text invokes it.
        /// </summary>
        public System.Action<string> outputStringActionByZalleroMicrophoneToStringByAli;

        public System.Action zalleroStartTranVoiceToMultiAction;
        public System.Action zalleroEndTranVoiceToMultiAction;

        public System.Action<AudioClip> outputAudioClipActionByZalleroMicrophoneToMulti;
        /// <summary>
        /// When this is null, StartUploadAudioClipDataToServer shows a tip instead of passing the
        /// clip on.
        /// </summary>
        public System.Action<AudioClip> zalleroManagerUploadAudioClipToServerAction;
        public System.Action<float> onUploadingAudioClipDataToServerProgress;
        public System.Action<string> onUploadedAudioClipDataToServer;

        private void Awake()
        {
            if (Instance)
            {
                Instance = null;
            }
            Instance = this;

            // GetComponentsInChildren without arguments skips inactive objects, so controls under
            // objects that are inactive at this point get no sound component; null roots are
            // skipped.
            for (int i = 0, iMax = btnsTransRoot.Length; i < iMax; i++)
            {
                if (btnsTransRoot[i] != null)
                {
                    Button[] btns = btnsTransRoot[i].GetComponentsInChildren<Button>();
                    for (int j = 0, num = btns.Length; j < num; j++)
                    {
                        // Checking first keeps a control that already carries the component, such
                        // as a ToggleSound with its own clip, from getting a second one.
                        if (btns[j].gameObject.GetComponent<ButtonSound>() == null)
                        {
                            btns[j].gameObject.AddComponent<ButtonSound>();
                        }
                    }

                    Toggle[] toggles = btnsTransRoot[i].GetComponentsInChildren<Toggle>();
                    for (int j = 0, num = toggles.Length; j < num; j++)
                    {
                        if (toggles[j].gameObject.GetComponent<ToggleSound>() == null)
                        {
                            toggles[j].gameObject.AddComponent<ToggleSound>();
                        }
                    }
                }
            }
        }
        /// <summary> 播放交互音效 </summary>
        public void PlayInteractiveAudioClip()
        {
            if (interSoundIsOn)    //交互的音效
            {
                interactiveAudioSource.clip = interactiveAudioClip;
                interactiveAudioSource.Play();
            }
        }

        /// <summary> 播放提示音效 </summary>
        public void PlaySimpleSuccessAudioClip()
        {
            if (tipSoundIsOn)       //主题的音效
            {
                interactiveAudioSource.clip = simpleSuccessAudioClip;
                interactiveAudioSource.Play();
            }
        }
        /// <summary> 播放失败提示 </summary>
        public void PlaySimpleErrorAudioClip()
        {
            if (tipSoundIsOn)       //主题的音效
            {
                interactiveAudioSource.clip = simpleErrorAudioClip;
                interactiveAudioSource.Play();
            }
        }
        /// <summary> 播放扣分音频 </summary>
        public void PlayMinusScoreAudioClip()
        {
            Debug.Log("播放播放扣分的音频");
            if (tipSoundIsOn)       //主题的音效
            {
                interactiveAudioSource.clip = minusScoreAudioClip;
                interactiveAudioSource.Play();
            }
        }
        /// <summary> 根具制定的音频剪辑播放 </summary>
        public void PlayAudioClip(AudioClip audioClip)
        {
            // A null clip keeps whatever clip the source last held and plays it again, whereas
            // PlayAudioClipSource plays nothing for null.
            if (audioClip != null)
            {
                interactiveAudioSource.clip = audioClip;
            }
            interactiveAudioSource.Play();
        }
        /// <summary> 根据指定的音频剪辑播放 </summary>
        public void PlayAudioClipSource(AudioClip audioClip)
        {
            if (audioClip != null)
            {
                interactiveAudioSource.clip = audioClip;
                interactiveAudioSource.Play();
            }
        }
        /// <summary>
        /// 进行语音输入识别（App运行时）
        /// </summary>
        /// <param name="strStreamAction">得到流式输出的文字时调用，需要外部进行</param>
        /// <param name="lastAudioAction">最后收到的音频片段</param>
        public void StartTranVoiceToString(System.Action<string> strStreamAction, System.Action<AudioClip> lastAudioAction = null, System.Action<string> failedAction = null)
        {
            if (startTranVoiceToStringAction != null)
            {
                startTranVoiceToStringAction();
            }
            // Clearing the field and then adding leaves it holding just strStreamAction, so an
            // earlier caller stops receiving text.
            if (outputStringActionByZalleroMicrophoneToStringByAli != null)
            {
                outputStringActionByZalleroMicrophoneToStringByAli = null;
            }
            outputStringActionByZalleroMicrophoneToStringByAli += strStreamAction;
        }
        /// <summary>
        /// 结束语音输入识别（App运行时）
        /// </summary>
        public void EndTranVoiceToString()
        {
            if (endTranVoiceToStringAction != null)
            {
                endTranVoiceToStringAction();
            }
        }

        /// <summary>
        /// 上传剪辑为数据到服务器
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="uploadingProgressAction"></param>
        /// <param name="uploadedAction">上传完成回调，服务器返回的内容为参数，参数为空代表错误</param>
        /// <param name="failedAction"></param>
        public void StartUploadAudioClipDataToServer(AudioClip ac, System.Action<float> uploadingProgressAction, System.Action<string> uploadedAction = null, System.Action<string> failedAction = null)
        {
            // Overwrites the callbacks of any earlier upload, so only the latest caller is told
            // about progress and completion.
            onUploadingAudioClipDataToServerProgress = uploadingProgressAction;
            onUploadedAudioClipDataToServer = uploadedAction;
            if (zalleroManagerUploadAudioClipToServerAction != null)
            {
                zalleroManagerUploadAudioClipToServerAction(ac);
            }
            else
            {
                // Needs a TipsWinManager in the scene whenever no upload handler is set.
                TipsWinManager.Instance.ShowTips("当前模式不实际上传音频文件进行评判");
            }
        }
    }

}
