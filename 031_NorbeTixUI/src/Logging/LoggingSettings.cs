namespace NorbeTix.UI.Logging
{
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;

    /// <summary>
    /// A class that the Servers Portal Settings is deserialized into on the client side. It is used to
    /// configure the SilverLogger.
    /// </summary>
    [WritableAttribute()]
    public class LoggingSettings
    {
        /// <summary>
        /// Initializes a new instance of the LoggingSettings class.
        /// </summary>
        public LoggingSettings()
        {
            // Set the defaults.
            this.LogFatal = true;
            // Fatal, Error and Warn default on, while Debug and Info stay false, so only the three
            // higher severities are logged unless settings turn the others on.
            this.LogError = true;
            this.LogWarn = true;
            // An empty array rather than null means no category is disabled and callers can
            // enumerate it without a null check; deserialized settings may still replace it with
            // null.
            this.DisabledCategories = new string[0];
        }

        /// <summary>
        /// Gets or sets a value indicating whether to log Fatal errors.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Fatal", new string[] { "Severity" })]
        public bool LogFatal { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to log normal errors.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Error", new string[] { "Severity" })]
        public bool LogError { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to log Warnings.
        /// </summary>
        [PropertyClassification(0, "Warn", new string[] { "Severity" })]
        [WritableValue]
        public bool LogWarn { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to log Debug messages.
        /// </summary>
        [PropertyClassification(0, "Debug", new string[] { "Severity" })]
        [WritableValue]
        public bool LogDebug { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to log Info messages.
        /// </summary>
        [PropertyClassification(0, "Info", new string[] { "Severity" })]
        [WritableValue]
        public bool LogInfo { get; set; }

        /// <summary>
        /// Gets or sets the disabled Categories.
        /// </summary>
        [PropertyHidden]
        [WritableValue]
        public string[] DisabledCategories { get; set; }
    }
}
