/*
 * Keeps the transport view model's ElementWidth equal to the view's frame width and forwards
 * scroll-wheel events to the shared scroll handler for the selected track. The view models come
 * from the dependency container at construction. Once the view loads, frame-change notifications
 * are enabled and observed so each resize updates the width, and the width is also set once
 * immediately.
 */
using System;
using AppKit;
using Foundation;
using Playable.Common.DependencyInjection;
using Playable.Application;
using Playable.Application.Transport;
using Playable.Mac.Events;

namespace Playable.Mac.Views.Transport
{
  [Register("TransportViewController")]
  public class TransportViewController : NSViewController
  {
    private NSObject _observer_NSViewFrameDidChangeNotification;

    private readonly IApplicationViewModel _applicationViewModel;
    private readonly ITransportViewModel _transportViewModel;

    public TransportViewController(IntPtr handle) : base(handle)
    {
      _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
      _transportViewModel = _applicationViewModel.TransportViewModel;
    }

    public override void ViewDidLoad()
    {
      base.ViewDidLoad();

      // Without this the view posts no frame-change notifications, and the observer below never
      // fires.
      View.PostsFrameChangedNotifications = true;

      _observer_NSViewFrameDidChangeNotification = NSNotificationCenter.DefaultCenter.AddObserver(new NSString("NSViewFrameDidChangeNotification"), HandleFrameChanged, View);

      UpdateElementWidth();
    }

    private void HandleFrameChanged(NSNotification obj)
    {
      UpdateElementWidth();
    }

    private void UpdateElementWidth()
    {
      _transportViewModel.ElementWidth = View.Frame.Width;
    }

    public override void ScrollWheel(NSEvent theEvent)
    {
      ScrollEventHandler.Scroll(theEvent, View, _applicationViewModel.SelectedTrackViewModel);
    }

    void ReleaseDesignerOutlets()
    {
    }
  }
}
