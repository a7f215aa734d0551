/*
 * Holds one track's settings: file paths, tempo and tempo increment, pitch, gain, pan, equalizer
 * bands and time points. Each setter returns early when the value is unchanged, and otherwise
 * sends a "ProjectChanged" message through MessageService. Equalizer bands are created on first
 * read. The track subscribes to each band's GainChanged event, so band gain edits are reported the
 * same way, and time point additions and removals are reported through CollectionChanged.
 */
using Playable.Messaging;
using System.Collections.ObjectModel;

namespace Playable.Domain
{
    public class Track
    {
        /// <summary>
        /// This is the number of bands GetInitialEqBands creates. An array assigned to EqBands is
        /// not checked against it.
        /// </summary>
        public const int EqBandCount = 15;

        public static readonly decimal DefaultGain = 1.0m;

        private string _absolutePath;
        private string _relativePath;
        /// <summary>
        /// Tempo values are kept as factors, as Tempo.Factor gives them, not as percentages.
        /// </summary>
        private decimal _tempo;
        private decimal _pitch;
        private EqBand[] _eqBands;
        private bool _eqIsActive;

        private bool _tempoIncrementEnabled;
        private decimal _tempoIncrement;
        private int _tempoIncrementLoopCount;
        private decimal _gain;
        private decimal _pan;

        public Track()
        {
            // Only additions, removals, moves and resets raise CollectionChanged. An edit to an
            // existing point is reported by that point's own setters.
            TimePoints.CollectionChanged += (sender, args) => MessageService.Instance.Send("ProjectChanged");

            // The struct is named in full because the Tempo property hides it inside this class.
            // The track starts at the factor for 100 percent, and the increment starts at the
            // factor for 1 percent.
            _tempo = Playable.Domain.Tempo.FromPercentage(100.0m).Factor;
            _tempoIncrement = Playable.Domain.Tempo.FromPercentage(1.0m).Factor;
            _tempoIncrementLoopCount = 1;
            _gain = DefaultGain;
        }

        public ObservableCollection<TimePoint> TimePoints { get; } = new ObservableCollection<TimePoint>();

        /// <summary>
        /// The path setters use string equality, so assigning an equal string sends no message.
        /// </summary>
        public string AbsolutePath
        {
            get => _absolutePath;
            set
            {
                if (_absolutePath == value) return;

                _absolutePath = value;

                MessageService.Instance.Send("ProjectChanged");
            }
        }

        public string RelativePath
        {
            get => _relativePath;
            set
            {
                if (_relativePath == value) return;

                _relativePath = value;

                MessageService.Instance.Send("ProjectChanged");
            }
        }

        public bool EqIsActive
        {
            get => _eqIsActive;
            set
            {
                if (_eqIsActive == value) return;

                _eqIsActive = value;

                MessageService.Instance.Send("ProjectChanged");
            }
        }

        public EqBand[] EqBands
        {
            // On first read, and on any read after EqBands was set to null, the setter receives
            // fresh bands. It subscribes to them and also sends "ProjectChanged".
            get => _eqBands ?? (EqBands = GetInitialEqBands());
            set
            {
                // This compares array references, so replacing elements inside the current array
                // goes unseen here and leaves the new elements unsubscribed.
                if (_eqBands == value) return;

                // Unsubscribing the old bands before the field is replaced stops bands this track
                // no longer holds from sending messages for it.
                RemoveEventHandlers(_eqBands);

                _eqBands = value;

                // When the value is null, no handlers are added, and the next read builds new
                // bands.
                AddEventHandlers(_eqBands);

                MessageService.Instance.Send("ProjectChanged");
            }
        }

        /// <summary>
        /// Each new band starts at gain zero, the default of its float field.
        /// </summary>
        private EqBand[] GetInitialEqBands()
        {
            EqBand[] bands = new EqBand[EqBandCount];

            for (int i = 0; i < bands.Length; i++)
            {
                bands[i] = new EqBand();
            }

            return bands;
        }

        public decimal Tempo
        {
            get => _tempo;
            set
            {
                if (_tempo == value) return;

                _tempo = value;

                MessageService.Instance.Send("ProjectChanged");
            }
        }

        public bool TempoIncrementEnabled
        {
            get => _tempoIncrementEnabled;
            set
            {
                if (_tempoIncrementEnabled == value) return;

                _tempoIncrementEnabled = value;

                MessageService.Instance.Send("ProjectChanged");
            }
        }

        public decimal TempoIncrement
        {
            get => _tempoIncrement;
            set
            {
                if (_tempoIncrement == value) return;

                _tempoIncrement = value;

                MessageService.Instance.Send("ProjectChanged");
            }
        }

        public int TempoIncrementLoopCount
        {
            get => _tempoIncrementLoopCount;
            set
            {
                if (_tempoIncrementLoopCount == value) return;

                _tempoIncrementLoopCount = value;

                MessageService.Instance.Send("ProjectChanged");
            }
        }

        public decimal Pitch
        {
            get => _pitch;
            set
            {
                if (_pitch == value) return;

                _pitch = value;

                MessageService.Instance.Send("ProjectChanged");
            }
        }

        public decimal Gain
        {
            get => _gain;
            set
            {
                if (_gain == value) return;

                _gain = value;

                MessageService.Instance.Send("ProjectChanged");
            }
        }

        public decimal Pan
        {
            get => _pan;
            set
            {
                if (_pan == value) return;

                _pan = value;

                MessageService.Instance.Send("ProjectChanged");
            }
        }

        /// <summary>
        /// The null test reads the field, which at this call still holds the old array that was
        /// passed in, so a null old array is skipped.
        /// </summary>
        private void RemoveEventHandlers(EqBand[] eqBands)
        {
            if(_eqBands != null)
            {
                foreach (EqBand band in eqBands)
                {
                    band.GainChanged -= EqBand_GainChanged;
                }
            }
        }

        /// <summary>
        /// This is called after the field already holds the new array, so the test matches the
        /// array being subscribed.
        /// </summary>
        private void AddEventHandlers(EqBand[] eqBands)
        {
            if (_eqBands != null)
            {
                foreach (EqBand band in eqBands)
                {
                    band.GainChanged += EqBand_GainChanged;
                }
            }
        }

        /// <summary>
        /// Any band's gain change is forwarded as a project change, whichever band sent it.
        /// </summary>
        private void EqBand_GainChanged(object sender, System.EventArgs e)
        {
            MessageService.Instance.Send("ProjectChanged");
        }
    }
}
