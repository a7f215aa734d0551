/*
 * Holds the track list and the current selection, and keeps TrackCount in step with the
 * collection's changes. Navigation, tempo, pitch and show-in-Finder requests arrive as named
 * messages subscribed in the constructor. They act on the selected track, or on the track carried
 * by the message. Deactivate removes those message subscriptions, so a deactivated instance stops
 * reacting to messages but still tracks collection changes.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using Playable.Application.Activation;
using Playable.Application.Events;
using Playable.Application.Files;
using Playable.Application.Track;
using Playable.Common;
using Playable.Domain;
using Playable.Messaging;

namespace Playable.Application.Tracks
{
    public class TracksViewModel : ITracksViewModel, IDeactivatable
    {
        public event EventHandler<EventArgs<int>> TrackCountChanged;
        public event EventHandler<EventArgs<ITrackViewModel>> SelectedTrackViewModelChanged;

        /// <summary>
        /// A single instance is kept so repeated random picks come from one sequence rather than
        /// from freshly seeded generators.
        /// </summary>
        private readonly Random _random = new Random();
        private readonly IPlatformFileService _platformFileService;
        private readonly IMessageService _messageService;
        private ITrackViewModel _selectedTrackViewModel;
        private int _trackCount;

        public TracksViewModel(IMessageService messageService,
                               IPlatformFileService platformFileService,
                               ITrackViewModelCollection trackViewModels)
        {
            _messageService = messageService;
            _platformFileService = platformFileService;
            TrackViewModels = trackViewModels;
            // The handler is attached before the count is read, so a change made after this line
            // is still counted.
            TrackViewModels.CollectionChanged += HandleTrackViewModelsCollectionChanged;
            TrackCount = trackViewModels.Count;

            Subscribe();
        }

        private void Subscribe()
        {
            // Each name and payload type here must match the Unsubscribe call below, or that
            // subscription would outlive Deactivate.
            _messageService.Subscribe(this, "TrackSelectPreviousTrack", SelectPreviousTrack);
            _messageService.Subscribe(this, "TrackSelectNextTrack", SelectNextTrack);
            _messageService.Subscribe<Domain.Track>(this, "TrackSelectTrack", SelectTrack);
            _messageService.Subscribe<int>(this, "TrackTempoChanged", HandleTrackTempoChangedMessage);
            _messageService.Subscribe<decimal>(this, "TrackPitchChanged", HandleTrackPitchChangedMessage);
            _messageService.Subscribe(this, "TrackShowSelectedTrackInFinder", HandleTrackShowSelectedTrackInFinderMessage);
            _messageService.Subscribe<ITrackViewModel>(this, "TrackShowTrackInFinder", HandleTrackShowTrackInFinderMessage);
        }

        private void Unsubscribe()
        {
            _messageService.Unsubscribe(this, "TrackSelectPreviousTrack");
            _messageService.Unsubscribe(this, "TrackSelectNextTrack");
            _messageService.Unsubscribe<Domain.Track>(this, "TrackSelectTrack");
            _messageService.Unsubscribe<int>(this, "TrackTempoChanged");
            _messageService.Unsubscribe<decimal>(this, "TrackPitchChanged");
            _messageService.Unsubscribe(this, "TrackShowSelectedTrackInFinder");
            _messageService.Unsubscribe<ITrackViewModel>(this, "TrackShowTrackInFinder");
        }

        public ITrackViewModelCollection TrackViewModels { get; }

        private void HandleTrackViewModelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            TrackCount = TrackViewModels.Count;
        }

        public int TrackCount
        {
            get
            {
                return _trackCount;
            }
            private set
            {
                if (_trackCount == value)
                {
                    return;
                }

                _trackCount = value;
                TrackCountChanged?.Invoke(this, new EventArgs<int>(_trackCount));
            }
        }

        public ITrackViewModel SelectedTrackViewModel
        {
            get => _selectedTrackViewModel;
            set
            {
                // Identity, not equality, decides a change: setting the same instance raises
                // nothing, while a distinct but equal one does.
                if (ReferenceEquals(_selectedTrackViewModel, value))
                {
                    return;
                }

                _selectedTrackViewModel = value;
                SelectedTrackViewModelChanged?.Invoke(this, new EventArgs<ITrackViewModel>(_selectedTrackViewModel));
            }
        }

        public void MoveTrack(int oldIndex, int newIndex)
        {
            TrackViewModels.Move(oldIndex, newIndex);
        }

        public int IndexOf(ITrackViewModel trackViewModel)
        {
            return TrackViewModels.IndexOf(trackViewModel);
        }

        private void SelectPreviousTrack()
        {
            // An empty collection has no track to select, and the clamp below would give -1.
            if (TrackViewModels.Count == 0)
            {
                return;
            }

            // If the selected track is the first one, the index becomes -1 and is clamped to 0, so
            // the selection stays on the first track.
            int index = TrackViewModels.IndexOf(SelectedTrackViewModel) - 1;
            index = Constrain.InRange(index, 0, TrackViewModels.Count - 1);
            SelectedTrackViewModel = TrackViewModels[index];
        }

        private void SelectNextTrack()
        {
            if (TrackViewModels.Count == 0)
            {
                return;
            }

            // On the last track, the index reaches Count and is clamped back to Count - 1, so the
            // selection stays put.
            int index = TrackViewModels.IndexOf(SelectedTrackViewModel) + 1;
            index = Constrain.InRange(index, 0, TrackViewModels.Count - 1);
            SelectedTrackViewModel = TrackViewModels[index];
        }

        public void SelectRandomTrack()
        {
            // With no tracks the draw below gives 0, which is no index.
            if (TrackViewModels.Count == 0)
            {
                return;
            }

            // If the selection is not in the collection, this index matches no draw, so the first
            // draw is accepted.
            var selectedTrackViewModelIndex = TrackViewModels.IndexOf(SelectedTrackViewModel);

            int randomIndex;
            // The loop redraws until it gets a different track. With 3 tracks and index 1
            // selected, a draw of 1 repeats until 0 or 2 comes up. With one track, the Count check
            // ends the loop after a single draw.
            do
            {
                randomIndex = _random.Next(TrackViewModels.Count);
            } while (randomIndex == selectedTrackViewModelIndex && TrackViewModels.Count > 1);

            SelectedTrackViewModel = TrackViewModels[randomIndex];
        }

        private void SelectTrack(Domain.Track track)
        {
            // If no view model wraps the given track, the selection becomes null, which clears it.
            SelectedTrackViewModel = TrackViewModels.FirstOrDefault(x => x.Track == track);
        }

        private void HandleTrackTempoChangedMessage(int tempoPercentage)
        {
            if (SelectedTrackViewModel == null)
            {
                return;
            }

            // The message carries a percentage, which Domain.Tempo.FromPercentage converts before
            // it is assigned.
            SelectedTrackViewModel.Tempo = Domain.Tempo.FromPercentage(tempoPercentage);
        }

        private void HandleTrackPitchChangedMessage(decimal pitchSemitones)
        {
            if (SelectedTrackViewModel == null)
            {
                return;
            }

            SelectedTrackViewModel.Pitch = pitchSemitones;
        }

        private void HandleTrackShowSelectedTrackInFinderMessage()
        {
            if (SelectedTrackViewModel == null)
            {
                return;
            }

            ShowTrackInFinder(SelectedTrackViewModel);
        }

        /// <summary>
        /// This is the message that TrackHeadingViewModel.ShowInFinder sends. Unlike the
        /// selected-track path, it does not check for null.
        /// </summary>
        private void HandleTrackShowTrackInFinderMessage(ITrackViewModel trackViewModel)
        {
            ShowTrackInFinder(trackViewModel);
        }

        private void ShowTrackInFinder(ITrackViewModel trackViewModel)
        {
            _platformFileService.ShowInSystemWindow(trackViewModel.FilePath);
        }

        /// <summary>
        /// Only the message subscriptions are removed. The CollectionChanged handler attached in
        /// the constructor stays in place.
        /// </summary>
        public void Deactivate()
        {
            Unsubscribe();
        }
    }
}
