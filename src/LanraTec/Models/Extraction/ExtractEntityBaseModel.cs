namespace LanraTec.Models.Extraction
{
    using System;

    /// <summary>
    /// Base of the record models that an extraction query materialises from a practice database.
    /// </summary>
    public abstract class ExtractEntityBaseModel
    {
    }
}
