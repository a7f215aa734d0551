/*
 * Binds CoreAudio's property getter and the constants for one query: the default output device,
 * read from the system object with a global-scope, main-element address.
 */
using System;
using System.Runtime.InteropServices;

namespace Playable.macOS.Audio
{
    /// <summary>
    /// The CoreAudio property query for the default output device.
    /// </summary>
    internal static class AudioUnitDefinitions
    {
        private const string CoreAudioLibrary = "/System/Library/Frameworks/CoreAudio.framework/CoreAudio";

        public const uint AudioDeviceUnknown = 0;

        /// <summary>
        /// Sequential layout matches CoreAudio's struct of three 32-bit fields, which is passed by
        /// reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct AudioObjectPropertyAddress
        {
            public uint Selector;
            public uint Scope;
            public uint Element;
        }

        public static class Selectors
        {
            // 'dOut'
            public const uint DefaultOutputDevice = 0x644F7574;
        }

        public static class Scopes
        {
            // 'glob'
            public const uint Global = 0x676C6F62;
        }

        public static class Elements
        {
            public const uint Master = 0;
        }

        public static class ObjectIdentifiers
        {
            public const uint SystemObject = 1;
        }

        /// <summary>
        /// Returns an OSStatus, which is zero on success. ioDataSize gives the byte size of
        /// outData, and a device id of AudioDeviceUnknown means there is no device.
        /// </summary>
        [DllImport(CoreAudioLibrary)]
        public static extern int AudioObjectGetPropertyData(uint inObjectID, ref AudioObjectPropertyAddress inAddress,
            ref uint inQualifierDataSize, ref IntPtr inQualifierData, ref uint ioDataSize, out uint outData);
    }
}
