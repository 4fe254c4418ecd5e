using System;
using System.Collections.Generic;
using System.Globalization;

namespace DM2WebLib
{
    /// <summary>
    /// Converters for exported column values: a number of ticks or of epoch seconds to a date
    /// text, or a stored value to a display text through a map.
    /// </summary>
    public static class ValueConverter
    {
        /// <summary>
        /// Date format used when a ValueConverterInput gives none.
        /// </summary>
        public const string DefaultDateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Converts one value of a column; input carries the converter's settings.
        /// </summary>
        public delegate string ConvertFunction(string value, ValueConverterInput input);

        /// <summary>
        /// A converter and its settings, as given for one export column.
        /// </summary>
        public class ValueConverterInput
        {
            /// <summary>
            /// The conversion, e.g. ValueConverter.TicksToDate, EpochToDate or MapValue.
            /// </summary>
            public ConvertFunction convert { get; set; }

            /// <summary>
            /// Date format of TicksToDate and EpochToDate; null means DefaultDateFormat.
            /// </summary>
            public string format { get; set; }

            /// <summary>
            /// Stored value to display text, for MapValue.
            /// </summary>
            public Dictionary<string, string> valueMap { get; set; }

            /// <summary>
            /// Runs the converter on one value.
            /// </summary>
            public string Convert(string value)
            {
                return convert(value, this);
            }
        }

        /// <summary>
        /// .NET ticks (UTC) to a date text; a value that is not a number is kept.
        /// </summary>
        public static string TicksToDate(string value, ValueConverterInput input)
        {
            long ticks;
            if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
            {
                return value;
            }
            return FormatDate(new DateTime(ticks, DateTimeKind.Utc), input);
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC to a date text; a value that is not a number is kept.
        /// </summary>
        public static string EpochToDate(string value, ValueConverterInput input)
        {
            long seconds;
            if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds))
            {
                return value;
            }
            return FormatDate(DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime, input);
        }

        /// <summary>
        /// The value's text from valueMap (e.g. "1" -> "Active"); a value not in the map is kept.
        /// </summary>
        public static string MapValue(string value, ValueConverterInput input)
        {
            string text;
            if (input.valueMap != null && value != null && input.valueMap.TryGetValue(value, out text))
            {
                return text;
            }
            return value;
        }

        private static string FormatDate(DateTime date, ValueConverterInput input)
        {
            return date.ToString(input.format ?? DefaultDateFormat, CultureInfo.InvariantCulture);
        }
    }
}
