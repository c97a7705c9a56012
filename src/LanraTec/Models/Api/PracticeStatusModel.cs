namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A practice's status, as the procedure returns it.
    /// </summary>
    public class PracticeStatusModel
    {
    }
}
