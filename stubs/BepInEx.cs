// Stand-in for the BepInEx loader: the plug-in attribute, base class, logger and settings file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin(string guid, string name, string version) : Attribute
    {
        public string GUID { get; } = guid;
        public string Name { get; } = name;
        public string Version { get; } = version;
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            // The path here is relative to the working directory, whereas BepInEx puts config
            // files under the game's own BepInEx folder.
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }

        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        public void LogInfo(object data) => Console.WriteLine("[Info   :" + sourceName + "] " + data);
        public void LogWarning(object data) => Console.WriteLine("[Warning:" + sourceName + "] " + data);
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<string, string> m_values = new();

        public ConfigFile(string path)
        {
            string section = "";

            foreach (string raw in File.Exists(path) ? File.ReadAllLines(path) : [])
            {
                string line = raw.Trim();

                if (line.StartsWith('[') && line.EndsWith(']'))
                {
                    section = line[1..^1].Trim();
                }
                else if (!line.StartsWith('#') && line.Contains('='))
                {
                    string[] pair = line.Split('=', 2);
                    m_values[section + "\n" + pair[0].Trim()] = pair[1].Trim();
                }
            }
        }

        /// <summary>
        /// The description is ignored and nothing is saved here, whereas BepInEx writes each bound
        /// entry, with its description, into the file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            ConfigEntry<T> entry = new() { Value = defaultValue };

            if (m_values.TryGetValue(section + "\n" + key, out string text))
            {
                entry.Value = typeof(T).IsEnum
                    ? (T)Enum.Parse(typeof(T), text)
                    : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }

            return entry;
        }
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }
}
