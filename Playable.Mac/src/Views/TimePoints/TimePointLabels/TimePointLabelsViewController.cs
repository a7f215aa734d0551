/*
 * Keeps one editable TimePointTextView per time point model inside TimePointLabelsView and keeps
 * each pair in step. The current ITimePointsViewModel comes from the application view model and
 * may be replaced; each replacement moves handlers to the new models and rebuilds the labels.
 * Collection changes add or remove single labels, view-range and position changes move them
 * through ViewProportion, and model text changes refresh them. Label edits write text back, delete
 * requests remove models, and next/previous requests move focus between labels left to right, each
 * label finding its model through AssociatedObject.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using AppKit;
using Foundation;
using Playable.Application;
using Playable.Application.Events;
using Playable.Application.TimePoint;
using Playable.Application.TimePoints;
using Playable.Common.DependencyInjection;
using Playable.Mac.Controls;
using Playable.Mac.Styling;

namespace Playable.Mac.Views.TimePoints.TimePointLabels
{
    [Register(nameof(TimePointLabelsViewController))]
    public class TimePointLabelsViewController : NSViewController
    {
        /// <summary>
        /// Changed only through the TimePointsViewModel property, so the handlers attached always
        /// belong to the model set held here.
        /// </summary>
        private ITimePointsViewModel _timePointsViewModel;

        public TimePointLabelsViewController(IntPtr handle) : base(handle)
        {
            var applicationViewModel = DependencyContainer.Instance.Resolve<IApplicationViewModel>();
            // The handler is attached before the current value is read, so a replacement raised
            // after this point still reaches the setter.
            applicationViewModel.TimePointsViewModelChanged += HandleTimePointsViewModelChanged;
            TimePointsViewModel = applicationViewModel.TimePointsViewModel;
        }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            Panel.FillColor = CurrentTheme.PanelBackgroundColor;
            AddTimePointTextViews();
        }

        private void HandleTimePointsViewModelChanged(object sender, EventArgs<ITimePointsViewModel> e)
        {
            // The replacement is queued on the main thread because the setter removes and adds
            // subviews of TimePointLabelsView.
            InvokeOnMainThread(() => TimePointsViewModel = e.Value);
        }

        private ITimePointsViewModel TimePointsViewModel {
            get { return _timePointsViewModel; }
            set {
                // Assigning the same instance again returns here, so handlers are never attached
                // twice and the labels are not rebuilt for nothing.
                if (_timePointsViewModel == value) {
                    return;
                }

                if (_timePointsViewModel != null) {
                    RemoveHandlers(_timePointsViewModel);
                }

                _timePointsViewModel = value;

                if (_timePointsViewModel != null) {
                    AddHandlers(_timePointsViewModel);
                }

                // Until the view loads there is no TimePointLabelsView; ViewDidLoad adds the labels.
                if (ViewLoaded) {
                    CreateNewTimePointLabels();
                }
            }
        }

        private void RemoveHandlers(ITimePointsViewModel timePointsViewModel)
        {
            // Detaches the per-model handlers of every label's model as well as the set-level
            // handlers, so no model of the old set can still update labels.
            foreach (ITimePointViewModel timePointViewModel in timePointsViewModel.TimePointViewModels) {
                RemoveHandlers(timePointViewModel);
            }

            timePointsViewModel.TimePointViewModels.CollectionChanged -= TimePointViewModels_CollectionChanged;
            timePointsViewModel.TrackViewModel.ViewTimeRangeChanged -= TrackViewModel_ViewTimeRangeChanged;
        }

        /// <summary>
        /// Only the two set-level handlers are attached here; the per-model handlers are attached
        /// by AddTimePointTextView as each label is created.
        /// </summary>
        private void AddHandlers(ITimePointsViewModel timePointsViewModel)
        {
            timePointsViewModel.TimePointViewModels.CollectionChanged += TimePointViewModels_CollectionChanged;
            timePointsViewModel.TrackViewModel.ViewTimeRangeChanged += TrackViewModel_ViewTimeRangeChanged;
        }

        /// <summary>
        /// Items are removed before added, so a Replace or Move event with the same model on both
        /// sides never holds two views for it, and the removal path finds exactly one match.
        /// </summary>
        private void TimePointViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null) {
                foreach (TimePointViewModel timePointViewModel in e.OldItems) {
                    RemoveTimePointLabelView(timePointViewModel);
                }
            }

            if (e.NewItems != null) {
                foreach (TimePointViewModel timePointViewModel in e.NewItems) {
                    AddTimePointTextView(timePointViewModel);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Reset) {
                // A cleared collection names no old items, so every label goes with its model's
                // handlers, and the labels are made again from the collection.
                foreach (TimePointTextView timePointTextView in AllTimePointTextViews.ToArray()) {
                    RemoveHandlers((ITimePointViewModel)timePointTextView.AssociatedObject);
                }
                CreateNewTimePointLabels();
            }
        }

        private void TrackViewModel_ViewTimeRangeChanged(object sender, EventArgs e)
        {
            UpdatePositions();
        }

        private void UpdatePositions()
        {
            // Runs on the main thread because it sets properties on every label view.
            InvokeOnMainThread(() => {
                foreach (TimePointTextView timePointTextView in AllTimePointTextViews) {
                    // Every label is recomputed because its proportion depends on the current view
                    // range as well as on the model's position.
                    timePointTextView.ViewProportion = GetViewProportion((ITimePointViewModel)timePointTextView.AssociatedObject);
                }
            });
        }

        /// <summary>
        /// Detaches only the label views' own handlers, not the models' handlers, so a caller must
        /// detach those first, as the setter and the Reset branch do, or each model would end up
        /// with its handlers twice.
        /// </summary>
        private void CreateNewTimePointLabels()
        {
            RemoveTimePointTextViews();
            AddTimePointTextViews();
        }

        private void RemoveTimePointTextViews()
        {
            foreach (TimePointTextView timePointTextView in AllTimePointTextViews) {
                Remove(timePointTextView);
            }
        }

        private void AddTimePointTextViews()
        {
            // A null model set leaves the strip with no labels.
            if (TimePointsViewModel == null) {
                return;
            }

            foreach (ITimePointViewModel timePointViewModel in TimePointsViewModel.TimePointViewModels) {
                AddTimePointTextView(timePointViewModel);
            }
        }

        private void AddTimePointTextView(ITimePointViewModel timePointViewModel)
        {
            var viewProportion = GetViewProportion(timePointViewModel);

            // Proportion and model are set in the initializer, before any handler is attached or
            // the view is shown.
            var timePointTextView = new TimePointTextView(TimePointLabelsView) { 
                ViewProportion = viewProportion,
                AssociatedObject = timePointViewModel,
            };

            // The view's handlers carry edits to the model and the model's handlers carry model
            // changes back to this view.
            AddHandlers(timePointTextView);
            AddHandlers(timePointViewModel);

            // The text and placeholder are filled in before the view is added, so it never appears
            // empty.
            UpdateViewTextFromModel(timePointTextView, timePointViewModel);

            TimePointLabelsView.AddSubview(timePointTextView);
        }

        private void RemoveTimePointLabelView(ITimePointViewModel timePointViewModel)
        {
            // Single throws unless exactly one label holds this model, so every model in the
            // collection must have exactly one label.
            var timePointTextView = AllTimePointTextViews.Single(x => x.AssociatedObject == timePointViewModel);

            // The model's own handlers go with its view, so a model added again has them once.
            RemoveHandlers(timePointViewModel);
            Remove(timePointTextView);
        }

        private void Remove(TimePointTextView timePointTextView)
        {
            // Handlers are detached before the view is removed and disposed, so a disposed view
            // can never call back into this controller.
            RemoveHandlers(timePointTextView);
            timePointTextView.RemoveFromSuperview();
            timePointTextView.Dispose();
        }

        private void AddHandlers(TimePointTextView timePointTextView)
        {
            timePointTextView.TextChanged += TimePointTextView_TextChanged;
            timePointTextView.DeleteRequested += TimePointTextView_DeleteRequested;
            timePointTextView.EditNextRequested += TimePointTextView_EditNextRequested;
            timePointTextView.EditPreviousRequested += TimePointTextView_EditPreviousRequested;
        }

        private void RemoveHandlers(TimePointTextView timePointTextView)
        {
            timePointTextView.TextChanged -= TimePointTextView_TextChanged;
            timePointTextView.DeleteRequested -= TimePointTextView_DeleteRequested;
            timePointTextView.EditNextRequested -= TimePointTextView_EditNextRequested;
            timePointTextView.EditPreviousRequested -= TimePointTextView_EditPreviousRequested;
        }

        private void TimePointTextView_TextChanged(object sender, EventArgs e)
        {
            var timePointTextView = (TimePointTextView)sender;
            var timePointViewModel = (ITimePointViewModel)timePointTextView.AssociatedObject;

            // An empty field stores null rather than an empty string; rewriting from the model
            // then shows an empty field with AutoTextValue as its placeholder.
            timePointViewModel.Text = string.IsNullOrEmpty(timePointTextView.StringValue) 
                ? null 
                : timePointTextView.StringValue;

            UpdateViewTextFromModel(timePointTextView, timePointViewModel);
        }

        private void TimePointTextView_DeleteRequested(object sender, EventArgs e)
        {
            var timePointTextView = (TimePointTextView)sender;
            var timePointViewModel = (ITimePointViewModel)timePointTextView.AssociatedObject;

            // Only the model is removed here; the label itself goes when the collection reports
            // the removal to TimePointViewModels_CollectionChanged.
            TimePointsViewModel.TimePointViewModels.Remove(timePointViewModel);
        }

        private void TimePointTextView_EditNextRequested(object sender, EventArgs e)
        {
            var sourceTimePointTextView = (TimePointTextView)sender;
            var destinationTimePointTextView = GetNextView(sourceTimePointTextView);

            // With one label, GetNextView wraps back to the sender itself, and returning here
            // skips scrolling and reselecting it.
            if (sourceTimePointTextView == destinationTimePointTextView) {
                return;
            }

            StartEditing(destinationTimePointTextView);
        }

        private void TimePointTextView_EditPreviousRequested(object sender, EventArgs e)
        {
            var sourceTimePointTextView = (TimePointTextView)sender;
            var destinationTimePointTextView = GetPreviousView(sourceTimePointTextView);

            if (sourceTimePointTextView == destinationTimePointTextView) {
                return;
            }

            StartEditing(destinationTimePointTextView);
        }

        /// <summary>
        /// With labels at X 10, 40 and 80, the next view after 40 is 80; after 80 no label lies
        /// further right, so the search wraps to 10.
        /// </summary>
        private TimePointTextView GetNextView(TimePointTextView currentView)
        {
            TimePointTextView[] orderedTimePointTextViews = GetOrderedTimePointTextViews();

            return orderedTimePointTextViews.FirstOrDefault(x => x.Frame.X > currentView.Frame.X)
                   ?? orderedTimePointTextViews.First();
        }

        private TimePointTextView GetPreviousView(TimePointTextView currentView)
        {
            TimePointTextView[] orderedTimePointTextViews = GetOrderedTimePointTextViews();

            // With labels at X 10, 40 and 80, the previous view before 10 wraps to 80. A label at
            // the same X as the current one is never chosen except by wrapping.
            return orderedTimePointTextViews.LastOrDefault(x => x.Frame.X < currentView.Frame.X)
                   ?? orderedTimePointTextViews.Last();
        }

        private TimePointTextView[] GetOrderedTimePointTextViews()
        {
            // Order follows on-screen position, not the order of the models in the collection.
            return TimePointLabelsView.Subviews
                                      .OfType<TimePointTextView>()
                                      .OrderBy(x => x.Frame.X)
                                      .ToArray();
        }

        private void StartEditing(TimePointTextView view)
        {
            // The track view is slid to the model's position before focus moves, then the field
            // becomes first responder and its whole text is selected.
            ScrollTo(view);

            View.Window?.MakeFirstResponder(view);
            view.SelectText(this);
        }

        private void ScrollTo(TimePointTextView view)
        {
            var timePointViewModel = (ITimePointViewModel)view.AssociatedObject;
            TimePointsViewModel.TrackViewModel.SlideViewTo(timePointViewModel.Position);
        }

        private void AddHandlers(ITimePointViewModel timePointViewModel)
        {
            timePointViewModel.TextChanged += TimePointViewModel_TextChanged;
            timePointViewModel.PositionChanged += TimePointViewModel_PositionChanged;
        }

        private void RemoveHandlers(ITimePointViewModel timePointViewModel)
        {
            timePointViewModel.TextChanged -= TimePointViewModel_TextChanged;
            timePointViewModel.PositionChanged -= TimePointViewModel_PositionChanged;
        }

        private void TimePointViewModel_TextChanged(object sender, EventArgs e)
        {
            var timePointViewModel = (ITimePointViewModel)sender;
            var timePointTextField = GetTimePointTextView(timePointViewModel);

            UpdateViewTextFromModel(timePointTextField, timePointViewModel);
        }

        private void TimePointViewModel_PositionChanged(object sender, EventArgs e)
        {
            var timePointViewModel = (ITimePointViewModel)sender;
            var timePointTextView = GetTimePointTextView(timePointViewModel);
            // A position change both moves the label and rewrites its text and placeholder from
            // the model.
            timePointTextView.ViewProportion = GetViewProportion(timePointViewModel);
            UpdateViewTextFromModel(timePointTextView, timePointViewModel);
        }

        private void TimePointViewModelOnEditingRequested(object sender, EventArgs e)
        {
            var viewModel = (ITimePointViewModel)sender;
            var textView = GetTimePointTextView(viewModel);
            View.Window?.MakeFirstResponder(textView);
        }

        private TimePointTextView GetTimePointTextView(ITimePointViewModel timePointViewModel)
        {
            // Returns null when no label holds this model.
            return AllTimePointTextViews.FirstOrDefault(x => x.AssociatedObject == timePointViewModel);
        }

        private IEnumerable<TimePointTextView> AllTimePointTextViews {
            // Recomputed from the subviews at each read, so no separate list of labels has to be
            // kept in step.
            get { return TimePointLabelsView.Subviews.OfType<TimePointTextView>(); }
        }

        private double GetViewProportion(ITimePointViewModel timePointViewModel)
        {
            return ViewTime.GetViewProportion(timePointViewModel.Position, TimePointsViewModel.TrackViewModel.ViewTimeRange);
        }

        private void UpdateViewTextFromModel(TimePointTextView timePointTextView, ITimePointViewModel timePointViewModel)
        {
            // The placeholder shows through whenever the model's Text is null, because the field
            // is then given an empty string.
            timePointTextView.PlaceholderString = timePointViewModel.AutoTextValue;
            timePointTextView.StringValue = timePointViewModel.Text ?? "";
        }

        #region Designer generated code
        [Outlet]
        AppKit.NSBox Panel { get; set; }

        [Outlet]
        TimePointLabelsView TimePointLabelsView { get; set; }

        void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and set to null so it is released once.
            if (TimePointLabelsView != null) {
                TimePointLabelsView.Dispose();
                TimePointLabelsView = null;
            }

            if (Panel != null) {
                Panel.Dispose();
                Panel = null;
            }
        }
        #endregion
    }
}
