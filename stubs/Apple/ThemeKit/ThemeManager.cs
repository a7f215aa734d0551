// Stands in for the ThemeKit library (themes for macOS before dark mode): a theme is found by its
// identifier as a "<identifier>.theme" file in the user themes folder.
using System.IO;
using Foundation;

namespace ThemeKit
{
    public partial class Theme : NSObject
    {
        public Theme(string identifier, string path) { Identifier = identifier; Path = path; }
        public string Identifier { get; }
        public string Path { get; }
    }

    public partial class ThemeManager : NSObject
    {
        public static ThemeManager Shared { get; } = new ThemeManager();
        public NSUrl UserThemesFolderNSUrl { get; set; }
        public Theme ActiveTheme { get; set; }

        /// <summary>The theme in the user themes folder with this identifier, or null.</summary>
        public Theme GetTheme(string identifier)
        {
            var path = UserThemesFolderNSUrl == null ? null : System.IO.Path.Combine(UserThemesFolderNSUrl.Path, identifier + ".theme");
            return path != null && File.Exists(path) ? new Theme(identifier, path) : null;
        }
    }
}
