// Stand-in for BepInEx's TomlTypeConverter (BepInEx.Configuration), written for PeakSuite's callers.
using System;
using System.Globalization;
using UnityEngine;

namespace BepInEx.Configuration
{
    /// <summary>
    /// Turns setting values into .cfg text and back, as BepInEx writes them: bool as true/false,
    /// numbers in the invariant culture, enums by name, Vector2 as JSON ({"x":0.5,"y":1.0}).
    /// </summary>
    internal static class TomlTypeConverter
    {
        public static string ConvertToString(object value, Type valueType)
        {
            if (valueType == typeof(bool))
            {
                return ((bool)value) ? "true" : "false";
            }

            if (valueType.IsEnum)
            {
                return value.ToString();
            }

            if (valueType == typeof(Vector2))
            {
                var point = (Vector2)value;
                return "{\"x\":" + JsonNumber(point.x) + ",\"y\":" + JsonNumber(point.y) + "}";
            }

            if (valueType.IsPrimitive)
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            // Strings and every other type end up here and throw in this stub, unlike BepInEx,
            // which also converts strings, Color, Vector3, Vector4, Quaternion and other
            // registered types.
            throw new NotSupportedException("Settings of type " + valueType.Name + " are not supported.");
        }

        public static object ConvertToValue(string text, Type valueType)
        {
            if (valueType == typeof(bool))
            {
                return bool.Parse(text);
            }

            if (valueType.IsEnum)
            {
                return Enum.Parse(valueType, text, true);
            }

            if (valueType == typeof(Vector2))
            {
                return ParseVector2(text);
            }

            if (valueType.IsPrimitive)
            {
                return Convert.ChangeType(text, valueType, CultureInfo.InvariantCulture);
            }

            throw new NotSupportedException("Settings of type " + valueType.Name + " are not supported.");
        }

        // Like Unity's JsonUtility: a whole number keeps its ".0".
        private static string JsonNumber(float number)
        {
            string text = number.ToString("R", CultureInfo.InvariantCulture);
            bool plain = text.IndexOf('.') < 0 && text.IndexOf('E') < 0 && !float.IsNaN(number) && !float.IsInfinity(number);
            return plain ? text + ".0" : text;
        }

        // Reads {"x":1.0,"y":2.0}; a field that is missing stays 0.
        private static Vector2 ParseVector2(string text)
        {
            string body = text.Trim();
            if (!body.StartsWith("{") || !body.EndsWith("}"))
            {
                throw new FormatException("Expected a JSON object such as {\"x\":0.5,\"y\":1.0}.");
            }

            var point = new Vector2(0f, 0f);
            foreach (string field in body.Substring(1, body.Length - 2).Split(','))
            {
                string[] pair = field.Split(':');
                if (pair.Length != 2)
                {
                    continue;
                }

                string name = pair[0].Trim().Trim('"');
                float number = float.Parse(pair[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
                if (name == "x") point.x = number;
                else if (name == "y") point.y = number;
            }

            return point;
        }
    }
}
