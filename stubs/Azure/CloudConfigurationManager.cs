// Stand-in for Microsoft.Azure.CloudConfigurationManager from the NuGet package
// Microsoft.WindowsAzure.ConfigurationManager, which the package registry here does not serve.
// Only GetSetting is provided, and it reads the application's appSettings, which is where the
// package itself looks when the code does not run inside an Azure cloud service role.
using System.Configuration;

namespace Microsoft.Azure
{
    /// <summary>
    /// Reads settings from the application configuration file.
    /// </summary>
    public static class CloudConfigurationManager
    {
        /// <summary>
        /// Returns the appSettings value of the given key, or null when the key is absent.
        /// </summary>
        public static string GetSetting(string name)
        {
            return ConfigurationManager.AppSettings[name];
        }
    }
}
