// Stands in for CoreAnimation's layers and animations: values are kept and nothing is rendered.
// An added animation runs out at once: its "to" value is not applied (as in CoreAnimation, the
// model layer keeps its value) and AnimationStopped reports it finished.
using System;
using System.Diagnostics;
using Foundation;

namespace CoreAnimation
{
    public partial class CALayer : NSObject
    {
        public float Opacity { get; set; } = 1;
        public CALayer PresentationLayer => this;

        public void AddAnimation(CAAnimation animation, string key) => animation.Stop(true);
    }

    public partial class CAAnimationStateEventArgs : EventArgs
    {
        public CAAnimationStateEventArgs(bool finished) { Finished = finished; }
        public bool Finished { get; set; }
    }

    public partial class CAAnimation : NSObject
    {
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        public static double CurrentMediaTime() => Clock.Elapsed.TotalSeconds;
        public double BeginTime { get; set; }
        public string FillMode { get; set; }
        public double Duration { get; set; }
        public bool AutoReverses { get; set; }
        public float RepeatCount { get; set; }
        public event EventHandler<CAAnimationStateEventArgs> AnimationStarted;
        public event EventHandler<CAAnimationStateEventArgs> AnimationStopped;
        internal void Stop(bool finished) { AnimationStarted?.Invoke(this, new CAAnimationStateEventArgs(false)); AnimationStopped?.Invoke(this, new CAAnimationStateEventArgs(finished)); }
    }

    public partial class CAPropertyAnimation : CAAnimation
    {
        public string KeyPath { get; set; }
    }

    public partial class CABasicAnimation : CAPropertyAnimation
    {
        public static CABasicAnimation FromKeyPath(string path) => new CABasicAnimation { KeyPath = path };
        public NSObject From { get; set; }
        public NSObject To { get; set; }
    }

    public static partial class CAFillMode
    {
        public static string Backwards => "backwards";
        public static string Both => "both";
    }
}
