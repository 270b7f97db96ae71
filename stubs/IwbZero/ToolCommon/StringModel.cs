// Stand-in for the IwbZero framework's string, enum and JSON helpers, with the members WeOnlineApp calls.
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace IwbZero.ToolCommon.StringModel
{
    public static class StringHelper
    {
        public static bool IsEmpty(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static bool IsNotEmpty(this string value)
        {
            return !IsEmpty(value);
        }

        public static string LeftPad(object value, int length, string pad)
        {
            return (value?.ToString() ?? "").PadLeft(length, pad[0]);
        }

        /// <summary>Appends the ending when the text does not already end with it.</summary>
        public static string Ew(this string value, string ending)
        {
            value = value ?? "";
            return value.EndsWith(ending) ? value : value + ending;
        }

        public static int ValI(this string value)
        {
            return int.TryParse(value, out var result) ? result : 0;
        }

        public static decimal ValD(this string value)
        {
            return decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var result) ? result : 0m;
        }

        public static DateTime StrToDt(this string value)
        {
            return DateTime.TryParse(value, out var result) ? result : DateTime.MinValue;
        }

        /// <summary>Whole minutes from this time to the end time.</summary>
        public static decimal GetTimeSpanMinute(this DateTime start, DateTime end)
        {
            return (decimal)Math.Floor((end - start).TotalMinutes);
        }
    }

    public static class EnumHelper
    {
        public static int ToInt(Enum value)
        {
            return Convert.ToInt32(value);
        }

        public static T GetEnumByName<T>(string name) where T : struct
        {
            return Enum.TryParse<T>(name, true, out var result) ? result : default(T);
        }
    }

    public static class JsonObjectHelper
    {
        public static string Obj2String(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static string Obj2StringCamelCase(this object obj)
        {
            return JsonConvert.SerializeObject(obj, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
        }

        /// <summary>Reads JSON into T; empty or unreadable text gives default(T).</summary>
        public static T Str2Obj<T>(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return default(T);
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(str);
            }
            catch (JsonException)
            {
                return default(T);
            }
        }
    }
}
