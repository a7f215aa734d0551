/*
 * Exposes the pitch of one track view model, reading through to it and writing only when the value
 * really differs.
 */
using Playable.Application.Track;

namespace Playable.Application.Pitch;

public class PitchViewModel : IPitchViewModel
{
    private readonly ITrackViewModel _selectedAudioItemViewModel;

    public PitchViewModel(ITrackViewModel selectedAudioItemViewModel)
    {
        _selectedAudioItemViewModel = selectedAudioItemViewModel;
    }

    public decimal Pitch
    {
        get => _selectedAudioItemViewModel.Pitch;
        set
        {
            // Decimal equality ignores scale, so 1.0 and 1.00 count as equal and the track's
            // setter is not run.
            if (_selectedAudioItemViewModel.Pitch == value)
            {
                return;
            }
            _selectedAudioItemViewModel.Pitch = value;
        }
    }
}
