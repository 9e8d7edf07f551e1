// Stand-in for WPF.Themes: loads a theme's resource dictionary from Themes/<name>.xaml in this assembly.
using System;
using System.Windows;

namespace WPF.Themes
{
    /// <summary>
    /// Hands out the resource dictionaries of the named themes.
    /// </summary>
    public static class ThemeManager
    {
        /// <summary>
        /// The dictionary of the named theme; a name with no Themes/&lt;name&gt;.xaml here throws IOException.
        /// </summary>
        public static ResourceDictionary GetThemeResourceDictionary(string theme)
        {
            return (ResourceDictionary)Application.LoadComponent(new Uri("/WPF.Themes;component/Themes/" + theme + ".xaml", UriKind.Relative));
        }
    }
}
