// Stand-in for the BepInEx mod loader: the plug-in attribute, its config file and logger.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public string GUID;

        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
        }
    }

    public class ManualLogSource
    {
        public void LogInfo(object data)
        {
            Console.WriteLine(data);
        }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }

        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
            Logger = new ManualLogSource();
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        /// <summary>
        /// Setting Value only stores it here; BepInEx also raises SettingChanged and may save the
        /// file.
        /// </summary>
        public T Value { get; set; }
    }

    public class ConfigFile
    {
        private readonly string path;

        public ConfigFile(string path)
        {
            this.path = path;
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            string current = null;
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string[] parts = line.Split('=', 2);
                if (line.Trim().StartsWith("["))
                {
                    current = line.Trim().Trim('[', ']');
                }
                else if (current == section && parts.Length == 2 && parts[0].Trim() == key)
                {
                    return new ConfigEntry<T> { Value = (T)Convert.ChangeType(parts[1].Trim(), typeof(T)) };
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Appends only the missing key to the file, where BepInEx instead saves every entry.
            File.AppendAllLines(path, new[] { current == section ? "" : $"[{section}]", "## " + description, $"{key} = {defaultValue}" });
            return new ConfigEntry<T> { Value = defaultValue };
        }
    }
}
