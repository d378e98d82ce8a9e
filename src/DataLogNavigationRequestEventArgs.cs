namespace Logix5000.DataLog.ViewModel
{
    using System;

    /// <summary>
    ///  Provides data for a event where a controller navigation request of a report element.
    /// </summary>
    public class DataLogNavigationRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the DataLogNavigationRequestEventArgs class.
        /// </summary>
        /// <param name="dataLogName">
        /// The Data Log name.
        /// </param>
        /// <param name="requestType">
        /// The request type.
        /// </param>
        public DataLogNavigationRequestEventArgs(string dataLogName, DataLogNavigationRequestType requestType)
        {
            // A null name is rejected; an empty name is accepted.
            if (dataLogName == null)
            {
                throw new ArgumentNullException("dataLogName");
            }

            this.Name = dataLogName;
            this.RequestType = requestType;
        }

        /// <summary>
        /// Gets the name of the element.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        ///  Gets the type of navigation request. 
        /// </summary>
        public DataLogNavigationRequestType RequestType { get; private set; }
    }
}
