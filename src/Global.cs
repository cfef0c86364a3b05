/*
 * Static helpers shared across the app: a settable home-page reference, a shared UrlDbHelper, a
 * blocking JSON fetch, and field extractors built on that fetch. It also formats durations and
 * keeps the license as an expiry time in Preferences. A failed request or parse comes back to
 * callers as null or an empty list.
 */
using BulPlayer.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BulPlayer
{
    static class Global
    {
        public static MainPage Home { get; set; }
        public static object GetJson(string url)
        {
            object result = null;
            using (var client = new HttpClient())
            try
            {
                // The call blocks the caller until the response arrives. A non-success status
                // leaves result null.
                var response = client.GetAsync(url).Result;
                if (response.IsSuccessStatusCode)
                {
                    // Without a target type, an object root comes back as a JObject and an array
                    // root as a JArray, so callers cast.
                    result = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception e)
            {
                System.Console.Write(e.Message);
                return null;
            }
            return result;
        }
        public static List<Channel> GetChannelsFromUrl(string url)
        {
            List<Channel> result = new List<Channel>();
            // The null-conditional and as casts turn a failed fetch, a non-object root, or a
            // missing or non-array "channels" into an empty list.
            var jarray = (GetJson(url) as JObject)?["channels"] as JArray;

            if (jarray == null) return result;

            foreach (var item in jarray)
            {
                var obj = (JObject)item;
                result.Add(new Channel {
                    Title = obj["name"].ToString(),
                    Uri = obj["uri"].ToString()
                });
            }
            return result;
        }

        public static string GetIpFromUrl(string url)
        {
            var result = GetJson(url) as JObject;
            // Returns null if the fetch failed or the "ip" key is absent. GetBalancerFromUrl does
            // the same with "host".
            if (result == null || !result.TryGetValue("ip", out var ip)) return null;
            return ip.ToString();
        }

        public static string GetBalancerFromUrl(string url)
        {
            var result = GetJson(url) as JObject;
            if (result == null || !result.TryGetValue("host", out var host)) return null;
            return host.ToString();
        }

        public static UrlDbHelper DbHelper = new UrlDbHelper();

        /// <summary>
        /// Milliseconds as hours, minutes and seconds: 3723000 gives "01:02:03".
        /// </summary>
        public static string MsToDuration(int ms)
        {
            TimeSpan t = TimeSpan.FromMilliseconds(ms);
            // Casting TotalHours lets hours pass 24, so 90000000 ms gives "25:00:00".
            return string.Format("{0:00}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds);
        }

        public static bool CheckLicense() 
        {
            // With no stored value, the default is the current moment, which is not later than the
            // second Now reading, so the check returns false.
            if (Preferences.Get("expire_time", DateTime.Now) > DateTime.Now)
            {
                return true;
            }
            return false;
        }

        public static void UpdateLicense() 
        {
            // The expiry is counted from now, not from any earlier expiry, and it overwrites the
            // stored value.
            DateTime t = DateTime.Now.AddMonths(1);
            Preferences.Set("expire_time", t);
        }
    }
}
