/*
 * Chooses AVFoundation encoder settings for an export file from its extension, matched
 * case-insensitively against the WAV and M4A file types. An unknown extension falls back to the
 * WAV settings. Each call builds a new AudioSettings that copies the sample rate and channel count
 * of the given output node format.
 */
using AVFoundation;
using AudioToolbox;
using Playable.Application.Files;
using System;
using System.Collections.Generic;

namespace Playable.macOS.Audio
{
    internal static class AudioSettingsFactory
    {
        private static readonly string _defaultFileTypeExtension; 
        private static readonly Dictionary<string, Func<AVAudioFormat, AudioSettings>> _exportSettings;

        public static AudioSettings GetOutputFileSettings(string outputFilePath, AVAudioFormat outputNodeFormat)
        {
            var nonDottedExtension = Common.PathUtils.GetNonDottedExtension(outputFilePath);

            // The dictionary holds factory functions, so the lookup picks a function that is then
            // invoked with the format; the fallback entry always exists because the static
            // constructor adds it.
            return (_exportSettings.TryGetValue(nonDottedExtension, out var settingsCreator) ?
                settingsCreator :
                _exportSettings[_defaultFileTypeExtension])(outputNodeFormat);
        }

        /// <summary>
        /// AAC encoding at high quality and a 192000 bit/s encoder rate.
        /// </summary>
        private static AudioSettings GetSettingsForM4a(AVAudioFormat outputNodeFormat)
        {
            return new AudioSettings
            {
                SampleRate = outputNodeFormat.SampleRate,
                Format = AudioFormatType.MPEG4AAC,
                NumberChannels = (int)outputNodeFormat.ChannelCount,
                AudioQuality = AVAudioQuality.High,
                EncoderBitRate = 192000,
            };
        }

        /// <summary>
        /// Linear PCM with the node's rate and channel count; the quality and bit-rate entries
        /// match the M4A settings.
        /// </summary>
        private static AudioSettings GetSettingsForWav(AVAudioFormat outputNodeFormat)
        {
            return new AudioSettings
            {
                SampleRate = outputNodeFormat.SampleRate,
                Format = AudioFormatType.LinearPCM,
                NumberChannels = (int)outputNodeFormat.ChannelCount,
                AudioQuality = AVAudioQuality.High,
                EncoderBitRate = 192000,
            };
        }

        /// <summary>
        /// Runs before the class is first used, so both static fields are filled before
        /// GetOutputFileSettings reads them.
        /// </summary>
        static AudioSettingsFactory()
        {
            _defaultFileTypeExtension = FileTypes.Wav.Extension;

            _exportSettings = new Dictionary<string, Func<AVAudioFormat, AudioSettings>>(StringComparer.OrdinalIgnoreCase)
            {
                { FileTypes.Wav.Extension, GetSettingsForWav },
                { FileTypes.M4a.Extension, GetSettingsForM4a },
            };
        }
    }
}
