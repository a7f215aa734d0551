/*
 * Supplies a track's name, file path and file info text. It raises an event carrying a string when
 * the file info changes, and offers a call to reveal the file.
 */
using System;
using Playable.Application.Events;

namespace Playable.Application.TrackHeading
{
    public interface ITrackHeadingViewModel
    {
        event EventHandler<EventArgs<string>> FileInfoChanged;

        string Name { get; }

        string FilePath { get; }

        string FileInfo { get; }
        void ShowInFinder();        
    }
}
