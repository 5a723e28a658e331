/*
 * Makes a UI Button pulse by animating its ColorBlock colorMultiplier in a coroutine for a given
 * time, then puts the multiplier back to 1. FlashOn calls FlashOff first, so a new flash replaces
 * a running one instead of competing with it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace GeneralBehaviour
{
    public class ButtonHighLighter : MonoBehaviour
    {
        /// <summary>
        /// Pulse period in milliseconds.
        /// </summary>
        private int freq = 500;

        private Button myButton;

        private Coroutine flashOnCoroutine;

        private void Awake()
        {
            myButton = this.GetComponent<Button>();
        }

        /// <summary>
        /// 开启高亮闪烁, 默认5秒
        /// </summary>
        public void FlashOn(float duration = 5f)
        {
            FlashOff();
            flashOnCoroutine = StartCoroutine(StartFlash(duration));
        }

        IEnumerator StartFlash(float duration = 5f)
        {
            yield return null;
            var startTime = Time.time;
            var colorsBlock = myButton.colors;
            while (Time.time - startTime < duration)
            {
                var passedTime = (Time.time - startTime) * 1000f;
                // Elapsed milliseconds modulo the period give a sawtooth: at 1250 ms, t = 250, val
                // = 250/500*4+1 = 3, so brightness ramps from 1 toward 5 and drops back every 500
                // ms.
                var t = Mathf.RoundToInt(passedTime) % freq;
                float val = t / (float)(freq);
                val *= 4;
                val += 1;
                colorsBlock.colorMultiplier = val;
                // ColorBlock is a struct, so the edited copy must be assigned back to take effect.
                myButton.colors = colorsBlock;
                yield return null;
            }

            colorsBlock.colorMultiplier = 1;
            myButton.colors = colorsBlock;
        }

        //关闭高亮闪烁
        public void FlashOff()
        {
            if (flashOnCoroutine != null)
            {
                StopCoroutine(flashOnCoroutine);
            }
            var colorsBlock = myButton.colors;
            colorsBlock.colorMultiplier = 1;
            myButton.colors = colorsBlock;
        }
    }
}
