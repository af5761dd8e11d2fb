/*
 * Stands in for BepInEx's config file: Bind reads a key from the plug-in's .cfg file, or writes
 * its default there, with its description as a comment.
 */
using System;
using System.Globalization;
using System.IO;
using IniParser;
using IniParser.Model;

namespace BepInEx.Configuration
{
    public sealed class ConfigFile
    {
        private readonly string path;

        public ConfigFile(string path)
        {
            this.path = path;
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var parser = new FileIniDataParser();
            IniData data = File.Exists(path) ? parser.ReadFile(path) : new IniData();
            string text = data.Sections.ContainsSection(section) ? data[section][key] : null;
            if (text != null)
                return new ConfigEntry<T>((T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture));

            data.Sections.AddSection(section);
            data[section].AddKey(key, Convert.ToString(defaultValue, CultureInfo.InvariantCulture));
            data[section].GetKeyData(key).Comments.Add(" " + description);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            parser.WriteFile(path, data);
            return new ConfigEntry<T>(defaultValue);
        }
    }

    public sealed class ConfigEntry<T>
    {
        internal ConfigEntry(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
