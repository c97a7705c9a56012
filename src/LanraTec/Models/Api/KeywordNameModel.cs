namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A keyword in a list of names.
    /// </summary>
    public class KeywordNameModel
    {
        public int    ID                          { get; set; }
        public string Name                        { get; set; }
    }
}
