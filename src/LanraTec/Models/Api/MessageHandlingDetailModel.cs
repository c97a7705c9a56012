namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A practice's message handling details, as the procedure returns them.
    /// </summary>
    public class MessageHandlingDetailModel
    {
    }
}
