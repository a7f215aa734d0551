// Stands in for Foundation's NSUrl: a file or web address held as a System.Uri.
using System;
using System.IO;

namespace Foundation
{
    public partial class NSUrl : NSObject
    {
        readonly Uri _uri;
        public NSUrl(string urlString) { _uri = new Uri(urlString, UriKind.Absolute); }
        public NSUrl(string path, bool isDir) { _uri = new Uri(System.IO.Path.GetFullPath(path) + (isDir && !path.EndsWith("/") ? "/" : "")); }
        public static NSUrl FromFilename(string url) => new NSUrl(url, Directory.Exists(url));
        public string Path => !_uri.IsFile ? Uri.UnescapeDataString(_uri.AbsolutePath) : _uri.LocalPath.Length > 1 ? _uri.LocalPath.TrimEnd('/') : _uri.LocalPath;
        public string AbsoluteString => _uri.AbsoluteUri;
        public string Scheme => _uri.Scheme;
        public override string ToString() => AbsoluteString;
        /// <summary>
        /// Equality here follows System.Uri, which ignores the fragment and user info, whereas
        /// Foundation's NSURL compares the full string and base.
        /// </summary>
        public override bool Equals(object obj) => obj is NSUrl other && other._uri == _uri;
        public override int GetHashCode() => _uri.GetHashCode();
    }
}
