namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A GP action offered in response to an alert.
    /// </summary>
    public class ActionModel
    {
        public int ID                            { get; set; }
        public string Action                     { get; set; }
        public bool? Default                     { get; set; }
        public bool? IncorrectRecipient          { get; set; }
    }
}
