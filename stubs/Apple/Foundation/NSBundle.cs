// Stands in for Foundation's NSBundle. The main bundle is the program's output folder: Info.plist
// in it (or in its Resources folder) is read as the Info dictionary, and resources are looked up in
// its Resources folder (else the folder itself).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Foundation
{
    public partial class NSBundle : NSObject
    {
        NSDictionary _infoDictionary;

        public NSBundle(string path) { BundlePath = Path.GetFullPath(path); }
        public static NSBundle MainBundle { get; } = new NSBundle(AppContext.BaseDirectory);

        public string BundlePath { get; }
        public string ResourcePath => Directory.Exists(Path.Combine(BundlePath, "Resources")) ? Path.Combine(BundlePath, "Resources") : BundlePath;
        public string BundleIdentifier => ObjectForInfoDictionary("CFBundleIdentifier")?.ToString();

        public NSDictionary InfoDictionary
        {
            get
            {
                if (_infoDictionary != null) return _infoDictionary;
                var file = new[] { Path.Combine(BundlePath, "Info.plist"), Path.Combine(ResourcePath, "Info.plist") }.FirstOrDefault(File.Exists);
                var dict = file == null ? null : XDocument.Load(file).Root?.Element("dict");
                return _infoDictionary = dict == null ? new NSDictionary() : (NSDictionary)ReadPlist(dict);
            }
        }

        public NSObject ObjectForInfoDictionary(string key) => InfoDictionary[key];

        public string PathForResource(string name, string ofType)
        {
            var path = Path.Combine(ResourcePath, string.IsNullOrEmpty(ofType) ? name : name + "." + ofType);
            return File.Exists(path) || Directory.Exists(path) ? path : null;
        }

        /// <summary>Reads a property-list XML value (dict, array, string, integer, real, true, false).</summary>
        public static NSObject ReadPlist(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "dict":
                    var dict = new NSMutableDictionary();
                    foreach (var key in element.Elements("key")) dict[key.Value] = ReadPlist(key.ElementsAfterSelf().First());
                    return dict;
                case "array": return NSArray.FromObjects(element.Elements().Select(ReadPlist).ToArray());
                case "integer": return new NSNumber(long.Parse(element.Value, CultureInfo.InvariantCulture));
                case "real": return new NSNumber(double.Parse(element.Value, CultureInfo.InvariantCulture));
                case "true": return new NSNumber(true);
                case "false": return new NSNumber(false);
                default: return new NSString(element.Value);
            }
        }
    }
}
