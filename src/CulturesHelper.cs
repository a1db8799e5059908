using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace SSDWidget
{
    // Swaps the string dictionary in the application's resources: ja-JP has its own, every other
    // culture gets en-US.
    public class CulturesHelper
    {
        public CulturesHelper()
        {
            ChangeCulture(Properties.Settings.Default.DefaultCulture);
        }

        public void ChangeCulture(CultureInfo culture)
        {
            string name = culture.Name == "ja-JP" ? "ja-JP" : "en-US";
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            ResourceDictionary old = dictionaries.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.Contains("StringResources."));
            if (old != null)
                dictionaries.Remove(old);
            dictionaries.Add(new ResourceDictionary { Source = new Uri("Resources/StringResources." + name + ".xaml", UriKind.Relative) });
        }
    }
}
