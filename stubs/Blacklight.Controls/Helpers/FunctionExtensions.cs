// Stand-in for Blacklight.Controls.Helpers.FunctionExtensions (Blacklight is served by no registry):
// LoadResourceDictionary(name) hands back the ResourceDictionary stored under that key in the calling
// assembly's Themes/Generic.xaml (the calendar's "DaysOfWeek"/"Week"/... theme keys).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Blacklight.Controls.Helpers
{
    public static class FunctionExtensions
    {
        private static readonly Dictionary<string, ResourceDictionary> themes = new Dictionary<string, ResourceDictionary>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ResourceDictionary LoadResourceDictionary(string name)
        {
            string assemblyName = Assembly.GetCallingAssembly().GetName().Name;
            ResourceDictionary theme;
            if (!themes.TryGetValue(assemblyName, out theme))
            {
                theme = new ResourceDictionary
                {
                    Source = new Uri("/" + assemblyName + ";component/Themes/Generic.xaml", UriKind.Relative)
                };
                themes[assemblyName] = theme;
            }

            return (ResourceDictionary)theme[name];
        }
    }
}
