/*
 * Groups the service's own name, Version, machine and session with the practice software version,
 * the SQL server, database and user, the Windows user and version, and two .NET version strings,
 * all settable with no logic.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// What the extraction service reports about itself and the machine it runs on.
    /// </summary>
    public class ServiceDetailModel
    {
        public string  Service                     { get; set; }
        /// <summary>
        /// A System.Version, like WindowsVersion, while the two .NET versions below are plain
        /// strings.
        /// </summary>
        public Version Version                     { get; set; }
        public string  MachineName                 { get; set; }
        public string  Session                     { get; set; }
        public string  PracticeSoftwareVersion     { get; set; }
        public string  SqlServer                   { get; set; }
        public string  SqlDatabase                 { get; set; }
        public string  SqlUser                     { get; set; }
        public string  WindowsUser                 { get; set; }
        public Version WindowsVersion              { get; set; }
        public string  DotNetCoreVersion           { get; set; }
        public string  DotNetFrameworkVersion      { get; set; }
    }
}
