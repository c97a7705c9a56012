namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A job title in a list of names.
    /// </summary>
    public class JobTitleNameModel
    {
        public int Id                          { get; set; }
        public string JobTitleDescription      { get; set; }
    }
}
