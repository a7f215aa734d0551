/*
 * A bordered text label that places itself along a container's width at a fractional position and
 * sizes its width to its text. A frame-change observer on the container and the ViewProportion
 * setter both lead to UpdateFrame, which queues the layout on the main thread. Setting the text or
 * placeholder resizes the width. As its own delegate, it turns cancel, newline, tab and backtab
 * commands into focus changes or events, and raises TextChanged when editing ends. Its context
 * menu raises DeleteRequested.
 */
using System;
using System.Diagnostics;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Playable.Common;
using Playable.Common.Logging;

namespace Playable.Mac.Views.TimePoints.TimePointLabels
{
    /// <summary>
    /// Represents a simple Mac-style text field. This class exists to change display behavior. 
    /// </summary>
	public class TimePointTextView : NSTextField, INSTextFieldDelegate, INSTextViewDelegate
	{
		public event EventHandler TextChanged;
		public event EventHandler DeleteRequested;
		public event EventHandler EditNextRequested;
		public event EventHandler EditPreviousRequested;
		
		/// <summary>
		/// Token returned by AddObserver, kept so Dispose can unregister this exact observer.
		/// </summary>
		private readonly NSObject _observer_NSViewFrameDidChangeNotification;
		private const int _bottomMarginOffset = 1;
		private const int _viewHeight = 20;
		/// <summary>
		/// Shifts the computed origin one point left before any clamping.
		/// </summary>
		private const int _viewXOffset = -1;
		private readonly NSView _container;
		private double _proportion;
		/// <summary>
		/// Text captured when focus or editing begins; AbortEditing writes it back.
		/// </summary>
		private string _preEditStringValue;
		
		public TimePointTextView(NSView container)
        {
	        _container = container;

	        // Only notifications whose sender is _container reach HandleContainerFrameChanged.
	        _observer_NSViewFrameDidChangeNotification =
		        NSNotificationCenter.DefaultCenter.AddObserver(
			        NSView.FrameChangedNotification,
			        HandleContainerFrameChanged,
			        _container);

	        // Runs after _container is assigned, because UpdateFrame reads the container's width.
	        Initialize();
		}
		
		void Initialize()
		{
			this.Bordered = true;
			this.BackgroundColor = Styling.CurrentTheme.TimePointLabelBackgroundColor;
			this.Bezeled = true;
			// Without this the exported delegate methods below would never be called.
			this.Delegate = this;
			this.LineBreakMode = NSLineBreakMode.TruncatingTail;
			this.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.MaxXMargin;
			UpdateFrame();
		}

        #region Handle Right Click

		/// <summary>
		/// Ignores the menu passed in and returns a new one, so only the delete item is shown.
		/// </summary>
		[Export("textView:menu:forEvent:atIndex:")]
		public NSMenu MenuForEvent(NSTextView view, NSMenu menu, NSEvent theEvent, nuint charIndex)
		{
			return GetMenu();
		}

		private NSMenu GetMenu()
		{
			var nsMenu = new NSMenu
			{
				AllowsContextMenuPlugIns = false
			};
			
			var deleteMarkerMenuItem = new NSMenuItem("Delete Marker", DeleteMarkerEventHandler);
			nsMenu.AddItem(deleteMarkerMenuItem);

			return nsMenu;
		}

		private void DeleteMarkerEventHandler(object sender, EventArgs e)
		{
			DeleteRequested?.Invoke(this, EventArgs.Empty);
		}

        #endregion
		
        #region StringValue/PlaceholderString
        
		public override string StringValue 
		{ 
			get
			{
				return base.StringValue;
			} 
			set 
			{ 
				// Null is stored as an empty string, and the caller's stack trace is logged.
				if (value is null)
				{
					var stackTrace = new StackTrace();
					Log.Instance.Warning("value is null " + stackTrace);
					base.StringValue = "";
				}
				else
				{
					base.StringValue = value;
				}
				SizeToContent();
			}
		}

		public override string PlaceholderString
		{
			get => base.PlaceholderString;
			set
			{
				base.PlaceholderString = value;
				SizeToContent();
			}
		}

		/// <summary>
		/// Re-assigns the current text, then sets the width to what SizeThatFits returns for a
		/// 100-wide box at the current height; origin and height stay the same.
		/// </summary>
		void SizeToContent()
		{
			// "backdoor" set.
			base.StringValue = base.StringValue; // this prevents resizing issues upon beginning edit.
			
			nfloat frameHeight = this.Frame.Height;
			var startingSize = new CGSize(100, frameHeight);
			CGSize resultantSize = this.SizeThatFits(startingSize);
			this.Frame = new CGRect(Frame.X, Frame.Y, resultantSize.Width, Frame.Height);
		}
		
		#endregion

