/*
 * Shows four title and value label pairs, for play position, track length, selection and view,
 * filled from the current ITransportInfoViewModel. The controller takes that model from the
 * application view model when its view loads and follows later replacements, moving its four
 * text-changed handlers to the new model and refreshing every pair. Each text-changed event
 * refreshes only its own pair on the main thread, reading the value text from the model rather
 * than from the event. A pair's title is blank whenever its value text is null or empty, so that
 * pair shows nothing.
 */
using System;
using AppKit;

using Foundation;

using Playable.Application;
using Playable.Application.Events;
using Playable.Application.TransportInfo;
using Playable.Common.DependencyInjection;

namespace Playable.Mac.Views.TransportInfo
{
    [Register("TransportInfoViewModelController")]
    public class TransportInfoViewModelController : NSViewController
    {
        private readonly IApplicationViewModel _applicationViewModel;
        private ITransportInfoViewModel _transportInfoViewModel;

        public TransportInfoViewModelController(IntPtr handle) : base(handle)
        {
            // Only the application view model is resolved here; subscribing waits until
            // ViewDidLoad, because the update methods write to outlet labels.
            _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // TransportInfoViewModel is still null at this point, so every title and value label
            // is cleared; the assignment below refreshes them again when the application already
            // has a model.
            UpdateTrackInfo();

            _applicationViewModel.TransportInfoViewModelChanged += HandleTransportInfoViewModelChanged;
            TransportInfoViewModel = _applicationViewModel.TransportInfoViewModel;
        }

        private void HandleTransportInfoViewModelChanged(object sender, EventArgs<ITransportInfoViewModel> e)
        {
            // The replacement is queued on the main thread because the setter goes on to write to
            // the labels.
            InvokeOnMainThread(() => TransportInfoViewModel = e.Value);
        }

        #region ViewModel
        private ITransportInfoViewModel TransportInfoViewModel {
            get { return _transportInfoViewModel; }
            set {
                // Assigning the same instance returns here, so handlers are never attached twice
                // to one model.
                if (_transportInfoViewModel == value) {
                    return;
                }

                if (_transportInfoViewModel != null) {
                    RemoveEventHandlers(_transportInfoViewModel);
                }

                _transportInfoViewModel = value;

                if (_transportInfoViewModel != null) {
                    AddEventHandlers(_transportInfoViewModel);
                }

                // Runs after a replacement with null too, which clears all eight labels.
                TransportInfoViewModelChanged();
            }
        }

        private void RemoveEventHandlers(ITransportInfoViewModel transportInfoViewModel)
        {
            transportInfoViewModel.TrackLengthValueTextChanged -= TransportInfoViewModelTrackLengthValueTextChanged;
            transportInfoViewModel.PlayPositionValueTextChanged -= TransportInfoViewModelPlayPositionValueTextChanged;
            transportInfoViewModel.SelectionValueTextChanged -= TransportInfoViewModelSelectionValueTextChanged;
            transportInfoViewModel.ViewValueTextChanged -= TransportInfoViewModelViewValueTextChanged;
        }

        private void AddEventHandlers(ITransportInfoViewModel transportInfoViewModel)
        {
            transportInfoViewModel.TrackLengthValueTextChanged += TransportInfoViewModelTrackLengthValueTextChanged;
            transportInfoViewModel.PlayPositionValueTextChanged += TransportInfoViewModelPlayPositionValueTextChanged;
            transportInfoViewModel.SelectionValueTextChanged += TransportInfoViewModelSelectionValueTextChanged;
            transportInfoViewModel.ViewValueTextChanged += TransportInfoViewModelViewValueTextChanged;
        }
        #endregion


        private void TransportInfoViewModelTrackLengthValueTextChanged(object sender, EventArgs<string> e)
        {
            // The string carried by the event is not used; the update method reads the value text
            // from the model again.
            InvokeOnMainThread(UpdateTrackLengthLabels);
        }

        private void TransportInfoViewModelPlayPositionValueTextChanged(object sender, EventArgs<string> e)
        {
            InvokeOnMainThread(UpdatePlayPositionLabels);
        }

