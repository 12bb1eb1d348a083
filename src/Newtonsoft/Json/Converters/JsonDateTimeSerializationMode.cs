namespace Newtonsoft.Json.Converters
{
    /// <summary>
    /// Specifies how dates are formatted when writing JSON text.
    /// </summary>
    public enum JsonDateTimeSerializationMode
    {
        /// <summary>
        /// Indicates that the date will be formatted with as a local time,
        /// adjusting the value if it is in universal time.
        /// </summary>
        Local,

        /// <summary>
        /// Indicates that the date will be formatted with as a UTC,
        /// adjusting the value if it is in local time.
        /// </summary>
        Utc,

        /// <summary>
        /// Indicates that the date will be formatted with no time zone adjustment.
        /// </summary>
        Unspecified,

        /// <summary>
        /// Indicates that the date will be formatted in ISO8601 format with the appropriate time zone adjustment.
        /// </summary>
        RoundtripKind
    }
}
