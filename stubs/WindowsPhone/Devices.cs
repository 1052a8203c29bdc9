// Stand-in for the phone's devices and services that SeldaNex calls: XNA's title storage and sound
// effects, the vibration motor, isolated storage settings, Silverlight's HttpUtility, and the
// maker's device check (LGAppCommonLibrary), which is the app's licence check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Windows;
using WindowsPhone;

namespace Microsoft.Xna.Framework
{
    public static class TitleContainer
    {
        // Files of the app's package are files of its output folder here.
        public static Stream OpenStream(string name)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, name));
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    // Reads a RIFF/WAVE stream; there is no speaker, so playing does nothing else.
    public class SoundEffect
    {
        SoundEffect()
        {
        }

        public static SoundEffect FromStream(Stream stream)
        {
            var header = new byte[12];
            if (stream.Read(header, 0, 12) != 12 || Encoding.ASCII.GetString(header, 0, 4) != "RIFF" || Encoding.ASCII.GetString(header, 8, 4) != "WAVE")
                throw new InvalidOperationException("The stream is not a RIFF/WAVE file.");
            return new SoundEffect();
        }

        public SoundEffectInstance CreateInstance()
        {
            return new SoundEffectInstance();
        }
    }

    public class SoundEffectInstance
    {
        public void Play()
        {
        }
    }
}

namespace Microsoft.Devices
{
    // There is no motor to start.
    public class VibrateController
    {
        public static VibrateController Default { get; } = new VibrateController();

        public void Start(TimeSpan duration)
        {
        }
    }
}

namespace LGAppCommonLibrary
{
    // The app's licence check. The stand-in phone is not the maker's device, so the answer is
    // always false; nothing makes it answer true.
    public static class CheckIfLGDevice
    {
        public static void StartChecking(FrameworkElement element, Action<bool> callback)
        {
            callback(false);
        }
    }
}

namespace System.IO.IsolatedStorage
{
    // Values kept by key; Save writes each with its type to a file under the app's output folder,
    // read back at the next start.
    public sealed class IsolatedStorageSettings
    {
        static IsolatedStorageSettings applicationSettings;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath => Path.Combine(PhoneHost.StorageFolder, "settings.json");

        public static IsolatedStorageSettings ApplicationSettings => applicationSettings ??= Load();

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        public void Clear()
        {
            values.Clear();
        }

        public void Save()
        {
            var saved = values.ToDictionary(p => p.Key, p => p.Value == null ? null
                : new[] { p.Value.GetType().AssemblyQualifiedName, JsonSerializer.Serialize(p.Value, p.Value.GetType()) });
            Directory.CreateDirectory(PhoneHost.StorageFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(saved));
        }

        internal static void Reset()
        {
            applicationSettings = null;
        }

        static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            if (File.Exists(FilePath))
            {
                foreach (var p in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)))
                    settings.values[p.Key] = p.Value == null ? null : JsonSerializer.Deserialize(p.Value[1], Type.GetType(p.Value[0], true));
            }
            return settings;
        }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url)
        {
            return System.Web.HttpUtility.UrlEncode(url);
        }

        public static string UrlDecode(string url)
        {
            return System.Web.HttpUtility.UrlDecode(url);
        }
    }
}
