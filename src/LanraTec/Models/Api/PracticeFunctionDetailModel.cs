namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A web-job run recorded for a practice, as the procedure returns it.
    /// </summary>
    public class PracticeFunctionDetailModel
    {
    }
}
