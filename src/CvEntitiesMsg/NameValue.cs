namespace CvEntitiesMsg
{
    /// <summary>
    /// A name with a value.
    /// </summary>
    public class NameValue
    {
        /// <summary>Name.</summary>
        public string name { get; set; }
        /// <summary>Value.</summary>
        public string value { get; set; }
    }
}
