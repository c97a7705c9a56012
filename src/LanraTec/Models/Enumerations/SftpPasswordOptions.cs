namespace LanraTec.Models.Enumerations
{
    using System;

    /// <summary>
    /// A practice's SFTP password status; other values come straight from the stored integer.
    /// </summary>
    public enum SftpPasswordOptions
    {
        None                        = 0,
    }
}
