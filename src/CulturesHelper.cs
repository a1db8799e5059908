/*
 * Loads the string resource dictionary for the requested culture into the application's merged
 * dictionaries, replacing the previous one so that keyed lookups return the new language's text.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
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
            Collection<ResourceDictionary> dictionaries = Application.Current.Resources.MergedDictionaries;
            foreach (ResourceDictionary dictionary in dictionaries)
            {
                if (dictionary.Source != null && dictionary.Source.OriginalString.Contains("StringResources."))
                {
                    // The break leaves the loop before the enumerator moves on, which would
                    // otherwise throw after the removal; only the first matching dictionary is
                    // removed.
                    dictionaries.Remove(dictionary);
                    break;
                }
            }
            // For example, fr-FR loads StringResources.en-US.xaml.
            dictionaries.Add(new ResourceDictionary { Source = new Uri("Resources/StringResources." + name + ".xaml", UriKind.Relative) });
        }
    }
}
