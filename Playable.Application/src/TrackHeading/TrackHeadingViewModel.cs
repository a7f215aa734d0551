/*
 * Exposes a track's name, path and a formatted file-size text for a heading view. The size text is
 * recomputed from the wrapped track view model whenever that model raises FileSizeChanged.
 * FileInfoChanged is raised only when the text actually differs. Revealing the file is not done
 * here: ShowInFinder sends a message that carries the wrapped track view model.
 */
using System;
using Humanizer;
using Humanizer.Bytes;
using Playable.Application.Events;
using Playable.Application.Track;
using Playable.Messaging;

namespace Playable.Application.TrackHeading
{
    public class TrackHeadingViewModel : ITrackHeadingViewModel
    {
        public event EventHandler<EventArgs<string>> FileInfoChanged;

        private readonly ITrackViewModel _trackViewModel;
        private string _fileInfo;

        public TrackHeadingViewModel(ITrackViewModel trackViewModel)
        {
            _trackViewModel = trackViewModel;
            Subscribe(_trackViewModel);
            // No handler can be attached while the constructor runs, so this first call only fills
            // the field. The subscription above means later size changes refresh the text.
            UpdateFileInfo();
        }

        public string Name => _trackViewModel.Name;

        public string FilePath => _trackViewModel.FilePath;

        public string FileInfo
        {
            get => _fileInfo;
            private set
            {
                // Strings compare by value, so a size change that yields the same text raises no
                // event.
                if (_fileInfo == value)
                {
                    return;
                }

                _fileInfo = value;
                FileInfoChanged?.Invoke(this, new EventArgs<string>(_fileInfo));
            }
        }

        private void Subscribe(ITrackViewModel trackViewModel)
        {
            trackViewModel.FileSizeChanged += TrackViewModelOnFileSizeChanged;
        }

        private void TrackViewModelOnFileSizeChanged(object sender, EventArgs<long?> e)
        {
            UpdateFileInfo();
        }

        private void UpdateFileInfo()
        {
            FileInfo = GetFileInfo(_trackViewModel);
        }
        
        public void ShowInFinder()
        {
            // TracksViewModel subscribes to this message name and opens the system window at the
            // track's FilePath.
            MessageService.Instance.Send("TrackShowTrackInFinder", _trackViewModel);
        }

        private string GetFileInfo(ITrackViewModel trackViewModel)
        {
            // An unknown size shows as empty text, not as a zero size.
            if (!trackViewModel.FileSize.HasValue)
            {
                return "";
            }

            return GetFileSizeText(trackViewModel.FileSize.Value) ?? "";
        }

        private static string GetFileSizeText(long fileSizeBytes)
        {
            ByteSize fileSize = fileSizeBytes.Bytes();
            // Humanizer picks the largest unit with a whole value. For example, 1536 bytes gives
            // 1.5 in KB, formatted as "1.50 KB".
            return $"{fileSize.LargestWholeNumberValue:0.00} {fileSize.LargestWholeNumberSymbol}";
        }
    }
}
