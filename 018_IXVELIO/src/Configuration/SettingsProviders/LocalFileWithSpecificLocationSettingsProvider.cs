using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace IXVELIO.Configuration.SettingsProviders
{
    /// <summary>
    /// Keeps ApplicationSettingsBase values in one XML file at a path the derived provider
    /// chooses (FilePath), instead of the per-user config the default provider uses. Each value
    /// is stored in its serialized form:
    /// &lt;settings&gt;&lt;setting name="..."&gt;serialized value&lt;/setting&gt;&lt;/settings&gt;.
    /// </summary>
    public class LocalFileWithSpecificLocationSettingsProvider : SettingsProvider
    {
        private const string ROOT = "settings";
        private const string SETTING = "setting";
        private const string NAME = "name";

        private static readonly object lockObj = new object();

        public virtual string FilePath { get; set; }

        public override string ApplicationName { get; set; }

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(string.IsNullOrEmpty(name) ? GetType().Name : name, config);
        }

        private XDocument Load()
        {
            if (!string.IsNullOrEmpty(FilePath) && File.Exists(FilePath))
            {
                try
                {
                    return XDocument.Load(FilePath);
                }
                catch (Exception)
                {
                    // An unreadable file gives the defaults, as a missing one does.
                }
            }
            return new XDocument(new XElement(ROOT));
        }

        /// <summary>Values found in the file are read from it; the others keep their defaults.</summary>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            var values = new SettingsPropertyValueCollection();
            XDocument doc;
            lock (lockObj)
            {
                doc = Load();
            }

            foreach (SettingsProperty property in collection)
            {
                var value = new SettingsPropertyValue(property);
                XElement stored = doc.Root.Elements(SETTING).FirstOrDefault(e => (string)e.Attribute(NAME) == property.Name);
                if (stored != null)
                {
                    value.SerializedValue = property.SerializeAs == SettingsSerializeAs.Xml && stored.HasElements
                        ? stored.Elements().First().ToString()
                        : stored.Value;
                }
                value.IsDirty = false;
                values.Add(value);
            }
            return values;
        }

        /// <summary>Writes every value into the file (creating its folder), replacing what was stored under the same names.</summary>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            lock (lockObj)
            {
                XDocument doc = Load();
                foreach (SettingsPropertyValue value in collection)
                {
                    doc.Root.Elements(SETTING).Where(e => (string)e.Attribute(NAME) == value.Name).Remove();

                    var element = new XElement(SETTING, new XAttribute(NAME, value.Name));
                    object serialized = value.SerializedValue;
                    if (serialized is string text)
                    {
                        if (value.Property.SerializeAs == SettingsSerializeAs.Xml && !string.IsNullOrEmpty(text))
                            element.Add(XElement.Parse(text));
                        else
                            element.Value = text;
                    }
                    else if (serialized is byte[] bytes)
                    {
                        element.Value = Convert.ToBase64String(bytes);
                    }
                    doc.Root.Add(element);
                    value.IsDirty = false;
                }

                string dir = Path.GetDirectoryName(FilePath);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                doc.Save(FilePath);
            }
        }
    }
}
