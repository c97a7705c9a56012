/*
 * Registers AutoMapper maps that turn data-layer entities into the API's model classes. Most maps
 * rename key columns (ID, GCPHNID, ADGUID and others) onto model properties, HTML-decode stored
 * text, and ignore model members that callers fill in after mapping. The medication alert maps are
 * linked: mapping a MedicationAlert to an AlertModel also builds its Chart from the same alert
 * through the ChartModel map. That map parses pipe-delimited chart parameters and data points in a
 * BeforeMap hook. AutoMapper reads every map when this profile is added to a mapper configuration,
 * so the order of the CreateMap calls below does not matter.
 */
using AutoMapper;
using LanraTec.Data.Api.Entities;
using LanraTec.Data.Api.Entities.ReferenceData;
using LanraTec.Models.Api;
using LanraTec.Models.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using AlertRule = LanraTec.Data.Api.Entities.AlertRule;
using AlertMedication = LanraTec.Data.Api.Entities.AlertMedication;
using AlertMedicationRuleFilter = LanraTec.Data.Api.Entities.AlertMedicationRuleFilter;
using AlertPathology = LanraTec.Data.Api.Entities.AlertPathology;
using Config = LanraTec.Data.Api.Entities.Config;
using Report = LanraTec.Data.Api.Entities.Report;
using ReportMedication = LanraTec.Data.Api.Entities.ReportMedication;
using ReportPathology = LanraTec.Data.Api.Entities.ReportPathology;
using ReportPriority = LanraTec.Data.Api.Entities.ReportPriority;
using Template = LanraTec.Data.Api.Entities.Template;
using ExtractionTable = LanraTec.Models.Enumerations.ExtractionTable;

namespace LanraTec.Data.Api {
    /// <summary>
    /// All maps are declared in the constructor, so they exist as soon as AutoMapper creates the
    /// profile; members not named in a ForMember call are matched by identical property names.
    /// </summary>
    public class ApiProfile : Profile {
        #region Constructor and Destructor

        /// <summary>
        /// Default Constructor, initializes the class
        /// </summary>
        public ApiProfile() {
            // Rule names are stored HTML-encoded, so "&amp;" in RuleName reaches the model as "&".
            // GPID and PracticeToken are ignored and stay at their defaults, so the caller must
            // set them. Marking them ignored also keeps configuration validation from reporting
            // them as unmapped.
            CreateMap<AlertExclusion, UserAlertOptOutModel>().ForMember(dest => dest.Name, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.RuleName)))
                                                             .ForMember(dest => dest.OptOut, opt => opt.MapFrom(source => source.AlertStatus))
                                                             .ForMember(dest => dest.Rule, opt => opt.MapFrom(source => source.AlertID))
                                                             .ForMember(dest => dest.GPID, opt => opt.Ignore())
                                                             .ForMember(dest => dest.PracticeToken, opt => opt.Ignore());

