// Stand-in for Bluegrams.Application.PortableSettingsProvider, which no package registry serves.
// Written from SSDWidget's calls alone: user settings are kept in an XML file beside the exe,
// read when the settings load (defaults where a value is absent) and written on Save.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Bluegrams.Application
{
    public class PortableSettingsProvider : SettingsProvider
    {
        // The file name, beside the executable.
        public static string SettingsFileName { get; set; } = "portable.config";

        public override string ApplicationName { get; set; } = "SSDWidget";

        public override string Name => "PortableSettingsProvider";

        private static string FilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName);

        // Makes every property of the given settings read from and write to the portable file.
        public static void ApplyProvider(params ApplicationSettingsBase[] settingsList)
        {
            var provider = new PortableSettingsProvider();
            provider.Initialize(provider.Name, new NameValueCollection());
            foreach (ApplicationSettingsBase settings in settingsList)
            {
                settings.Providers.Add(provider);
                foreach (SettingsProperty property in settings.Properties)
                    property.Provider = provider;
                settings.Reload();
            }
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            XElement root = Load();
            var values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                var value = new SettingsPropertyValue(property);
                XElement stored = root.Elements("setting").FirstOrDefault(e => (string)e.Attribute("name") == property.Name);
                if (stored != null)
                {
                    value.SerializedValue = stored.Value;
                    value.IsDirty = false;
                }
                values.Add(value);
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            XElement root = Load();
            foreach (SettingsPropertyValue value in collection)
            {
                // A value never read still stands at its default: nothing to write.
                if (value.SerializedValue == null)
                    continue;
                root.Elements("setting").Where(e => (string)e.Attribute("name") == value.Name).Remove();
                root.Add(new XElement("setting", new XAttribute("name", value.Name), value.SerializedValue.ToString()));
            }
            root.Save(FilePath);
        }

        private static XElement Load()
        {
            return File.Exists(FilePath) ? XElement.Load(FilePath) : new XElement("settings");
        }
    }
}
