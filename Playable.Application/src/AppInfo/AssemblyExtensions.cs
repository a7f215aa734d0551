/*
 * Derives a UTC time from bytes at the start of an assembly's file on disk.
 */
using System;
using System.IO;
using System.Reflection;

namespace Playable.Application.AppInfo
{
    public static class AssemblyExtensions
    {
        public static DateTime GetLinkTimeUtc(this Assembly assembly, TimeZoneInfo target = null)
        {
            var filePath = assembly.Location;
            const int and2Bytes = 2048;

            var bytes = new byte[and2Bytes];
            using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                file.Read(bytes, 0, and2Bytes);
            }
            // The first 2048 bytes are read. The 32-bit value at offset 60 is taken as a position,
            // and the 32-bit value 8 bytes past it as seconds after 1 January 1970 UTC. A position
            // leaving fewer than four bytes in the buffer makes BitConverter throw.
            var zeroed = BitConverter.ToInt32(bytes, 60);
            var seconds = BitConverter.ToInt32(bytes, zeroed + 8);
            var someTimeFromTheYear1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return someTimeFromTheYear1970.AddSeconds(seconds);
        }
    }
}
