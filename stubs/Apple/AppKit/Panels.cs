// Stands in for AppKit's alerts and file panels, answered from HeadlessAnswers.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace AppKit
{
    public partial class NSAlert : NSObject
    {
        readonly List<NSButton> _buttons = new List<NSButton>();
        public string MessageText { get; set; } = "";
        public NSAlertStyle AlertStyle { get; set; }
        public NSButton[] Buttons => _buttons.ToArray();

        public NSButton AddButton(string title)
        {
            var button = new NSButton { Title = title, Tag = 1000 + _buttons.Count };
            _buttons.Add(button);
            return button;
        }

        /// <summary>The response: 1000 + the index of the answered button (the first when none is queued).</summary>
        public nint RunModal()
        {
            if (_buttons.Count == 0) AddButton("OK");
            // Unlike AppKit's alert, which blocks until a button is clicked, the answer comes from
            // the queue at once, and a title that matches no button throws.
            if (!HeadlessAnswers.TryTake($"alert \"{MessageText}\" [{string.Join(", ", _buttons.Select(b => b.Title))}]", out var answer)) return 1000;
            if (answer is string title)
            {
                var button = _buttons.FirstOrDefault(b => b.Title == title) ?? throw new ArgumentException($"The alert has no button \"{title}\".");
                return button.Tag;
            }
            return (nint)Convert.ToInt64(answer);
        }

        public nint RunSheetModal(NSWindow window) => RunModal();
        public void BeginSheet(NSWindow window) => RunModal();
        /// <summary>
        /// The handler runs before BeginSheet returns, whereas AppKit returns at once and calls it
        /// only when the sheet is dismissed.
        /// </summary>
        public void BeginSheet(NSWindow window, Action<nint> onEnded) => onEnded?.Invoke(RunModal());
    }

    public partial class NSSavePanel : NSPanel
    {
        public static NSSavePanel SavePanel => new NSSavePanel();
        public string Prompt { get; set; }
        public string Message { get; set; }
        public string[] AllowedFileTypes { get; set; }
        public string NameFieldLabel { get; set; }
        public string NameFieldStringValue { get; set; } = "";
        public string Directory { get; set; }
        public NSUrl Url { get; protected set; }

        /// <summary>NSModalResponse.OK with the queued path (relative paths are taken in Directory), else Cancel.</summary>
        public nint RunModal()
        {
            var question = $"{GetType().Name} \"{Title}\" {NameFieldStringValue} in {Directory} ({string.Join(", ", AllowedFileTypes ?? new string[0])})";
            if (!HeadlessAnswers.TryTake(question, out var answer) || answer == null || answer is NSModalResponse) return (nint)(long)NSModalResponse.Cancel;
            var paths = (answer as string[] ?? new[] { (string)answer }).Select(p => System.IO.Path.Combine(Directory ?? Environment.CurrentDirectory, p)).ToArray();
            Accept(paths);
            return (nint)(long)NSModalResponse.OK;
        }

        protected virtual void Accept(string[] paths) { Url = NSUrl.FromFilename(paths[0]); NameFieldStringValue = System.IO.Path.GetFileName(paths[0]); }

        public void BeginSheet(NSWindow window, Action<nint> onComplete) => onComplete?.Invoke(RunModal());
    }

    public partial class NSOpenPanel : NSSavePanel
    {
        public static NSOpenPanel OpenPanel => new NSOpenPanel();
        public bool AllowsMultipleSelection { get; set; }
        public bool CanChooseFiles { get; set; } = true;
        public bool CanChooseDirectories { get; set; }
        public NSUrl[] Urls { get; private set; } = new NSUrl[0];

        protected override void Accept(string[] paths)
        {
            // AppKit does not throw here: without multiple selection, its user can pick just one
            // item.
            if (!AllowsMultipleSelection && paths.Length > 1) throw new ArgumentException("The panel allows one selection only.");
            base.Accept(paths);
            Urls = paths.Select(NSUrl.FromFilename).ToArray();
        }
    }
}
