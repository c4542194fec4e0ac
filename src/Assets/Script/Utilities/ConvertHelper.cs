/*
 * Converts Unity Vector2, Vector3 and Vector4 to and from comma-separated text, using the
 * invariant culture in both directions. The parsers fill components in order and leave any missing
 * trailing components at zero. Extra values beyond the vector's size are ignored.
 */
using System;
using System.Globalization;

//see [String.Format Method](http://msdn.microsoft.com/en-us/library/system.string.format.aspx)
namespace Assets.Script.Utilities
{
    public static class ConvertHelper
    {

        /// <summary>
        /// Writes and reads with the invariant culture, so text round-trips under any current
        /// culture.
        /// </summary>
        public static string Vector2ToString(UnityEngine.Vector2 v)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", v.x, v.y);
        }

        /// <summary>
        /// "1.5" gives (1.5, 0) and "1,2,3" gives (1, 2). Leading or trailing spaces around a
        /// number are accepted. An empty or non-numeric part makes Convert.ToSingle throw a
        /// FormatException, and null input throws at Split.
        /// </summary>
        public static UnityEngine.Vector2 StringToVector2(string value)
        {
            var buf = UnityEngine.Vector2.zero;
            var split = value.Split(',');
            if (split == null) return buf;
            if (split.Length > 0)
            {
                buf.x = Convert.ToSingle(split[0], CultureInfo.InvariantCulture);
                if (split.Length > 1)
                {
                    buf.y = Convert.ToSingle(split[1], CultureInfo.InvariantCulture);
                }
            }
            return buf;
        }

        /// <summary>
        /// Uses the default float formatting with a '.' decimal point, so (1, 0.5, -2) becomes
        /// "1,0.5,-2".
        /// </summary>
        public static string Vector3ToString(UnityEngine.Vector3 v)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", v.x, v.y, v.z);
        }

        /// <summary>
        /// Parses the same way as StringToVector2, but with a third component: "4,5" gives (4, 5,
        /// 0).
        /// </summary>
        public static UnityEngine.Vector3 StringToVector3(string value)
        {
            var buf = UnityEngine.Vector3.zero;
            var split = value.Split(',');
            if (split == null) return buf;
            if (split.Length > 0)
            {
                buf.x = Convert.ToSingle(split[0], CultureInfo.InvariantCulture);
                if (split.Length > 1)
                {
                    buf.y = Convert.ToSingle(split[1], CultureInfo.InvariantCulture);
                    if (split.Length > 2)
                    {
                        buf.z = Convert.ToSingle(split[2], CultureInfo.InvariantCulture);
                    }
                }
            }
            return buf;
        }

        public static string Vector4ToString(UnityEngine.Vector4 v)
        {
            // Writes the components in x, y, z, w order, which is the order StringToVector4 reads
            // them back.
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", v.x, v.y, v.z, v.w);
        }

        /// <summary>
        /// "1,2" gives (1, 2, 0, 0). A non-numeric part throws, as in the other parsers.
        /// </summary>
        public static UnityEngine.Vector4 StringToVector4(string value)
        {
            var buf = UnityEngine.Vector4.zero;
            var split = value.Split(',');
            if (split == null) return buf;
            if (split.Length > 0)
            {
                buf.x = Convert.ToSingle(split[0], CultureInfo.InvariantCulture);
                if (split.Length > 1)
                {
                    buf.y = Convert.ToSingle(split[1], CultureInfo.InvariantCulture);
                    if (split.Length > 2)
                    {
                        buf.z = Convert.ToSingle(split[2], CultureInfo.InvariantCulture);
                        if (split.Length > 3)
                        {
                            buf.w = Convert.ToSingle(split[3], CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
            return buf;
        }
    }
}
