/*
 * Drives the show/hide components on bare objects built with Make and checks them after stepping
 * frames with Frames, whose optional second argument sets the step length. Each test calls a hide
 * or show entry point, then samples scale, position, CanvasGroup fields, activeSelf or a button's
 * colour multiplier. Together they pin the timing: input flags change at the call itself, a timed
 * hide deactivates the object after its animation ends, and Hide(true) skips the animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Scene;

namespace GeneralBehaviour.Tests
{
    public class ShowHideTests
    {
        [Fact]
        public void ScaleBehaviorShrinksToHideAndPopsBackPastTheOriginalScale()
        {
            var obj = Make("Obj", null);
            obj.transform.localScale = new Vector3(2, 2, 2);
            var behavior = obj.AddComponent<ObjScaleBehavior>();

            behavior.SwitchShowOrHide();
            Assert.False(behavior.IsVisible);
            // After four steps the scale has bottomed out at 0.1 rather than zero while the object
            // is still active; only the fifth step deactivates it, so deactivation follows the
            // shrink.
            Frames(4);
            Assert.Equal(0.1f, obj.transform.localScale.x, 3);
            Assert.True(obj.activeSelf);
            Frames(1);
            Assert.False(obj.activeSelf);

            // Showing reactivates the object at once, before any frame runs.
            behavior.SwitchShowOrHide();
            Assert.True(behavior.IsVisible);
            Assert.True(obj.activeSelf);
            var sizes = new List<float>();
            for (int i = 0; i < 8; i++)
            {
                Frames(1, 0.05f);
                sizes.Add(obj.transform.localScale.x);
            }
            // Across eight 0.05 steps some sample exceeds 2.1, above the original 2, and the last
            // one settles back at 2 within three decimals.
            Assert.True(sizes.Max() > 2.1f);
            Assert.Equal(2f, sizes.Last(), 3);
        }

        [Fact]
        public void UpDownBehaviorEndsWhereItStartedAwayFromTheOrigin()
        {
            var obj = Make("Obj", null);
            obj.transform.position = new Vector3(5, 3, 1);
            var behavior = obj.AddComponent<ObjUpDownScaleBehavior>();
            // One frame runs before Hide, so the behaviour has updated once with the object at (5,
            // 3, 1).
            Frames(1);

            behavior.Hide();
            Frames(5);
            Assert.False(obj.activeSelf);
            // Hidden, the object rests 0.1 below its start height, 3 to 2.9, rather than moving
            // toward the origin.
            Assert.Equal(2.9f, obj.transform.position.y, 3);
            behavior.Show();
            Frames(5);
            // Rounding to three places compares all three axes against the start point after the
            // show.
            Assert.Equal(new[] { 5f, 3f, 1f }, new[] { obj.transform.position.x, obj.transform.position.y, obj.transform.position.z }.Select(v => MathF.Round(v, 3)));
        }

        [Fact]
        public void AlphaBehaviorFadesAndBlocksInputWhileHidden()
        {
            var behavior = Make("Panel", null, typeof(UIShowHideViaAlpha)).GetComponent<UIShowHideViaAlpha>();
            var group = behavior.GetComponent<CanvasGroup>();

            behavior.Hide();
            // Hide clears interactable and blocksRaycasts at the call, before the fade has lowered
            // alpha.
            Assert.False(group.interactable || group.blocksRaycasts);
            Frames(2);
            // Two steps in, alpha is partway between 0.1 and 0.9, so the fade is gradual rather
            // than a jump.
            Assert.InRange(group.alpha, 0.1f, 0.9f);
            Frames(3);
            Assert.Equal(0f, group.alpha);
            Assert.False(behavior.gameObject.activeSelf);

            behavior.Show();
            Frames(4);
            Assert.Equal(1f, group.alpha);
            Assert.True(group.interactable && group.blocksRaycasts);

            // Hide(true) sets alpha to 0 and deactivates within the call, with no frame stepped.
            behavior.Hide(true);
            Assert.Equal(0f, group.alpha);
            Assert.False(behavior.gameObject.activeSelf);
        }

        [Fact]
        public void ScaleAlphaBehaviorShrinksOnTimedHideAndKeepsTheScaleOnImmediateHide()
        {
            var panel = Make("Panel", null);
            panel.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            var behavior = panel.AddComponent<UIShowOrHideViaScaleAlpha>();
            var group = panel.GetComponent<CanvasGroup>();

            behavior.Hide();
            Assert.False(group.interactable || group.blocksRaycasts);
            Frames(5);
            // The timed hide drives both scale and alpha to exactly zero.
            Assert.Equal(0f, panel.transform.localScale.x);
            Assert.Equal(0f, group.alpha);
            Assert.False(panel.activeSelf);

            behavior.Show();
            Frames(4);
            Assert.Equal(1.5f, panel.transform.localScale.x, 3);
            Assert.Equal(1f, group.alpha);
            Assert.True(group.interactable);

            // The immediate hide zeroes alpha and deactivates but leaves the scale at 1.5.
            behavior.Hide(true);
            Assert.Equal(0f, group.alpha);
            Assert.Equal(1.5f, panel.transform.localScale.x, 3);
            Assert.False(panel.activeSelf);
        }

        [Fact]
        public void HighlightPulsesBetweenOneAndFiveThenGoesBackToOne()
        {
            var button = Make("Btn", null, typeof(Button), typeof(ButtonHighLighter)).GetComponent<Button>();
            var highlighter = button.GetComponent<ButtonHighLighter>();

            highlighter.FlashOn(1f);
            var pulse = new List<float>();
            for (int i = 0; i < 16; i++)
            {
                Frames(1, 0.06f);
                pulse.Add(button.colors.colorMultiplier);
            }
            // During FlashOn(1f) every sample lies in [1, 5], and more than five distinct values
            // show the multiplier changes smoothly rather than toggling.
            Assert.All(pulse, m => Assert.InRange(m, 1f, 5f));
            Assert.True(pulse.Distinct().Count() > 5);
            // Three further default steps end the flash, leaving the multiplier at exactly 1.
            Frames(3);
            Assert.Equal(1f, button.colors.colorMultiplier);

            // A second FlashOn replaces the running flash, and FlashOff ends it at 1 even mid-pulse.
            highlighter.FlashOn(5f);
            Frames(4, 0.07f);
            highlighter.FlashOn(5f);
            Frames(4, 0.07f);
            highlighter.FlashOff();
            Assert.Equal(1f, button.colors.colorMultiplier);
            Frames(4, 0.07f);
            Assert.Equal(1f, button.colors.colorMultiplier);
        }
    }
}
