/*
 * Reads and writes template type and keyword rows for the API, with every method opening its own
 * Model context and disposing it before it returns, so calls can come in any order and share no
 * state. Updates load a row, copy fields from the incoming model, stamp UpdatedBy with "PSAPI" and
 * the local time, mark the entry Modified and save. Keyword reads project into model objects
 * inside the query, so no entity leaves the context. Delete-status methods set the IsDeleted flag
 * rather than removing the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using LanraTec.Data.PracticeSoftware;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Models.Api;

using AutoMapper;

namespace LanraTec.Data.Api
{
    public sealed partial class ApiContext : BaseDbContext
    {

        #region Template Types


        /// <summary>
        /// update template type
        /// </summary>
        public void UpdateTemplateType(TemplateTypeModel model, string name)
        {
            using (var context = new Model())
            {
                // AsNoTracking gives a detached copy; setting its state to Modified below attaches
                // it and marks every scalar property changed, so the whole row is written back,
                // including the created fields as they were loaded.
                var item = context.TemplateTypes.AsNoTracking().FirstOrDefault(x => x.ID == model.ID);

                // An unknown ID makes the method return without saving or reporting anything to
                // the caller.
                if (item != null)
                {
                    item.Type = model.Type;
                    item.Description = model.Description;

                    item.UpdatedBy = "PSAPI";
                    // DateTime.Now records the server's local time, not UTC.
                    item.UpdatedDate = DateTime.Now;
                    context.Entry(item).State = EntityState.Modified;
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// set the delete status of a template type
        /// </summary>
        public void ToggleTemplateTypeDeleteStatus(int id, bool active)
        {
            using (var context = new Model())
            {
                // This query is tracked, but forcing the state to Modified still writes every
                // column rather than only IsDeleted and the audit fields.
                var item = context.TemplateTypes.FirstOrDefault(x => x.ID == id);

                if (item != null)
                {
                    // The flag is stored as given, so passing true for active marks the template
                    // type deleted.
                    item.IsDeleted = active;
                    item.UpdatedBy = "PSAPI";
                    item.UpdatedDate = DateTime.Now;
                    context.Entry(item).State = EntityState.Modified;
                    context.SaveChanges();
                }
            }
        }
        #endregion

        #region Keywords

        /// <summary>
        ///  get a list of keywords
        /// </summary>
        public List<KeywordModel> GetKeywords(string search)
        {
            using (var context = new Model())
            {
                // Contains is a substring match, so a search of "card" returns both "cards" and
                // "discard"; IsDeleted is not filtered, so deleted keywords come back with their
                // flag set.
                IQueryable<KeywordModel> item = context.Keywords.Where(x => x.Name.Contains(search)).Select(x => new KeywordModel
                {
                    ID = x.ID,
                    Name = x.Name,
                    CreatedBy = x.CreatedBy,
                    CreatedDate = x.CreatedDate,
                    UpdatedBy = x.UpdatedBy,
                    UpdatedDate = x.UpdatedDate,
                    IsDeleted = x.IsDeleted
                });

                // ToList runs the query while the context is still open; returning the IQueryable
                // itself would fail once the using block disposes the context.
                return item.ToList();
            }
        }


        /// <summary>
        /// get a keyword by id
        /// </summary>
        public KeywordModel GetKeyword(int id)
        {
            ValidateParameter(id, "id", "Keyword");

            using (var context = new Model())
            {
                IQueryable<KeywordModel> item = context.Keywords.Where(x => x.ID == id).Select(x => new KeywordModel
                {
                    ID = x.ID,
                    Name = x.Name,
                    CreatedBy = x.CreatedBy,
                    CreatedDate = x.CreatedDate,
                    UpdatedBy = x.UpdatedBy,
                    UpdatedDate = x.UpdatedDate,
                    IsDeleted = x.IsDeleted
                });

                // First throws InvalidOperationException when no keyword has this id, unlike
                // GetKeywordByName, which returns null.
                return item.First();
            }
        }


        /// <summary>
        /// get a keyword by name
        /// </summary>
        /// <remarks>Added to cater for existing Keyword validation from api</remarks>
        public KeywordModel GetKeywordByName(string name)
        {
            ValidateParameter(name, "name", "Keyword");

            using (var context = new Model())
            {
                // Names are matched exactly; if several rows share a name, FirstOrDefault returns
                // one of them with no ordering applied.
                IQueryable<KeywordModel> item = context.Keywords.Where(x => x.Name == name).Select(x => new KeywordModel
                {
                    ID = x.ID,
                    Name = x.Name,
                    CreatedBy = x.CreatedBy,
                    CreatedDate = x.CreatedDate,
                    UpdatedBy = x.UpdatedBy,
                    UpdatedDate = x.UpdatedDate,
                    IsDeleted = x.IsDeleted
                });

                KeywordModel model = item.FirstOrDefault();
                // Both branches yield the same value, so the result is simply null when nothing
                // matched.
                return model != null ? model : null;
            }
        }


        /// <summary>
        /// get a keyword usage by id
        /// </summary>
        public KeywordUsageModel GetKeywordUsage(int id)
        {
            ValidateParameter(id, "id", "Keyword");

            using (var context = new Model())
            {
                // Selecting x.Report.ReportTitle makes EF join to the report for each link row,
                // giving one title per link, so a report linked twice appears twice.
                List<string> reports = context.ReportKeywords.Include("Reports").Where(x => x.KeywordID == id).Select(x => x.Report.ReportTitle).ToList();
                List<string> templates = context.TemplateKeywords.Include("Templates").Where(x => x.KeywordID == id).Select(x => x.Template.Title).ToList();

                // The name is read with First, so an id with no keyword row throws here even
                // though both usage lists would just be empty.
                return new KeywordUsageModel
                {
                    ID = id,
                    Name = context.Keywords.First(x => x.ID == id).Name,
                    ReportNames = reports,
                    TemplateNames = templates
                };
            }
        }

        /// <summary>
        /// create a new keyword
        /// </summary>
        public void CreateKeyword(KeywordModel model)
        {
            using (var context = new Model())
            {
                // Create returns a new instance that is not yet tracked; Add then tracks it as
                // Added, which the state assignment below keeps. The update audit fields are left
                // unset on creation.
                Keyword item = context.Keywords.Create();

                if (item != null)
                {
                    item.Name = model.Name;
                    item.CreatedBy = "PSAPI";
                    item.CreatedDate = DateTime.Now;
                    context.Keywords.Add(item);
                    context.Entry(item).State = EntityState.Added;
                    context.SaveChanges();
                }
            }
        }


        /// <summary>
        /// update a keyword
        /// </summary>
        public void UpdateKeyword(KeywordModel model)
        {
            using (var context = new Model())
            {
                // As in UpdateTemplateType, the detached copy is attached as Modified, so every
                // column is rewritten from the loaded values plus the new name.
                Keyword item = context.Keywords.AsNoTracking().FirstOrDefault(x => x.ID == model.ID);

                if (item != null)
                {
                    item.Name = model.Name;
                    item.UpdatedBy = "PSAPI";
                    item.UpdatedDate = DateTime.Now;
                    context.Entry(item).State = EntityState.Modified;
                    context.SaveChanges();
                }
            }
        }


        /// <summary>
        /// set the delete status of a keyword
        /// </summary>
        public void ToggleKeywordDeleteStatus(int id, bool active)
        {
            using (var context = new Model())
            {
                var item = context.Keywords.FirstOrDefault(x => x.ID == id);

                if (item != null)
                {
                    // Passing true for active marks the keyword deleted; the row itself stays in
                    // the table.
                    item.IsDeleted = active;
                    item.UpdatedBy = "PSAPI";
                    item.UpdatedDate = DateTime.Now;
                    context.Entry(item).State = EntityState.Modified;
                    context.SaveChanges();
                }
            }
        }

        #endregion
        #region Keyword Names


        /// <summary>
        ///  get a list of keyword names
        /// </summary>
        public List<KeywordNameModel> GetKeywordNames()
        {
            using (var context = new Model())
            {
                // Returns every keyword, deleted ones included, with only ID and Name filled in.
                IQueryable<KeywordNameModel> items = context.Keywords.Select(x => new KeywordNameModel
                {
                    ID = x.ID,
                    Name = x.Name,
                });

                return items.ToList();
            }
        }


        #endregion
    }
}
