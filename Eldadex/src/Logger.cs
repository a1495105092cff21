namespace Eldadex
{
    /// <summary>
    /// Holds a log message.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Gets or sets the log message.
        /// </summary>
        /// <value>
        /// The log message.
        /// </value>
        public string LogText { get; set; }

    }
}
