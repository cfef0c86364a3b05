// Stand-in for Xamarin.Essentials' Preferences, whose served netstandard build throws off Android
// and iOS: values kept as key=value lines in a file in the local application data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static string FileName => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "preferences");

        static Dictionary<string, string> Load()
        {
            if (!File.Exists(FileName))
            {
                return new Dictionary<string, string>();
            }
            return File.ReadAllLines(FileName).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]);
        }

        public static DateTime Get(string key, DateTime defaultValue)
        {
            return Load().TryGetValue(key, out string value) ? DateTime.FromBinary(long.Parse(value, CultureInfo.InvariantCulture)) : defaultValue;
        }

        public static void Set(string key, DateTime value)
        {
            var values = Load();
            values[key] = value.ToBinary().ToString(CultureInfo.InvariantCulture);
            File.WriteAllLines(FileName, values.Select(p => p.Key + "=" + p.Value));
        }
    }
}
