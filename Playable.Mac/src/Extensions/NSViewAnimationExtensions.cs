/*
 * Opacity animation helpers for views backed by Core Animation layers. Each animation is added on
 * the main thread under the key "opacity", so starting a new one replaces any opacity animation
 * already running on that layer.
 */
using System;
using AppKit;
using CoreAnimation;
using Foundation;

namespace Playable.Mac.Extensions
{
    public static class NSViewAnimationExtensions
    {
        public static void AnimateOpacity(this NSView view, float toOpacity, float duration, Action onCompletion = null)
        {
            view.AnimateOpacity(toOpacity, duration, 0.0, onCompletion);
        }

        public static void AnimateOpacity(this NSView view, float toOpacity, float duration, double beginDelaySeconds, Action onCompletion = null)
        {
            view.InvokeOnMainThread(() =>
            {
                // The model value is set to the target first, so the layer keeps that opacity once
                // the animation finishes and is removed.
                view.Layer.Opacity = toOpacity;
                var animation = CABasicAnimation.FromKeyPath("opacity");
                // Starting from the presentation opacity means an interrupted fade continues from
                // what is on screen instead of jumping.
                animation.From = new NSNumber(view.GetCurrentOpacity());
                animation.To = new NSNumber(toOpacity);
                animation.Duration = duration;
                animation.SetBeginDelay(beginDelaySeconds);
                animation.AnimationStopped += (sender, e) =>
                {
                    // Finished is false when the animation is cut short, for example by a newer
                    // "opacity" animation, so the callback runs only on a full run.
                    if (e.Finished)
                    {
                        onCompletion?.Invoke();
                    }
                };
                view.Layer.AddAnimation(animation, "opacity");
            });
        }

        public static void RepeatedlyAnimateOpacityBetween(this NSView view, float targetOpacity1, float targetOpacity2, float duration)
        {
            view.InvokeOnMainThread(() =>
            {
                view.Layer.Opacity = targetOpacity1;
                var animation = CABasicAnimation.FromKeyPath("opacity");
                animation.From = new NSNumber(targetOpacity1);
                animation.To = new NSNumber(targetOpacity2);
                animation.Duration = duration;
                animation.AutoReverses = true;
                // With AutoReverses this pulses from the first opacity to the second and back,
                // with no end.
                animation.RepeatCount = float.PositiveInfinity;
                view.Layer.AddAnimation(animation, "opacity");
            });
        }

        private static void SetBeginDelay(this CAAnimation animation, double delaySeconds)
        {
            var now = CAAnimation.CurrentMediaTime();
            animation.BeginTime = now + delaySeconds;
            // Backwards fill holds the From value during the delay, so the layer does not show the
            // target opacity before the animation begins.
            animation.FillMode = CAFillMode.Backwards;
        }

        public static float GetCurrentOpacity(this NSView view)
        {
            // Falls back to the model opacity when no presentation layer exists yet.
            return view.Layer.PresentationLayer?.Opacity ?? view.Layer.Opacity;
        }
    }
}
