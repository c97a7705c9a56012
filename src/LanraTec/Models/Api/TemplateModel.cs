/*
 * Carries one template between the web API and the data layer, binding an uploaded file through
 * System.Web's HttpPostedFileBase next to the template's fields and keyword list.
 */
namespace LanraTec.Models.Api
{
    using System;
    using System.Collections.Generic;
    using System.Web;

    /// <summary>
    /// A template with its keywords and, when uploading, its file.
    /// </summary>
    public class TemplateModel
    {
        public int                        ID                          { get; set; }
        public string                     Title                       { get; set; }
        public string                     Description                 { get; set; }
        /// <summary>
        /// The type is carried twice, as the number in TemplateTypeID and as the text in Type, and
        /// the two are set independently.
        /// </summary>
        public int                        TemplateTypeID              { get; set; }
        public string                     Type                        { get; set; }
        public int                        Version                     { get; set; }
        public HttpPostedFileBase         UploadFile                  { get; set; }
        public List<TemplateKeywordModel> TemplateKeywords            { get; set; }
        public string                     CreatedBy                   { get; set; }
        /// <summary>
        /// CreatedDate is not nullable, so a model whose CreatedDate was never set carries
        /// DateTime.MinValue, while UpdatedDate stays null until set.
        /// </summary>
        public DateTime                   CreatedDate                 { get; set; }
        public string                     UpdatedBy                   { get; set; }
        public DateTime?                  UpdatedDate                 { get; set; }
        /// <summary>
        /// Nullable, so null (not given) can be told apart from an explicit false.
        /// </summary>
        public bool?                      IsDeleted                   { get; set; }
    }
}
