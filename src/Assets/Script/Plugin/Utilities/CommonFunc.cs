/*
 * Static helpers for turning underscore keys into title-cased names and back, joining a base URL
 * with a relative path, and running a one-shot timer. It also flattens a JSON object into string
 * values and merges one dictionary into another.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Timers;

namespace Assets.Script.Plugin.Utilities
{
    public class CommonFunc
    {
        public CommonFunc()
        {
        }
        /// <summary>
        /// The separator shared by TitleName and ConvertTitleNameToKeyName, so both directions
        /// split and join on the same character.
        /// </summary>
        private static string spliter = "_";
        /// <summary>
        /// Splits on underscores, drops empty parts, then lower-cases and title-cases each part
        /// with the current culture and joins them. For example, "WORLD_reaction__type" becomes
        /// "WorldReactionType".
        /// </summary>
        public static string TitleName(string name)
        {
            var strs = name.Split(spliter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            var queue = new Queue<string>();
            foreach (var str in strs)
            {
                queue.Enqueue(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str.ToLower()));
            }
            return String.Join(string.Empty, queue.ToArray());
        }

        /// <summary>
        /// A name that already contains an underscore is returned unchanged. Otherwise the method
        /// keeps each capital letter with its following lower-case letters, and each run of digits,
        /// then lower-cases the pieces and joins them with underscores. For example,
        /// "ShelterRegion2Id" gives "shelter_region_2_id" and "ID" gives "i_d". Text the pattern
        /// does not match, such as a leading "abc" in "abcDef", is dropped, which gives "def".
        /// </summary>
        public static string ConvertTitleNameToKeyName(string titleName)
        {
            if (titleName.Contains(spliter)) return titleName;
            var matchs = Regex.Matches(titleName, "([A-Z][a-z]*)|(\\d+)");
            var queue = new Queue<string>();
            foreach (var c in matchs)
            {
                queue.Enqueue(((Capture)c).Value.ToLower());
            }
            return string.Join(spliter, queue.ToArray());

        }

        public static string CombineUrl(string startStr, string endStr)
        {
            UriBuilder builder = new UriBuilder(startStr);
            Uri relativeUri;
            if (Uri.TryCreate(builder.Uri, endStr, out relativeUri))
            {
                return relativeUri.ToString();
            }
            throw new ArgumentException(string.Format(@"Combine Url failed:{0}/{1}", startStr, endStr));
        }

        /// <summary>
        /// time is in milliseconds. The callback runs on a System.Timers thread-pool thread, not
        /// Unity's main thread. Disabling the timer inside the handler makes it fire only once.
        /// </summary>
        public static void SetTimeout(Action<ElapsedEventArgs> callback, double time)
        {
            Timer timer = new Timer(time);
            timer.Elapsed += delegate(object sender, ElapsedEventArgs e)
            {
                timer.Enabled = false;
                callback(e);
            };
            timer.Enabled = true;
        }

        /// <summary>
        /// Empty input or the literal "null" gives an empty dictionary. Other input must be a JSON
        /// object, or the foreach throws on a null jsonObj. Each value is flattened with ToString,
        /// and null values stay null.
        /// </summary>
        public static Dictionary<string, string> ConvetJsonStringToDectionary(string jsonstr)
        {
            if (string.IsNullOrEmpty(jsonstr) || jsonstr == "null")
            {
                return new Dictionary<string, string>();
            }
            Dictionary<string, string> result = new Dictionary<string, string>();
            Dictionary<string, object> jsonObj = Json.Deserialize(jsonstr) as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> kvp in jsonObj)
            {
                result.Add(kvp.Key, kvp.Value == null ? null : kvp.Value.ToString());
            }
            return result;
        }

        /// <summary>
        /// Changes and returns oldDict itself, with newDict's value winning on a shared key. When
        /// one argument is null the other is returned as is, not copied.
        /// </summary>
        public static Dictionary<K, T> CombineDectionary<K, T>(Dictionary<K, T> oldDict,Dictionary<K, T> newDict)
        {
            if (oldDict == null)
            {
                return newDict;
            }
            if (newDict == null)
            {
                return oldDict;
            }
            foreach (KeyValuePair<K, T> kvp in newDict)
            {
                oldDict[kvp.Key] = kvp.Value;
            }
            return oldDict;
        }
    }
}
