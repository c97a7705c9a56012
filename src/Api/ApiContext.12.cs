/*
 * Template records and their keyword links are read and written through short-lived Model
 * contexts, with Azure blob storage holding uploaded template files. GetTemplate and the list
 * methods project rows into anonymous objects and map them to API models, treating a null or false
 * IsDeleted as active. CreateTemplate and UpdateTemplate copy editable fields from the incoming
 * model, stamp audit fields with the fixed user "PSAPI" and store the blob URL of any uploaded
 * file. Keyword links are added or soft-deleted through separate helper calls, each opening and
 * saving its own context, so they are not part of the template's own save.
 */
using AutoMapper;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Data.PracticeSoftware;
using LanraTec.Models.Api;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using Microsoft.Azure;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext : BaseDbContext
    {
        #region Get methods

        public TemplateModel GetTemplate(int id)
        {
            // ValidateParameter runs before any database work; if it lets the id through, First()
            // below still throws InvalidOperationException when no template has that id.
            ValidateParameter(id, "id", "Template");
            using (var model = new Model())
            {
                var item = model.Templates
                    .Where(x => x.ID == id)
                    .Select(x =>
                        new
                        {
                            ID = x.ID,
                            Title = x.Title,
                            Description = x.Description,
                            Version = x.Version,
                            CreatedBy = x.CreatedBy,
                            CreatedDate = x.CreatedDate,
                            TemplateTypeID = x.TemplateTypeID,
                            UpdatedBy = x.UpdatedBy,
                            UpdatedDate = x.UpdatedDate,
                            IsDeleted = x.IsDeleted,
                            Type = (x.TemplateType != null) ? x.TemplateType.Type : ""
                        }
                ).First();

                // Only active keyword links are loaded: a null IsDeleted counts as not deleted,
                // the same as false.
                var templateKeywords = model.TemplateKeywords.Where(x => item.ID == x.TemplateID && (!x.IsDeleted.HasValue || x.IsDeleted.Value == false)).ToList();


                return
                       new TemplateModel
                       {
                           ID = item.ID,
                           Description = item.Description,
                           Type = item.Type,
                           Title = item.Title,
                           Version = item.Version,
                           CreatedBy = item.CreatedBy,
                           CreatedDate = item.CreatedDate,
                           TemplateTypeID = item.TemplateTypeID,
                           UpdatedBy = item.UpdatedBy,
                           UpdatedDate = item.UpdatedDate,
                           IsDeleted = item.IsDeleted,
                           TemplateKeywords = global::AutoMapper.Mapper.Map<List<TemplateKeywordModel>>(templateKeywords)
                       };

            }
        }

        #endregion

        #region Templates
        public void CreateTemplate(TemplateModel model)
        {
            using (var entities = new Model())
            {
                var entity = entities.Templates.Create();
                if (entity != null)
                {
                    entity.Title = model.Title;
                    entity.Description = model.Description;
                    entity.TemplateTypeID = model.TemplateTypeID;


                    // A new template always starts at version 1; UpdateTemplate raises it only
                    // when a new file is uploaded.
                    entity.Version = 1;
                    entity.CreatedBy = "PSAPI";
                    entity.CreatedDate = DateTime.Now;

                    // The file is uploaded before the row is saved, so a failed save can leave an
                    // uploaded blob with no template pointing at it.
                    if (model.UploadFile != null && model.UploadFile.ContentLength > 0)
                    {
                        string blobUrl = UploadFileToBlobStorage(model.UploadFile.FileName, model.UploadFile);
                        entity.BlobURL = blobUrl;
                    }

                    entities.Templates.Add(entity);
                    entities.Entry(entity).State = EntityState.Added;
                    // Saving here, before the keyword loop, makes the saved template's ID
                    // available for the links created below.
                    entities.SaveChanges();

                    //we can now create the TemplateKeyword relationships
                    foreach (TemplateKeywordModel tk in model.TemplateKeywords)
                    {
                        // A negative ID marks a link that does not exist yet; links with zero or
                        // positive IDs are skipped. Each new link is saved in its own context by
                        // CreateTemplateKeyword.
                        if (tk.ID < 0)
                        {
                            tk.TemplateID = entity.ID;
                            tk.KeywordID = tk.KeywordID; 
                            CreateTemplateKeyword(tk);
                        }
                    }
                    
                }
            }
        }

        public void UpdateTemplate(TemplateModel model)
        {
            using (var entities = new Model())
            {
                var entity = (from x in entities.Templates.AsNoTracking()
                              where x.ID == model.ID
                              select x).FirstOrDefault();
                if (entity != null)
                {
                    entity.Title = model.Title;
                    entity.Description = model.Description;
                    entity.TemplateTypeID = model.TemplateTypeID;

                    //remove any TemplateKeywords
                    foreach (TemplateKeywordModel tk in model.TemplateKeywords)
                    {
                        // A link flagged as deleted is soft-deleted by its ID and skipped; it is
                        // never also created, even if its ID is negative.
                        if (tk.IsDeleted != null && tk.IsDeleted.Value == true)
                        {
                            ToggleTemplateKeywordDeleteStatus(tk.ID, (bool)tk.IsDeleted.Value);
                            continue;
                        }
                        if (tk.ID < 0)
                        {
                            tk.TemplateID = entity.ID;
                            CreateTemplateKeyword(tk);
                        }
                    }

                    if (model.UploadFile != null && model.UploadFile.ContentLength > 0)
                    {
                        // A new file raises the version by one, for example from 3 to 4, and
                        // replaces the stored blob URL. Without a file, Version and BlobURL keep
                        // their loaded values.
                        entity.Version += 1;
                        string blobUrl = UploadFileToBlobStorage(model.UploadFile.FileName, model.UploadFile);
                        entity.BlobURL = blobUrl;
                    }

                    entity.UpdatedBy = "PSAPI";
                    entity.UpdatedDate = DateTime.Now;

                    entities.Entry(entity).State = EntityState.Modified;
                    entities.SaveChanges();


                    
                }
            }
        }

        /// <summary>
        /// Sets IsDeleted to the given flag, so passing true hides the template from
        /// GetTemplateTitles and passing false restores it. An unknown id does nothing.
        /// </summary>
        public void ToggleTemplateDeleteStatus(int id, bool active)
        {
            using (var entities = new Model())
            {
                var entity = (from x in entities.Templates where x.ID == id select x).FirstOrDefault();
                if (entity != null)
                {
                    entity.IsDeleted = active;
                    entity.UpdatedBy = "PSAPI";
                    entity.UpdatedDate = DateTime.Now;

                    entities.Entry(entity).State = EntityState.Modified;
                    entities.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Returns ID and Title of every template whose IsDeleted is null or false.
        /// </summary>
        public List<TemplateTitleModel> GetTemplateTitles()
        {
            using (var context = new Model())
            {
                var list = context.Templates
                    .Where(x => x.IsDeleted == null || x.IsDeleted == false)
                    .Select(x => new
                    {
                        ID = x.ID,
                        Title = x.Title
                    } ).ToList();

                return global::AutoMapper.Mapper.Map<List<TemplateTitleModel>>(list);
            }
        }

        /// <summary>
        /// Returns every template type whose IsDeleted is null or false, with its Type, IsDeleted
        /// and Description.
        /// </summary>
        public List<TemplateTypeModel> GetTemplateTypeNames()
        {
            using (var context = new Model())
            {
                var list = context.TemplateTypes
                    .Where(x => x.IsDeleted == null || x.IsDeleted == false)
                    .Select(x => new
                    {
                        ID = x.ID,
                        Type = x.Type,
                        IsDeleted = x.IsDeleted,
                        Description = x.Description
                    }).ToList();

                return global::AutoMapper.Mapper.Map<List<TemplateTypeModel>>(list);
            }
        }



        #endregion

        #region private methods


        /// <summary>
        /// Builds the blob name from a fresh GUID and the given name, so repeated uploads of one
        /// file name never overwrite each other. The returned absolute URI is what callers store in
        /// BlobURL.
        /// </summary>
        private string UploadFileToBlobStorage(string blockBlogName, HttpPostedFileBase file)
        {
            // Retrieve storage account from connection string.
            CloudStorageAccount storageAccount = CloudStorageAccount.Parse(CloudConfigurationManager.GetSetting("StorageConnectionString"));

            // Create the blob client.
            CloudBlobClient blobClient = storageAccount.CreateCloudBlobClient();

            // The container name and the storage connection string both come from configuration,
            // so a missing setting fails here on every upload.
            var templateContainerName = CloudConfigurationManager.GetSetting("TemplateContainer");

            // Retrieve reference to a previously created container.
            CloudBlobContainer container = blobClient.GetContainerReference(templateContainerName);

            // Create the container if it does not exist.
            container.CreateIfNotExists();

            // Enable public access to blob.
            container.SetPermissions(
                new BlobContainerPermissions
                {
                    PublicAccess = BlobContainerPublicAccessType.Blob
                });

            // Retrieve reference to a blob under a name unique to this upload
            CloudBlockBlob blockBlob = container.GetBlockBlobReference(Guid.NewGuid().ToString("N") + "-" + blockBlogName);

            // The stream is read from its current position, so the posted file's InputStream must
            // not already have been read to its end.
            blockBlob.UploadFromStream(file.InputStream);

            return blockBlob.Uri.AbsoluteUri;
        }

        /// <summary>
        /// Adds one template-keyword link in its own context and saves it at once; callers must set
        /// TemplateID and KeywordID on the model first.
        /// </summary>
        private void CreateTemplateKeyword(TemplateKeywordModel model)
        {
            using (var entities = new Model())
            {
                var entity = entities.TemplateKeywords.Create();
                if (entity != null)
                {
                    entity.TemplateID = model.TemplateID;
                    entity.KeywordID = model.KeywordID;
                    entity.CreatedBy = "PSAPI";
                    entity.CreatedDate = DateTime.Now;

                    entities.TemplateKeywords.Add(entity);
                    entities.Entry(entity).State = EntityState.Added;
                    entities.SaveChanges();

                }
            }
        }

        /// <summary>
        /// Soft-deletes or restores one template-keyword link by setting IsDeleted to the given
        /// flag. An unknown id does nothing.
        /// </summary>
        public void ToggleTemplateKeywordDeleteStatus(int id, bool active)
        {
            using (var entities = new Model())
            {
                var entity = (from x in entities.TemplateKeywords where x.ID == id select x).FirstOrDefault();
                if (entity != null)
                {
                    entity.IsDeleted = active;
                    entity.UpdatedBy = "PSAPI";
                    entity.UpdatedDate = DateTime.Now;

                    entities.Entry(entity).State = EntityState.Modified;
                    entities.SaveChanges();
                }
            }
        }

        #endregion

        #region Template Types

        /// <summary>
        /// Matches template types whose Type contains the search text, which becomes a SQL LIKE
        /// test. Unlike the other lists, deleted types are included.
        /// </summary>
        public List<TemplateTypeModel> GetTemplateTypes(string search)
        {
            using (var context = new Model())
            {

                var list = context.TemplateTypes
                    .Where(x => x.Type.Contains(search))
                    .Select(x => x).ToList();

                return global::AutoMapper.Mapper.Map<List<TemplateTypeModel>>(list);
            }
        }

        public TemplateTypeModel GetTemplateType(int id)
        {
            // As in GetTemplate, First() throws InvalidOperationException when no template type
            // has this id.
            ValidateParameter(id, "id", "TemplateType");
            using (var context = new Model())
            {
                var item =
                context.TemplateTypes
                .Where(x => x.ID == id)
                .Select(x =>
                    new
                    {
                        ID = x.ID,
                        CreatedBy = x.CreatedBy,
                        CreatedDate = x.CreatedDate,
                        UpdatedBy = x.UpdatedBy,
                        UpdatedDate = x.UpdatedDate,
                        IsDeleted = x.IsDeleted,
                        Type = x.Type,
                        Description = x.Description
                    }
                ).First();

                return
                    global::AutoMapper.Mapper.Map<TemplateTypeModel>(item);

            }

        }

        /// <summary>
        /// Only Type and Description are copied from the model; the audit fields are set here and
        /// the ID comes from the database on save.
        /// </summary>
        public void CreateTemplateType(TemplateTypeModel model, string name)
        {
            using (var entities = new Model())
            {
                var entity = entities.TemplateTypes.Create();
                if (entity != null)
                {
                    entity.Type = model.Type;
                    entity.Description = model.Description;


                    entity.CreatedBy = "PSAPI";
                    entity.CreatedDate = DateTime.Now;

                    entities.TemplateTypes.Add(entity);
                    entities.Entry(entity).State = EntityState.Added;
                    entities.SaveChanges();
                }
            }
        }
        #endregion
    }
}
