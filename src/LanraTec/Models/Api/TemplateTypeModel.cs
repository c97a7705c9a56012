/*
 * Describes one template type by number, name and description.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A template type.
    /// </summary>
    public class TemplateTypeModel
    {
        public int    ID                          { get; set; }
        public string Type                        { get; set; }
        public string Description                 { get; set; }
        /// <summary>
        /// Nullable, so an unset flag reads as null rather than false.
        /// </summary>
        public bool?  IsDeleted                   { get; set; }
    }
}