        private void TransportInfoViewModelSelectionValueTextChanged(object sender, EventArgs<string> e)
        {
            InvokeOnMainThread(UpdateSelectionLabels);
        }

        private void TransportInfoViewModelViewValueTextChanged(object sender, EventArgs<string> e)
        {
            InvokeOnMainThread(UpdateViewLabels);
        }

        private void TransportInfoViewModelChanged()
        {
            UpdateTrackInfo();
        }

        private void UpdateTrackInfo()
        {
            UpdatePlayPositionLabels();
            UpdateTrackLengthLabels();
            UpdateSelectionLabels();
            UpdateViewLabels();
        }

        private void UpdatePlayPositionLabels()
        {
            // The value text is read before the update is posted, so the labels get the text as it
            // was when this method ran.
            string playPositionValueText = TransportInfoViewModel?.PlayPositionValueText;
            InvokeOnMainThread(() => {
                // A null or empty value gives an empty title and value; any other value shows the
                // title "Play Position" beside that text.
                PlayPositionTitleLabel.StringValue = string.IsNullOrEmpty(playPositionValueText) ? "" : "Play Position";
                PlayPositionValueLabel.StringValue = playPositionValueText ?? "";
            });
        }

        private void UpdateTrackLengthLabels()
        {
            string trackLengthValueText = TransportInfoViewModel?.TrackLengthValueText;
            // Same rule as the play position pair: the title appears only when the value text is
            // not null or empty.
            TrackLengthTitleLabel.StringValue = string.IsNullOrEmpty(trackLengthValueText) ? "" : "Track Length";
            TrackLengthValueLabel.StringValue = trackLengthValueText ?? "";
        }

        private void UpdateSelectionLabels()
        {
            string selectionValueText = TransportInfoViewModel?.SelectionValueText;
            SelectionTitleLabel.StringValue = string.IsNullOrEmpty(selectionValueText) ? "" : "Selection";
            SelectionValueLabel.StringValue = selectionValueText ?? "";
        }

        private void UpdateViewLabels()
        {
            string viewValueText = TransportInfoViewModel?.ViewValueText;
            ViewTitleLabel.StringValue = string.IsNullOrEmpty(viewValueText) ? "" : "View";
            ViewValueLabel.StringValue = viewValueText ?? "";
        }

        #region Designer generated code

        [Outlet]
        AppKit.NSTextField PlayPositionTitleLabel { get; set; }

        [Outlet]
        AppKit.NSTextField PlayPositionValueLabel { get; set; }

        [Outlet]
        AppKit.NSTextField SelectionTitleLabel { get; set; }

        [Outlet]
        AppKit.NSTextField SelectionValueLabel { get; set; }

        [Outlet]
        AppKit.NSTextField TrackLengthTitleLabel { get; set; }

        [Outlet]
        AppKit.NSTextField TrackLengthValueLabel { get; set; }

        [Outlet]
        AppKit.NSTextField ViewTitleLabel { get; set; }

        [Outlet]
        AppKit.NSTextField ViewValueLabel { get; set; }

        /// <summary>
        /// Disposes each outlet that is set and clears it to null, so each is released only once.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (PlayPositionValueLabel != null) {
                PlayPositionValueLabel.Dispose();
                PlayPositionValueLabel = null;
            }

            if (SelectionValueLabel != null) {
                SelectionValueLabel.Dispose();
                SelectionValueLabel = null;
            }

            if (TrackLengthValueLabel != null) {
                TrackLengthValueLabel.Dispose();
                TrackLengthValueLabel = null;
            }

            if (ViewValueLabel != null) {
                ViewValueLabel.Dispose();
                ViewValueLabel = null;
            }

            if (PlayPositionTitleLabel != null) {
                PlayPositionTitleLabel.Dispose();
                PlayPositionTitleLabel = null;
            }

            if (TrackLengthTitleLabel != null) {
                TrackLengthTitleLabel.Dispose();
                TrackLengthTitleLabel = null;
            }

            if (SelectionTitleLabel != null) {
                SelectionTitleLabel.Dispose();
                SelectionTitleLabel = null;
            }

            if (ViewTitleLabel != null) {
                ViewTitleLabel.Dispose();
                ViewTitleLabel = null;
            }
        }
        #endregion
    }
}
