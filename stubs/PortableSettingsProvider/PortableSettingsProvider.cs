// Stand-in for Bluegrams.Application.PortableSettingsProvider, which no package registry serves.
// Written from SSDWidget's calls alone: user settings are kept in an XML file beside the exe,
// read when the settings load (defaults where a value is absent) and written on Save.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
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
            PortableSettingsProvider provider = new PortableSettingsProvider();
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
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                XElement stored = Find(root, property.Name);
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
                XElement stored = Find(root, value.Name);
                if (stored != null)
                    stored.Remove();
                root.Add(new XElement("setting", new XAttribute("name", value.Name), value.SerializedValue.ToString()));
            }
            root.Save(FilePath);
        }

        // The stored setting of that name, or null; each is written once.
        private static XElement Find(XElement root, string name)
        {
            foreach (XElement setting in root.Elements("setting"))
            {
                if ((string)setting.Attribute("name") == name)
                    return setting;
            }
            return null;
        }

        private static XElement Load()
        {
            return File.Exists(FilePath) ? XElement.Load(FilePath) : new XElement("settings");
        }
    }
}
