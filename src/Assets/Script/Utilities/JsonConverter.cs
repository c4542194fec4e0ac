/*
 * Turns Unity Vector2, Vector3, Vector4, Color and Quaternion values into string-keyed
 * dictionaries of float components for JSON writing, and reads them back. Each ToJsonObj overload
 * pairs with the To* reader that uses the same keys: x, y, z, w for vectors and quaternions, and
 * r, g, b, a for colors. The readers go through Convert.ToSingle, so a component parsed as double
 * or long is accepted. A missing key throws KeyNotFoundException, and extra keys are ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Utilities
{
    public static class JsonConverter
    {
        /// <summary>
        /// Values are stored as boxed floats under "x" and "y", matching what ToVector2 reads.
        /// </summary>
        public static Dictionary<string, object> ToJsonObj(Vector2 vector2)
        {
            var obj = new Dictionary<string, object>()
            {
                { "x", vector2.x },
                { "y", vector2.y }
            };
            return obj;
        }

        public static Dictionary<string, object> ToJsonObj(Vector3 vector3)
        {
            var obj = new Dictionary<string, object>()
            {
                { "x", vector3.x },
                { "y", vector3.y },
                { "z", vector3.z }
            };
            return obj;
        }

        public static Dictionary<string, object> ToJsonObj(Vector4 vector4)
        {
            var obj = new Dictionary<string, object>()
            {
                { "x", vector4.x },
                { "y", vector4.y },
                { "z", vector4.z },
                { "w", vector4.w }
            };
            return obj;
        }

        /// <summary>
        /// Stores Unity's float channels under "r", "g", "b", "a", so a 0..1 color stays in 0..1
        /// rather than 0..255.
        /// </summary>
        public static Dictionary<string, object> ToJsonObj(Color color)
        {
            var obj = new Dictionary<string, object>()
            {
                { "r", color.r },
                { "g", color.g },
                { "b", color.b },
                { "a", color.a }
            };
            return obj;
        }

        /// <summary>
        /// Stores the four raw quaternion components, not Euler angles, so ToQuaternion can rebuild
        /// the same rotation.
        /// </summary>
        public static Dictionary<string, object> ToJsonObj(Quaternion quaternion)
        {
            var obj = new Dictionary<string, object>()
            {
                { "x", quaternion.x },
                { "y", quaternion.y },
                { "z", quaternion.z },
                { "w", quaternion.w }
            };
            return obj;
        }

        /// <summary>
        /// Convert.ToSingle returns 0 for a null value, so {"x": null, "y": 2} gives (0, 2) rather
        /// than throwing.
        /// </summary>
        public static Vector2 ToVector2(Dictionary<string, object> obj)
        {
            var vector2 = new Vector2(
                Convert.ToSingle(obj["x"]),
                Convert.ToSingle(obj["y"])
                );
            return vector2;
        }

        public static Vector3 ToVector3(Dictionary<string, object> obj)
        {
            var vector3 = new Vector3(
                Convert.ToSingle(obj["x"]),
                Convert.ToSingle(obj["y"]),
                Convert.ToSingle(obj["z"])
                );
            return vector3;
        }

        public static Vector4 ToVector4(Dictionary<string, object> obj)
        {
            var vector4 = new Vector4(
                Convert.ToSingle(obj["x"]),
                Convert.ToSingle(obj["y"]),
                Convert.ToSingle(obj["z"]),
                Convert.ToSingle(obj["w"])
                );
            return vector4;
        }

        /// <summary>
        /// Reads all four channels, including alpha; an object without "a" throws rather than
        /// defaulting to opaque.
        /// </summary>
        public static Color ToColor(Dictionary<string, object> obj)
        {
            var color = new Color(
                Convert.ToSingle(obj["r"]),
                Convert.ToSingle(obj["g"]),
                Convert.ToSingle(obj["b"]),
                Convert.ToSingle(obj["a"])
                );
            return color;
        }

        /// <summary>
        /// The components are passed to the constructor as stored, with no normalisation, so the
        /// result is a unit quaternion only if the stored values were.
        /// </summary>
        public static Quaternion ToQuaternion(Dictionary<string, object> obj)
        {
            var quaternion = new Quaternion(
                Convert.ToSingle(obj["x"]),
                Convert.ToSingle(obj["y"]),
                Convert.ToSingle(obj["z"]),
                Convert.ToSingle(obj["w"])
                );
            return quaternion;
        }
    }
}