		#region Control Focus
		
		public override bool AcceptsFirstResponder() => true;
		
		public override bool BecomeFirstResponder()
		{
			// Captured here as well as on begin-editing, so Escape has a value to restore even
			// before any typing.
			_preEditStringValue = this.StringValue;
			return base.BecomeFirstResponder();
		}
		
		public override bool ResignFirstResponder()
		{
			this.Window.InvalidateCursorRectsForView(this);
			return base.ResignFirstResponder();
		}
		
		public bool IsSelected => this.Window.FirstResponder == this;
		
		#endregion
		
		#region NSTextFieldDelegate

		[Export("controlTextDidChange:")]
		private void TextDidChange(NSNotification notification)
		{
			SizeToContent();
		}

		[Export("controlTextDidBeginEditing:")]
		private void TextDidBeginEditing(NSNotification notification)
		{
			_preEditStringValue = this.StringValue;
		}

		[Export("controlTextDidEndEditing:")]
		private void TextDidEndEditing(NSNotification notification)
		{
			TextChanged?.Invoke(this, EventArgs.Empty);
		}
		
		[Export("control:textView:doCommandBySelector:")]
		public bool DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
		{
			// Returning true marks the command as handled, so the text view skips its default
			// action. Clearing the first responder ends editing.
			if (commandSelector == new Selector("cancelOperation:"))
			{
				if (IsEditing)
				{
					AbortEditing();
				}
				
				Window.MakeFirstResponder(null);
				return true;
			}

			if (commandSelector == new Selector("insertNewline:"))
			{
				Window.MakeFirstResponder(null);
				return true;
			}
			
			// Tab and backtab move editing to neighbouring labels via handlers instead of
			// inserting characters.
			if (commandSelector.Name == "insertTab:")
			{
				EditNextRequested?.Invoke(this, EventArgs.Empty);
				return true;
			}
			
			if (commandSelector.Name == "insertBacktab:")
			{
				EditPreviousRequested?.Invoke(this, EventArgs.Empty);
				return true;
			}

			// Unhandled commands fall through to the text view's default behaviour.
			return false;
		}
		
        #endregion
		
		#region ViewProportion

		private void HandleContainerFrameChanged(NSNotification obj) 
		{
			UpdateFrame();
		}
		
		public double ViewProportion
		{
			get => _proportion;
			set 
			{
				// Only infinity is rejected. Values below 0 or above 1 are kept and later placed
				// without clamping.
				if (double.IsInfinity(value))
					throw new ArgumentException("The value cannot be infinite.");

				// Don't fire events if the value hasn't changed.
				if (_proportion.Equals(value)) return;

				_proportion = value;
				HandleProportionChanged();
			}
		}
		
		public object AssociatedObject { get; set; }
		
		void HandleProportionChanged()
		{
			UpdateFrame();
		}

		private void UpdateFrame()
		{
			// This will ensure that the view isn't resized until the
			// underlying view has actually been resized.
			BeginInvokeOnMainThread(() =>
				{
					nfloat newContainerWidth = _container.Frame.Width;
					
					// calculate displayed view width.
					var viewWidth = Math.Max(Frame.Width, 24);
					var allowableOriginRange = newContainerWidth - viewWidth;
					
					// if we use the padding offset here, the view follows the correct glide at edges,
					// but maintains a consistent proximity to the playhead.
					double originX = (newContainerWidth * ViewProportion) + _viewXOffset; 
					// Example: container 400 wide, label 60 wide, so the allowed range is 0 to
					// 340. Proportion 0.5 gives 199. Proportion 1 gives 399, clamped to 340.
					// Proportion 0 gives -1, clamped to 0. Proportion 1.2 gives 479 and is left
					// unclamped.
					if (ViewProportion >= 0 && ViewProportion <= 1)
					{
						// keep view within the waveform container.
						originX = Constrain.InRange(originX, 0, allowableOriginRange); // need to constrain layout here due to padding.
					}
					
					Frame = new CGRect(originX, _bottomMarginOffset, viewWidth, _viewHeight);
					NeedsDisplay = true;
				});
		}
		
        #endregion

        public override bool AbortEditing()
        {
	        // Restoring through the StringValue property also resizes the label to the restored
	        // text.
	        StringValue = _preEditStringValue;
	        return base.AbortEditing();
        }

        /// <summary>
        /// A field editor is attached only while the text is being edited.
        /// </summary>
        bool IsEditing => this.CurrentEditor != null;

        protected override void Dispose(bool disposing)
        {
	        base.Dispose(disposing);
	        // The centre holds the observer, and through it this label, until it is removed.
	        NSNotificationCenter.DefaultCenter.RemoveObserver(_observer_NSViewFrameDidChangeNotification);
        }
    }
}
