/*
 * Shows the current track's title, file path and file info in three text fields, and keeps them in
 * step with the application view model. The constructor subscribes to the application's
 * heading-changed event. Each new heading model is assigned through the TrackHeadingViewModel
 * property on the main thread. That assignment moves the FileInfoChanged subscription from the old
 * model to the new one and refreshes all three fields. A file info change on its own rewrites only
 * the info field. Clicking the path field asks the current heading model to ShowInFinder.
 */
using System;

using AppKit;

using Foundation;

using Playable.Application;
using Playable.Application.Audio;
using Playable.Application.Events;
using Playable.Application.TrackHeading;
using Playable.Application.Transport;
using Playable.Common.DependencyInjection;
using Playable.Mac.Controls;

namespace Playable.Mac.Views.TrackHeading
{
    [Register("TrackHeadingViewController")]
    public class TrackHeadingViewController : NSViewController
    {
        #region Fields

        private readonly IApplicationViewModel _applicationViewModel;
        private ITrackHeadingViewModel _trackHeadingViewModel;

        #endregion

        #region Class Methods

        public TrackHeadingViewController(IntPtr handle)
            : base(handle)
        {
            _applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();

            // Heading changes are raised to the handler below, which queues the new model onto the
            // main thread before assigning it.
            _applicationViewModel.TrackHeadingViewModelChanged += HandleTrackHeadingViewModelChanged;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            // If no model has been assigned yet, this fills every field with an empty string. The
            // assignment on the next line refills them when the application already has a model.
            UpdateControlValues();

            // Goes through the property so that the FileInfoChanged subscription is made. An
            // identical model is ignored by the setter.
            TrackHeadingViewModel = _applicationViewModel.TrackHeadingViewModel;

            // The lambda reads the property at click time, so it follows later model changes. With
            // no model set, a click does nothing.
            FilePathTextField.Clicked += (s,e) => TrackHeadingViewModel?.ShowInFinder();
        }

        private void HandleTrackHeadingViewModelChanged(object sender, EventArgs<ITrackHeadingViewModel> e)
        {
            // The assignment is queued to the main thread, so the subscription swap and the field
            // refresh triggered by the setter happen there.
            InvokeOnMainThread(() => { TrackHeadingViewModel = e.Value; });
        }

        /// <summary>
        /// Gets or sets the track heading view model.
        /// </summary>
        /// <value>The track heading view model.</value>
        private ITrackHeadingViewModel TrackHeadingViewModel
        {
            get { return _trackHeadingViewModel; }
            set
            {
                // Reference equality stops a repeated assignment from subscribing twice, which
                // would make each file info change update the field twice.
                if (_trackHeadingViewModel == value)
                {
                    return;
                }

                // The old model is unsubscribed before it is replaced, so its later file info
                // changes no longer reach these fields.
                RemoveEventHandlers(_trackHeadingViewModel);
                
                _trackHeadingViewModel = value;

                AddEventHandlers(_trackHeadingViewModel);
                
                // The refresh touches the text fields, so it is queued to the main thread. With a
                // null model, all three fields become empty.
                InvokeOnMainThread(TrackHeadingViewModelChanged);
            }
        }

        private void RemoveEventHandlers(ITrackHeadingViewModel trackHeadingViewModel)
        {
            if (trackHeadingViewModel == null)
            {
                return;
            }

            trackHeadingViewModel.FileInfoChanged -= TrackHeadingViewModelOnFileInfoChanged;
        }

        private void AddEventHandlers(ITrackHeadingViewModel trackHeadingViewModel)
        {
            if (trackHeadingViewModel == null)
            {
                return;
            }

            trackHeadingViewModel.FileInfoChanged += TrackHeadingViewModelOnFileInfoChanged;
        }

        private void TrackHeadingViewModelOnFileInfoChanged(object sender, EventArgs<string> e)
        {
            // Only the info field changes here; the title and path keep their current text.
            InvokeOnMainThread(() => { UpdateFileInfo(e.Value); });
        }


        /// <summary>
        /// Models the view model changed.
        /// </summary>
        private void TrackHeadingViewModelChanged()
        {
            UpdateControlValues();
        }

        /// <summary>
        /// Updates the control values.
        /// </summary>
        private void UpdateControlValues()
        {
            UpdateTrackTitle();
            UpdateFilePath();
            UpdateFileInfo();
        }

        /// <summary>
        /// Updates the track title.
        /// </summary>
        private void UpdateTrackTitle()
        {
            // A null model or a null name gives an empty title rather than null.
            TitleTextField.StringValue = TrackHeadingViewModel?.Name ?? "";
        }

        /// <summary>
        /// Updates the file path.
        /// </summary>
        private void UpdateFilePath()
        {
            var filePath = TrackHeadingViewModel?.FilePath ?? "";
            FilePathTextField.StringValue = filePath;
            // The tooltip gets the same text as the field, so it is empty whenever the path is
            // empty.
            FilePathTextField.ToolTip = filePath;
        }

        /// <summary>
        /// Updates the file info.
        /// </summary>
        private void UpdateFileInfo()
        {
            // Null is turned into an empty string before it reaches the overload, which writes
            // whatever it is given.
            var fileInfo = TrackHeadingViewModel?.FileInfo ?? "";

            UpdateFileInfo(fileInfo);
        }


        /// <summary>
        /// Updates the file info.
        /// </summary>
        /// <param name="fileInfo">File info.</param>
        private void UpdateFileInfo(string fileInfo)
        {
            FileInfoTextField.StringValue = fileInfo;
        }

        [Outlet]
        private NSTextField FileInfoTextField { get; set; }

        [Outlet]
        private LinkTextField FilePathTextField { get; set; }

        [Outlet]
        private NSTextField TitleTextField { get; set; }

        /// <summary>
        /// Disposes and clears each outlet that is set, so repeated calls skip outlets already
        /// released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (TitleTextField != null)
            {
                TitleTextField.Dispose();
                TitleTextField = null;
            }

            if (FilePathTextField != null)
            {
                FilePathTextField.Dispose();
                FilePathTextField = null;
            }

            if (FileInfoTextField != null)
            {
                FileInfoTextField.Dispose();
                FileInfoTextField = null;
            }
        }

        #endregion
    }
}
