namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A row of [AUDIT].[GetPracticeExtractionDetails] or its by-PHN variant; the code reads no
    /// member of it.
    /// </summary>
    public class ExtractPracticeExtractionDetailModel
    {
    }
}
