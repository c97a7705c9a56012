namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A post code shown as code and suburb.
    /// </summary>
    public class PostCodeNameModel
    {
        public string Name                        { get; set; }
    }
}