            // Content is ignored and left at its default, so whoever returns the dashboard must
            // load it separately. Only the key and display name are renamed.
            CreateMap<Dashboard, DashboardModel>().ForMember(dest => dest.Content, opt => opt.Ignore())
                                                  .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.DashboardID))
                                                  .ForMember(dest => dest.Name, opt => opt.MapFrom(source => source.DashboardName));

            // Only IsDefault needs renaming; every other ActionModel member is matched by name.
            CreateMap<GPAction, ActionModel>().ForMember(dest => dest.Default, opt => opt.MapFrom(source => source.IsDefault));

            // Chart is mapped from the whole alert, so AutoMapper applies the MedicationAlert to
            // ChartModel map below. Ok is true only when the raw, undecoded AlertMessage is
            // exactly "OK". The comparison is case-sensitive and untrimmed, so "ok" or "OK " gives
            // false.
            CreateMap<MedicationAlert, AlertModel>().ForMember(dest => dest.Chart, opt => opt.MapFrom(source => source))
                                                    .ForMember(dest => dest.Log, opt => opt.MapFrom(source => source.LogID))
                                                    .ForMember(dest => dest.Message, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.AlertMessage)))
                                                    .ForMember(dest => dest.Ok, opt => opt.MapFrom(source => source.AlertMessage == "OK"))
                                                    .ForMember(dest => dest.Recommendation, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.AlertRecommendation)));

            // Every ChartModel member is ignored, so AutoMapper writes nothing over the values the
            // BeforeMap hook sets. The whole chart comes from parsing ParametersString and
            // ChartData.
            CreateMap<MedicationAlert, ChartModel>().ForMember(dest => dest.Data, opt => opt.Ignore())
                                                    .ForMember(dest => dest.Columns, opt => opt.Ignore())
                                                    .ForMember(dest => dest.Name, opt => opt.Ignore())
                                                    .ForMember(dest => dest.NormalRange, opt => opt.Ignore())
                                                    .ForMember(dest => dest.PatientIdPlaceholder, opt => opt.Ignore())
                                                    .ForMember(dest => dest.Type, opt => opt.Ignore())
                                                    .ForMember(dest => dest.XAxis, opt => opt.Ignore())
                                                    .ForMember(dest => dest.YAxis, opt => opt.Ignore())
                                                    .BeforeMap((MedicationAlert source, ChartModel destination) => {
                                                        // Initialise the destination
                                                        destination.Columns = 0;
                                                        // These defaults are what the caller receives
                                                        // whenever parsing stops early. Data is always a
                                                        // non-null list, strings are empty rather than null,
                                                        // and NormalRange is 0 rather than null.
                                                        destination.Data = new List<ChartDataModel>();
                                                        destination.Name = string.Empty;
                                                        destination.NormalRange = new decimal?(0m);
                                                        destination.PatientIdPlaceholder = string.Empty;
                                                        destination.Type = string.Empty;
                                                        destination.XAxis = string.Empty;
                                                        destination.YAxis = string.Empty;

                                                        // A null or empty parameter string leaves the chart
                                                        // at its defaults, and the alert still maps.
                                                        if (string.IsNullOrEmpty(source.ParametersString)) {
                                                            return;
                                                        }

                                                        String[] NodeSplit = source.ParametersString.Split('|');

                                                        // The parameter string must split into exactly seven
                                                        // fields. Any other count, including one caused by a
                                                        // stray '|' in a value, leaves every default in
                                                        // place and skips ChartData entirely.
                                                        if (NodeSplit.Length != 7) {
                                                            return;
                                                        }

                                                        // Add the chart data to the destination
                                                        destination.Columns = int.Parse(NodeSplit[2]);
                                                        // Field positions are fixed: 0 Type, 1 Name, 2
                                                        // Columns, 3 PatientIdPlaceholder, 4 XAxis, 5 YAxis,
                                                        // 6 NormalRange. For "T|N|3|P|X|Y|5.5", Columns
                                                        // becomes 3 and NormalRange 5.5. The numeric fields
                                                        // use the current culture, and a non-numeric value
                                                        // throws out of the mapping rather than falling back
                                                        // to defaults. If field 6 fails, Columns and Name
                                                        // have already been assigned.
                                                        destination.Name = NodeSplit[1];
                                                        // Field 6 is parsed as a plain decimal, so the
                                                        // model's nullable NormalRange is never null once
                                                        // seven fields are present.
                                                        destination.NormalRange = decimal.Parse(NodeSplit[6]);
                                                        destination.PatientIdPlaceholder = NodeSplit[3];
                                                        destination.Type = NodeSplit[0];
                                                        destination.XAxis = NodeSplit[4];
                                                        destination.YAxis = NodeSplit[5];

                                                        // If we have data available
                                                        if (string.IsNullOrEmpty(source.ChartData) == false) {
                                                            // Split the string into its individual components
                                                            String[] DataSplit = source.ChartData.Split('|');

                                                            // Initialise a list to hold our chart data
                                                            List<ChartDataModel> Data = new List<ChartDataModel>();

                                                            // Loop through the data
                                                            for (Int32 i = 0; i < DataSplit.Length; i += 2) {
                                                                // ChartData alternates date and value, so the loop
                                                                // steps by two. For "d1|v1|d2|v2" the steps are i =
                                                                // 0 and i = 2, giving two points. An odd number of
                                                                // fields makes DataSplit[i + 1] run past the array
                                                                // on the last step and throw. Dates and values are
                                                                // parsed with the current culture.
                                                                Data.Add(new ChartDataModel {
                                                                    Date = DateTime.Parse(DataSplit[i]),
                                                                    Value = decimal.Parse(DataSplit[i + 1])
                                                                });
                                                            }

                                                            // Add the data to the destination
                                                            destination.Data.AddRange(Data.OrderBy(point => point.Date));
                                                        }
                                                    });

            // Dashboards, FullName and Practices are ignored, so they are empty or default after
            // mapping and must be filled by the code that assembles the network model. The
            // directory GUID column ADGUID becomes GraphID.
            CreateMap<Phn, PhnModel>().ForMember(dest => dest.Dashboards, opt => opt.Ignore())
                                      .ForMember(dest => dest.GraphID, opt => opt.MapFrom(source => source.ADGUID))
                                      .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.ID))
                                      .ForMember(dest => dest.FullName, opt => opt.Ignore())
                                      .ForMember(dest => dest.Name, opt => opt.MapFrom(source => source.PHNName))
                                      .ForMember(dest => dest.Practices, opt => opt.Ignore());

            // The encrypted practice key is exposed as PracticeToken, while the numeric key goes
            // to Id. The PracticeGroupID, PostCodeID, PostCode and PracticeSoftwareID lines map
            // same-named members, which name matching would also do.
            CreateMap<PracticeInformation, PracticeModel>().ForMember(dest => dest.GraphId, opt => opt.MapFrom(source => source.ADGUID))
                                                           .ForMember(dest => dest.PracticeToken, opt => opt.MapFrom(source => source.EncryptedID))
                                                           .ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.PracticeID))
                                                           .ForMember(dest => dest.PHNId, opt => opt.MapFrom(source => source.PHNID))
                                                           .ForMember(dest => dest.Name, opt => opt.MapFrom(source => source.OrganisationName))
                                                           .ForMember(dest => dest.Package, opt => opt.MapFrom(source => source.PackageName))
                                                           .ForMember(dest => dest.PracticeGroupID, opt => opt.MapFrom(source => source.PracticeGroupID))
                                                           .ForMember(dest => dest.PostCodeID, opt => opt.MapFrom(source => source.PostCodeID))
                                                           .ForMember(dest => dest.PostCode, opt => opt.MapFrom(source => source.PostCode))
                                                           .ForMember(dest => dest.PracticeSoftwareID, opt => opt.MapFrom(source => source.PracticeSoftwareID));

            // Description and ReportText are HTML-decoded, but Title is copied as stored. Content,
            // Colour and ReportKeywords are ignored and left for the caller to supply.
            CreateMap<Report, ReportModel>().ForMember(dest => dest.Content, opt => opt.Ignore())
                                            .ForMember(dest => dest.Description, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.ReportDescription)))
                                            .ForMember(dest => dest.ReportText, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.ReportText)))                                            
                                            .ForMember(dest => dest.Colour, opt => opt.Ignore())
                                            .ForMember(dest => dest.ID, opt => opt.MapFrom(source => source.ReportID))
                                            .ForMember(dest => dest.Title, opt => opt.MapFrom(source => source.ReportTitle))
                                            .ForMember(dest => dest.ReportKeywords, opt => opt.Ignore());

            // Both values are read through the Keyword and Report navigation properties and then
            // HTML-decoded. Those related entities must be loaded on each ReportKeyword for these
            // members to get values.
            CreateMap<ReportKeyword, ReportKeywordModel>().ForMember(dest => dest.Keyword, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.Keyword.Name)))
                                                          .ForMember(dest => dest.Title, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.Report.ReportTitle)));

            // ReportStatus becomes the OptOut flag and ReportID the Report member. The title is
            // not HTML-decoded here, unlike the keyword map above. User is ignored and must be set
            // by the caller.
            CreateMap<ReportExclusion, UserReportOptOutModel>().ForMember(dest => dest.Title, opt => opt.MapFrom(source => source.ReportTitle))
                                                               .ForMember(dest => dest.OptOut, opt => opt.MapFrom(source => source.ReportStatus))
                                                               .ForMember(dest => dest.Report, opt => opt.MapFrom(source => source.ReportID))
                                                               .ForMember(dest => dest.User, opt => opt.Ignore());

            // Only the key is renamed; the remaining priority members map by name.
            CreateMap<ReportPriority, ReportPriorityModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.ID));

            // The rule name, message and recommendation are stored HTML-encoded and decoded here.
            // The key moves from ID to Id.
            CreateMap<AlertRule, AlertRuleModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.ID))
                                                  .ForMember(dest => dest.RuleName, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.RuleName)))
                                                  .ForMember(dest => dest.AlertMessage, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.AlertMessage)))
                                                  .ForMember(dest => dest.AlertRecommendation, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.AlertRecommendation)));
            // Reference-data entities differ in their key column. Some expose GCPHNID and others
            // ID, and each map copies whichever one the entity has into the model's Id.
            CreateMap<AlertRuleName, AlertRuleNameModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            CreateMap<RuleClass, RuleClassModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            CreateMap<RuleFilter, RuleFilterModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.ID));
            CreateMap<RuleDataType, RuleDataTypeModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));

            // The explicit ID mapping copies a same-named member, so this map and the practice
            // group map behave as name matching alone would.
            CreateMap<Entities.PracticeSoftware, PracticeSoftwareModel>().ForMember(dest => dest.ID, opt => opt.MapFrom(source => source.ID));
            CreateMap<PracticeGroup, PracticeGroupModel>().ForMember(dest => dest.ID, opt => opt.MapFrom(source => source.ID));
            // The filter value is converted to a string with ToString before it is assigned. The
            // key comes from GCPHNID.
            CreateMap<AlertMedication, AlertMedicationModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID))
                                                              .ForMember(dest => dest.MedicationRuleFilterAsString, opt => opt.MapFrom(source => source.MedicationRuleFilterAsString.ToString()));
            CreateMap<AlertMedicationRuleFilter, AlertMedicationRuleFilterModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            CreateMap<Config, ConfigModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            // Besides the key, the free-text Details column is surfaced as the model's Feedback
            // member.
            CreateMap<Feedback, FeedbackModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID))
                                                .ForMember(dest => dest.Feedback, opt => opt.MapFrom(source => source.Details));
            CreateMap<JobTitleName, JobTitleNameModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            CreateMap<LOINCCode, LoincCodeModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.ID));
            CreateMap<AlertDiagnoses, AlertDiagnosesModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            CreateMap<AlertPathology, AlertPathologyModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            CreateMap<AlertPathologyClassification, AlertPathologyClassificationModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            CreateMap<ReportDiagnosis, ReportDiagnosisModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            CreateMap<ReportMedication, ReportMedicationModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            CreateMap<ReportPathology, ReportPathologyModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            CreateMap<LoincClassification, LoincClassificationModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.ID));
            CreateMap<ReportDiagnosisClassification, ReportDiagnosisClassificationModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            CreateMap<ReportDrugClassification, ReportDrugClassificationModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            CreateMap<ReportName, ReportNameModel>().ForMember(dest => dest.Id, opt => opt.MapFrom(source => source.GCPHNID));
            // The numeric TableID and QueryType columns are cast to enums. A cast performs no
            // range check, so a number with no matching member still maps as an undefined enum
            // value instead of failing.
            CreateMap<SQLQuery, SQLQueryModel>().ForMember(dest => dest.TableID, opt => opt.MapFrom(source => (ExtractionTable)source.TableID))
                                                .ForMember(dest => dest.QueryType, opt => opt.MapFrom(source => (QueryType)source.QueryType));
            // The remaining maps here rely on name matching alone. Any model member without a
            // same-named source member keeps its default value.
            CreateMap<AuditPracticeExtractionPayload, AuditPracticeExtractionPayloadModel>();
            CreateMap<ACGInputFile1Data, ACGInputFile1DataModel>();
            CreateMap<ACGInputFile2Data, ACGInputFile2DataModel>();
            CreateMap<ACGInputFile3Data, ACGInputFile3DataModel>();
            CreateMap<ACGPatientTempData, ACGPatientTempDataModel>();

            // All three ForMember calls map same-named members, so the result equals plain name
            // matching.
            CreateMap<ReportType, ReportTypeModel>().ForMember(dest => dest.ID, opt => opt.MapFrom(source => source.ID))
                                                    .ForMember(dest => dest.Type, opt => opt.MapFrom(source => source.Type))
                                                    .ForMember(dest => dest.Description, opt => opt.MapFrom(source => source.Description));
            
            // Added for management of Templates
            CreateMap<Template, TemplateModel>().ForMember(dest => dest.Description, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.Description)))
                                                .ForMember(dest => dest.Title, opt => opt.MapFrom(source => source.Title))
                                                .ForMember(dest => dest.Version, opt => opt.MapFrom(source => source.Version))
                                                .ForMember(dest => dest.TemplateKeywords, opt => opt.Ignore())
                                                .ForMember(dest => dest.UploadFile, opt => opt.Ignore());

            // Only Description is HTML-decoded. IsDeleted is copied unchanged, so deleted template
            // types still map and filtering is left to the caller.
            CreateMap<TemplateType, TemplateTypeModel>().ForMember(dest => dest.Description, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.Description))) 
                                                        .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(source => source.IsDeleted));  
            // Like the report keyword map, this reads through the Keyword and Template navigation
            // properties and HTML-decodes both names. The related entities must be loaded for
            // these members to get values.
            CreateMap<TemplateKeyword, TemplateKeywordModel>().ForMember(dest => dest.Keyword, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.Keyword.Name)))
                                                              .ForMember(dest => dest.Template, opt => opt.MapFrom(source => HttpUtility.HtmlDecode(source.Template.Title)));

            // Name joins code and suburb with one space, so Code "1234" and Suburb "Sample" give
            // "1234 Sample". String concatenation treats a null suburb as empty, which yields
            // "1234 ".
            CreateMap<PostCode, PostCodeNameModel>().ForMember(dest => dest.Name, opt => opt.MapFrom(source => source.Code + " " + source.Suburb)); 
        }
        #endregion
    }
}
