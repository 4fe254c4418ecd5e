using System.Collections.Generic;

namespace DM2WebLib
{
    /// <summary>
    /// Converters of exported column values; the export's caller gives one per column.
    /// </summary>
    public static class ValueConverter
    {
        /// <summary>
        /// Converts one value of a column; input carries the converter's settings.
        /// </summary>
        public delegate string ConvertFunction(string value, ValueConverterInput input);

        /// <summary>
        /// A converter as given for one export column.
        /// </summary>
        public class ValueConverterInput
        {
            /// <summary>
            /// The conversion.
            /// </summary>
            public ConvertFunction convert { get; set; }

            /// <summary>
            /// Runs the converter on one value.
            /// </summary>
            public string Convert(string value)
            {
                return convert(value, this);
            }
        }
    }
}
