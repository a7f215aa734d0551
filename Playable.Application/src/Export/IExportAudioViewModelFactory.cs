/*
 * Builds an export view model for a source track, with a selection option and an initial time
 * range.
 */
namespace Playable.Application.Export
{
    internal interface IExportAudioViewModelFactory
    {
        IExportAudioViewModel GetExportAudioViewModel(string sourceTrackFilePath, bool allowSelectionOption, Domain.TimeRangeOption selectedTimeRangeOption);
    }
}
