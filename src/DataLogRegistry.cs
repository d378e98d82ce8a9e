using System;
using System.Diagnostics;
using System.Globalization;
using System.Security;
using Microsoft.Win32;

namespace Logix5000.DataLog.ViewModel
{
    /// <summary>
    /// Contains methods to read and write registry values that 
    /// exist outside the usual persistence hierarchy of
    /// the ViewModel.
    /// </summary>
    public class DataLogRegistry
    {
        #region fields
        /// <summary>
        /// The registry subkey path containing to 
        /// DataLog-specific persistent values that
        /// live outside the RsCursor application.
        /// </summary>
        private const string DatalogSubkey = @"\DataLog";

        /// <summary>
        /// The Registry value where the persistent setting that determines whether to 
        /// open the Configuration tool after creating a newly-added data log; Only if 
        /// there is no registry setting is this application's default used.
        /// </summary>
        private const string OpenConfigurationOnCreateEntry = "OpenConfigurationOnCreate";

        /// <summary>
        /// The registry subkey path containing DataLog-related RsCursor settings.
        /// </summary>
        private const string GlobalOptionsSubkey = @"\GlobalOptions";

        /// <summary>
        /// The Registry value where the persistent setting that determines whether to 
        /// Enable Show Translations defaults resides.  The vlaue can be set with the 
        /// "Show/Hide Translation" option in the context menu on the Tag Lists page of 
        /// the Data Log dialog.  
        /// </summary>
        private const string EnableTranslationViewerEntry = "EnableShowTranslationsDefaults";

        /// <summary>
        /// The Registry value where the persistent setting that determines whether to 
        /// use a mock database for testing resides.
        /// </summary>
        private const string UseMockDatabase = "UseMockDatabase";
        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the DataLogRegistry class.
        /// </summary>
        public DataLogRegistry()
            : this(@"Software\Rockwell Software\RSLogix 5000")
        {
        }

        /// <summary>
        /// The key is a path under HKEY_CURRENT_USER; the subkey constants start with "\" and are
        /// appended to it directly.
        /// </summary>
        public DataLogRegistry(string clientApplicationKey)
        {
            this.ClientApplicationKey = clientApplicationKey;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the name of the client applcation's registry key.
        /// </summary>
        public string ClientApplicationKey { get; private set; }
        #endregion

        #region methods

        /// <summary>
        /// Indicates whether the opening of the Configuration tab in the Data Log Configurator dialog needs to happen 
        /// immediately upon adding a new Data Log.
        /// </summary>
        /// <returns>A boolean to OpenConfigOnCreate.</returns>
        public bool ReadOpenConfigOnCreate()
        {
            bool openConfigOnCreate = false;
            // OpenSubKey opens read-only and returns null when the key is missing, which is
            // handled as the default.
            using (RegistryKey openCreateKey = 
                Registry.CurrentUser.OpenSubKey(this.ClientApplicationKey + DataLogRegistry.DatalogSubkey))
            {
                // Default to opening the configuration unless there is a registry entry and it is false.
                if (openCreateKey == null || openCreateKey.GetValue(DataLogRegistry.OpenConfigurationOnCreateEntry) == null)
                {
                    openConfigOnCreate = true;
                }
                else
                {
                    // A stored value that cannot convert to a boolean throws here, and no
                    // exception is caught in this method.
                    openConfigOnCreate = Convert.ToBoolean(
                        openCreateKey.GetValue(DataLogRegistry.OpenConfigurationOnCreateEntry),
                        CultureInfo.InvariantCulture);
                }
            }

            return openConfigOnCreate;
        }

        /// <summary>
        /// Saves the value of the registry setting that determines if Configuration tab of the Data Log Config dialog  
        /// opens immediately upon creating a new log.
        /// </summary>
        /// <param name="openConfigOnCreate">A boolean to OpenConfigOnCreate.</param>
        public void WriteOpenConfigOnCreate(bool openConfigOnCreate)
        {
            using (RegistryKey openCreateKey = 
                Registry.CurrentUser.CreateSubKey(this.ClientApplicationKey + DataLogRegistry.DatalogSubkey))
            {
                if (openCreateKey != null)
                {
                    // A bool is stored as a string value, which Convert.ToBoolean reads back.
                    openCreateKey.SetValue(DataLogRegistry.OpenConfigurationOnCreateEntry, openConfigOnCreate);
                }
            }
        }

        /// <summary>
        /// Indicates whether showing the translations are enabled on opening the UDT dialog.
        /// </summary>
        /// <returns>A boolean of whether translation viewer is currently enabled.</returns>
        public bool ReadEnableTranslationViewer()
        {
            int translationViewer = 0;
            string subKey = this.ClientApplicationKey + DataLogRegistry.GlobalOptionsSubkey;

            try
            {
                using (RegistryKey translationViewerKey =
                    Registry.CurrentUser.OpenSubKey(subKey))
                {
                    if (translationViewerKey == null)
                    {
                        // A missing key means enabled, but a present key without the value
                        // converts null to 0 and gives false.
                        return true;
                    }

                    translationViewer = Convert.ToInt32(
                        translationViewerKey.GetValue(DataLogRegistry.EnableTranslationViewerEntry),
                        CultureInfo.InvariantCulture);
                }
            }
            catch (SecurityException securityException)
            {
                // A denied read is only traced, leaving the value at 0 so the result is false.
                Trace.WriteLine("Unable to open the key HKCU:" + subKey + "; " + securityException.Message);
            }

            // Any non-zero number counts as enabled.
            return translationViewer == 0 ? false : true;
        }

        /// <summary>
        /// Gets the registry flag setting for UseMockDatabase
        /// </summary>
        /// <returns>set to true if using a mock database for testing</returns>
        public bool ReadUseMockDatabase()
        {
            bool mockDatabase = false;
            string subKey = this.ClientApplicationKey + DataLogRegistry.DatalogSubkey;

            try
            {
                using (RegistryKey mockDatabaseKey =
                    Registry.CurrentUser.OpenSubKey(subKey))
                {
                    if (mockDatabaseKey == null)
                    {
                        // A missing key means false; a present key without the value also converts
                        // null to false.
                        mockDatabase = false;
                    }
                    else
                    {
                        mockDatabase = Convert.ToBoolean(
                            mockDatabaseKey.GetValue(DataLogRegistry.UseMockDatabase),
                            CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (SecurityException securityException)
            {
                // A denied read is traced and the default false is returned.
                Trace.WriteLine("Unable to open the key HKCU: " + subKey + "; " + securityException.Message);
            }

            return mockDatabase;
        }
        #endregion
    }
}
