using System.Collections.Generic;

namespace Logix5000.DataLog.ViewModel
{
    public class Choice
    {
        public Choice() { }

        /// <summary>
        /// Every argument is stored as given, with no check for null.
        /// </summary>
        public Choice(string message, string helpTopic, IEnumerable<string> options, string defaultOption, string cancelOption, SystemIconType? iconType)
        {
            this.Message = message;
            this.HelpTopic = helpTopic;
            this.Options = options;
            this.DefaultOption = defaultOption;
            this.CancelOption = cancelOption;
            this.IconType = iconType;
        }

        /// <summary>
        /// Gets or sets the message to display in an alert box.
        /// This property can be 0 or more characters.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the help topic of the alert box.
        /// </summary>
        public string HelpTopic { get; set; }

        /// <summary>
        /// The choices shown to the user; DefaultOption and CancelOption are expected to name
        /// entries from this list.
        /// </summary>
        public IEnumerable<string> Options { get; set; }

        /// <summary>
        /// The option to report as AlertBoxResult.Default when the End User presses Enter.
        /// </summary>
        public string DefaultOption { get; set; }

        /// <summary>
        /// The option to report as AlertBoxResult.Cancel when the End User presses Esc.
        /// </summary>
        public string CancelOption { get; set; }

        /// <summary>
        /// Null means no system icon is chosen.
        /// </summary>
        public SystemIconType? IconType { get; set; }
    }
}
