/*
 * Stands in for BepInEx: the plug-in attribute and base class, which gives each plug-in a log
 * source and a .cfg file named by its attribute; Bind reads a key from that file or writes its
 * default there with its description; each log message is one console line.
 */
using System;
using System.Globalization;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using IniParser;
using IniParser.Model;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string GUID { get; } = GUID;

        public string Name { get; } = Name;

        public string Version { get; } = Version;
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }

        protected ConfigFile Config { get; }

        protected ManualLogSource Logger { get; }
    }

    public static class Paths
    {
        /// <summary>
        /// This is settable here; in BepInEx only the loader sets it.
        /// </summary>
        public static string ConfigPath { get; set; } =
            Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }
}

namespace BepInEx.Configuration
{
    public sealed class ConfigFile(string path)
    {
        /// <summary>
        /// Rereads the file on each call and writes only the description as a key comment; BepInEx
        /// reads the file when the ConfigFile is made and also writes type and default lines.
        /// </summary>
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

    public sealed class ConfigEntry<T>(T value)
    {
        public T Value { get; set; } = value;
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource(string source)
    {
        public void LogInfo(object data) => Write("Info", data);

        public void LogWarning(object data) => Write("Warning", data);

        private void Write(string level, object data) => Console.WriteLine($"[{level,-7}:{source}] {data}");
    }
}
