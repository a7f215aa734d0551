// Stands in for the person at the screen: where AppKit waits for an answer (NSAlert, NSOpenPanel,
// NSSavePanel, modal windows), the stand-in takes the next answer from this queue, which code in
// the same process (an example, a test, the host) fills. An empty queue answers as a closed
// dialog would: an alert with its first (default) button, a panel with Cancel.
using System;
using System.Collections.Concurrent;
using System.Linq;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
    public static class HeadlessAnswers
    {
        static readonly ConcurrentQueue<object> Answers = new ConcurrentQueue<object>();
        static readonly ConcurrentQueue<string> Asked = new ConcurrentQueue<string>();

        /// <summary>The questions answered, oldest first, as printed: what a person would have seen.</summary>
        public static string[] Questions => Asked.ToArray();

        /// <summary>
        /// Queues an answer. For an alert: the button's title, or its response number (1000 for the
        /// first button). For a panel: a path (string), paths (string[]), or NSModalResponse.Cancel.
        /// For a modal window: the action selector to send to its controller (e.g. "okAction:").
        /// </summary>
        public static void Enqueue(object answer) => Answers.Enqueue(answer);


        public static int Count => Answers.Count;

        internal static bool TryTake(string question, out object answer)
        {
            var taken = Answers.TryDequeue(out answer);
            Asked.Enqueue(question);
            Console.WriteLine($"[{question}] answered: {(taken ? Describe(answer) : "(none, closed)")}");
            return taken;
        }

        static NSControl ControlWithAction(NSView view, string selector) =>
            view is NSControl control && control.Action?.Name == selector ? control : view.Subviews.Select(v => ControlWithAction(v, selector)).FirstOrDefault(c => c != null);

        static string Describe(object answer) => answer is string[] paths ? string.Join(", ", paths) : answer?.ToString() ?? "null";

        internal static void AnswerModalWindow(NSViewController controller)
        {
            if (!TryTake($"modal window {controller.GetType().Name} \"{controller.Title}\"", out var answer)) return;
            // The sender is the control that sends this action, as when a person clicks it.
            if (answer is string selector) MainQueue.Post(() => { if (!Runtime.TrySend(controller, selector, out _, (NSObject)ControlWithAction(controller.View, selector) ?? controller)) throw new InvalidOperationException($"{controller.GetType().Name} has no action {selector}"); });
            else throw new ArgumentException($"A modal window is answered with an action selector, not {answer}.");
        }
    }
}
