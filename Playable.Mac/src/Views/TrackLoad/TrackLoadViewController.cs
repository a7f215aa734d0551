/*
 * Shows a track loading overlay with a message, a spinner and a tinted image, driven by whichever
 * track load view model the application view model currently holds. When that view model is
 * swapped, the setter unsubscribes from the old one, subscribes to the new one and copies its
 * state into the controls. Every view model event is marshaled to the main thread before it
 * touches the controls. The view starts hidden, is shown by FileLoadStarted, and is hidden while
 * IsLoaded is true. The image is the named image scaled 1.5 times and tinted with the default wave
 * color, and it is rebuilt when that color changes.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Playable.Application;
using Playable.Application.Events;
using Playable.Application.TrackLoad;
using Playable.Common.DependencyInjection;
using Playable.Domain;
using Playable.Mac.Drawing;

namespace Playable.Mac.Views.TrackLoad
{
    [Register("TrackLoadViewController")]
    public class TrackLoadViewController : NSViewController
    {
        /// <summary>
        /// Applied to both dimensions of the source image; a 40×20 image becomes 60×30.
        /// </summary>
        private const float _imageScaling = 1.5f;
        
        private readonly IApplicationViewModel _applicationViewModel;

        /// <summary>
        /// Current track load view model; it may be null, and every use checks for that.
        /// </summary>
        private ITrackLoadViewModel _trackLoadViewModel;

        /// <summary>
        /// Name of the image currently built, kept so an unchanged name does not rebuild the image.
        /// </summary>
        private string _imageName;
        

        public TrackLoadViewController(IntPtr handle)
            : base(handle)
        {
            _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            _applicationViewModel.DefaultWaveColorChanged += HandleDefaultWaveColorChanged;
            _applicationViewModel.TrackLoadViewModelChanged += HandleTrackLoadViewModelChanged;
            // Goes through the property setter so the first view model is subscribed; its state is
            // copied once the view has loaded.
            TrackLoadViewModel = _applicationViewModel.TrackLoadViewModel;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // Both the overlay and the image start hidden until view model events or state reveal
            // them.
            View.Hidden = true;
            Image.Hidden = true;
        }

        private void HandleTrackLoadViewModelChanged(object sender, EventArgs<ITrackLoadViewModel> e)
        {
            // The swap runs on the main thread, because the setter goes on to update the controls.
            InvokeOnMainThread(() => { TrackLoadViewModel = e.Value; });
        }

        private ITrackLoadViewModel TrackLoadViewModel
        {
            get { return _trackLoadViewModel; }
            set
            {
                // Passing the same instance again is ignored, so its handlers are not attached
                // twice.
                if (_trackLoadViewModel == value)
                {
                    return;
                }
                
                // The old view model is unsubscribed before it is replaced, so its events stop
                // reaching this controller.
                RemoveEventHandlers(_trackLoadViewModel);
                _trackLoadViewModel = value;
                Subscribe(_trackLoadViewModel);
                UpdateFromTrackLoadViewModel();
            }
        }

        private void RemoveEventHandlers(ITrackLoadViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }
            
            viewModel.FileLoadStarted -= TrackLoadViewModelFileLoadStarted;
            viewModel.MessageChanged -= TrackLoadViewModelMessageChanged;
            viewModel.IsBusyChanged -= TrackLoadViewModelIsBusyChanged;
            viewModel.IsLoadedChanged -= TrackLoadViewModelIsLoadedChanged;
            viewModel.ImageNameChanged -= TrackLoadViewModelImageNameChanged;
        }

        private void Subscribe(ITrackLoadViewModel viewModel)
        {
            if (viewModel == null)
            {
                return;
            }
            
            viewModel.FileLoadStarted += TrackLoadViewModelFileLoadStarted;
            viewModel.MessageChanged += TrackLoadViewModelMessageChanged;
            viewModel.IsBusyChanged += TrackLoadViewModelIsBusyChanged;
            viewModel.IsLoadedChanged += TrackLoadViewModelIsLoadedChanged;
            viewModel.ImageNameChanged += TrackLoadViewModelImageNameChanged;
        }

        private void UpdateFromTrackLoadViewModel()
        {
            // Until the view loads there are no controls; the overlay then starts hidden.
            if (!ViewLoaded)
            {
                return;
            }

            if (TrackLoadViewModel == null)
            {
                // A null view model resets the controls: empty message, spinner hidden, no image,
                // and IsLoaded false, which leaves the view visible.
                Message = "";
                IsBusy = false;
                IsLoaded = false;
                ImageName = null;
                return;
            }
            
            Message = TrackLoadViewModel.Message;
            IsBusy = TrackLoadViewModel.IsBusy;
            IsLoaded = TrackLoadViewModel.IsLoaded;
            ImageName = TrackLoadViewModel.ImageName;
        }
        
        private void TrackLoadViewModelFileLoadStarted(object sender, EventArgs e)
        {
            // This event only reveals the view; hiding it again comes from IsLoaded.
            InvokeOnMainThread(() => { View.Hidden = false; });
        }

        private void TrackLoadViewModelMessageChanged(object sender, EventArgs<string> e)
        {
            InvokeOnMainThread(() => { Message = e.Value; });
        }

        private void TrackLoadViewModelIsBusyChanged(object sender, EventArgs<bool> e)
        {
            InvokeOnMainThread(() => { IsBusy = e.Value; });
        }

        private void TrackLoadViewModelIsLoadedChanged(object sender, EventArgs<bool> e)
        {
            InvokeOnMainThread(() => { IsLoaded = e.Value; });
        }

        private void TrackLoadViewModelImageNameChanged(object sender, EventArgs<string> e)
        {
            InvokeOnMainThread(() => { ImageName = e.Value; });
        }

        private void HandleDefaultWaveColorChanged(object sender, EventArgs<Color> e)
        {
            // Rebuilds the image with the same name so the tint picks up the new color; the
            // ImageName setter would skip it because the name has not changed.
            InvokeOnMainThread(UpdateImage);
        }

        private string Message
        {
            // A null message shows as an empty label.
            set { MessageLabel.StringValue = value ?? ""; }
        }
        
        private bool IsBusy
        {
            set
            {
                // Busy shows the spinner and starts it; not busy only hides it.
                if (value)
                {
                    Spinner.Hidden = false;
                    Spinner.StartAnimation(this);
                }
                else
                {
                    Spinner.Hidden = true;
                }
            }
        }
        
        private bool IsLoaded
        {
            // Hidden follows IsLoaded directly: the overlay disappears once loaded and shows while
            // not loaded.
            set { View.Hidden = value; }
        }
        
        private string ImageName
        {
            set
            {
                if (_imageName == value)
                {
                    return;
                }
                
                _imageName = value;
                UpdateImage();
            }
        }

        private void UpdateImage()
        {
            // A null or empty name hides the image view and clears its image.
            Image.Hidden = string.IsNullOrEmpty(_imageName);
            if (string.IsNullOrEmpty(_imageName))
            {
                Image.Image = null;
                return;
            }
            
            var sourceImage = NSImage.ImageNamed(_imageName);
            // Both sides are scaled by _imageScaling to get the size of the new image.
            var newSize = new CGSize(sourceImage.Size.Width * _imageScaling, sourceImage.Size.Height * _imageScaling);
            // The new image's content is produced by DrawImage through the drawing handler, at the
            // scaled size.
            Image.Image = NSImage.ImageWithSize(newSize, false, rect => DrawImage(rect, sourceImage));
        }

        private bool DrawImage(CGRect rect, NSImage sourceImage)
        {
            // Draws the whole source image across the rect; the empty source rect stands for the
            // full image.
            sourceImage.DrawInRect(rect, CGRect.Empty, NSCompositingOperation.SourceOver, 1);

            var tintColor = _applicationViewModel.DefaultWaveColor.ToNsColor();
            tintColor.Set();
            // SourceAtop paints the tint only where the drawn image already has coverage, so the
            // shape keeps its transparency and takes the wave color.
            NSGraphics.RectFill(rect, NSCompositingOperation.SourceAtop);
            
            // Returning true reports that drawing succeeded.
            return true;
        }
        
        #region designer outlets

        [Outlet]
        private NSImageView Image { get; set; }
        
        [Outlet]
        private NSTextField MessageLabel { get; set; }
        
        [Outlet]
        private NSProgressIndicator Spinner { get; set; }
        
        #endregion designer outlets

        #region release of native resources

        /// <summary>
        /// Disposes and clears each connected outlet; outlets that are already null are skipped.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (MessageLabel != null)
            {
                MessageLabel.Dispose();
                MessageLabel = null;
            }
            
            if (Spinner != null)
            {
                Spinner.Dispose();
                Spinner = null;
            }
            
            if (Image != null)
            {
                Image.Dispose();
                Image = null;
            }
        }

        #endregion release of native resources
    }
}
