// Stands in for the native macOS libraries behind the project's [DllImport]s (libobjc, Foundation's
// NSLog, CoreAudio): points those library names at the stand-in's C library (libapplestub.so, built
// from applestub.c beside Apple.dll).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ObjCRuntime
{
    public static class NativeStubLibrary
    {
        public const string LibraryFileName = "libapplestub.so";

        static readonly HashSet<string> LibraryNames = new HashSet<string>
        {
            "/usr/lib/libobjc.dylib",
            "/System/Library/Frameworks/Foundation.framework/Foundation",
            "/System/Library/Frameworks/CoreAudio.framework/CoreAudio",
        };

        static readonly HashSet<string> AssemblyNames = new HashSet<string> { "Playable.Mac", "Playable.macOS.Services", "Playable.macOS.Audio" };
        static readonly HashSet<Assembly> Resolved = new HashSet<Assembly>();
        static bool _installed;
        static IntPtr _library;

        /// <summary>
        /// Sets the resolver on the project's assemblies that P/Invoke macOS (those loaded now and
        /// those loaded later). Calling it again does nothing.
        /// </summary>
        public static void Install()
        {
            lock (Resolved)
            {
                if (_installed) return;
                _installed = true;
                AppDomain.CurrentDomain.AssemblyLoad += (sender, args) => Register(args.LoadedAssembly);
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) Register(assembly);
            }
        }

        static void Register(Assembly assembly)
        {
            lock (Resolved)
            {
                if (!AssemblyNames.Contains(assembly.GetName().Name) || !Resolved.Add(assembly)) return;
                NativeLibrary.SetDllImportResolver(assembly, Resolve);
            }
        }

        static IntPtr Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
        {
            if (!LibraryNames.Contains(libraryName)) return IntPtr.Zero;
            if (_library == IntPtr.Zero)
                _library = NativeLibrary.Load(Path.Combine(Path.GetDirectoryName(typeof(NativeStubLibrary).Assembly.Location), LibraryFileName));
            return _library;
        }
    }
}
