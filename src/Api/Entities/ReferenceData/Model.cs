/*
 * Maps eighty database tables onto Entity Framework 6 entity types through a single DbContext
 * subclass. The constructor names the connection and turns off database initialization, so EF
 * never creates or alters the schema, and the database must already match these mappings.
 * DbContext assigns the DbSet properties when an instance is constructed. The first time any
 * instance needs the model, EF calls OnModelCreating, caches the result for the type and reuses it
 * for every later instance. OnModelCreating maps strings to non-Unicode, fixed-length or precise
 * decimal columns and sets up one-to-many relationships, turning off cascade delete on each
 * required one, so child rows have to be deleted before their parents.
 */
namespace LanraTec.Data.Api.Entities.ReferenceData
{
    using System;
    using System.Data.Entity;
    using System.ComponentModel.DataAnnotations.Schema;

    /// <summary>
    /// Each instance has its own change tracker and is a separate unit of work. The only state
    /// shared across instances is what EF caches per type: the built model and the initializer
    /// setting made in the constructor. Because the context is built from a name rather than a
    /// supplied connection, it owns the connection it opens, so instances should be disposed after
    /// use.
    /// </summary>
    public class Model : DbContext
    {
        /// <summary>
        /// The string is passed to DbContext as nameOrConnectionString. EF6 first looks for a
        /// connection string of that name in the application config file and, if none is found,
        /// treats the string as a database name by convention. Renaming the config entry without
        /// changing this string still compiles: the context then points at another database or
        /// fails on its first query.
        /// </summary>
        public Model()
            : base("APIContext")
        {
            // Passing null removes any initializer for this context type, so EF neither creates
            // the database nor checks the model against stored migration history on first use. The
            // setting is held app-domain-wide per type, so repeating it in every constructor has
            // the same effect as calling it once. Editing the mappings below therefore never
            // changes the database, and a mapping that disagrees with the real columns shows up
            // only as a query or SaveChanges error.
            Database.SetInitializer<Model>(null);
        }

        /// <summary>
        /// DbContext assigns a set to each of these public-setter properties during construction,
        /// so they are non-null on a new instance without any code here. Because they are virtual
        /// they can be overridden, for example by a test double. A query over a set is translated
        /// to SQL against its mapped table and runs when it is enumerated or materialized.
        /// </summary>
        public virtual DbSet<ACGCondition> ACGConditions { get; set; }
        public virtual DbSet<ActionCode> ActionCodes { get; set; }
        public virtual DbSet<ActiveCode> ActiveCodes { get; set; }
        public virtual DbSet<AlcoholCode> AlcoholCodes { get; set; }
        public virtual DbSet<AlertDiagnosi> AlertDiagnosis { get; set; }
        public virtual DbSet<AlertGPAction> AlertGPActions { get; set; }
        public virtual DbSet<AlertMedication> AlertMedications { get; set; }
        public virtual DbSet<AlertMedicationRuleFilter> AlertMedicationRuleFilters { get; set; }
        public virtual DbSet<AlertPathology> AlertPathologies { get; set; }
        public virtual DbSet<AlertRule> AlertRules { get; set; }
        public virtual DbSet<AlertRuleFilter> AlertRuleFilters { get; set; }
        public virtual DbSet<AllergyRecordedCode> AllergyRecordedCodes { get; set; }
        public virtual DbSet<AllergySeverity> AllergySeverities { get; set; }
        public virtual DbSet<AllergyType> AllergyTypes { get; set; }
        public virtual DbSet<AppointmentCode> AppointmentCodes { get; set; }
        public virtual DbSet<ATCClassification> ATCClassifications { get; set; }
        public virtual DbSet<ATCCode> ATCCodes { get; set; }
        public virtual DbSet<BPMedication> BPMedications { get; set; }
        public virtual DbSet<Chart> Charts { get; set; }
        public virtual DbSet<ChartType> ChartTypes { get; set; }
        public virtual DbSet<Component> Components { get; set; }
        public virtual DbSet<ComponentThirdPartySoftware> ComponentThirdPartySoftwares { get; set; }
        public virtual DbSet<Config> Configs { get; set; }
        public virtual DbSet<DrugStatu> DrugStatus { get; set; }
        public virtual DbSet<EDCClassification> EDCClassifications { get; set; }
        public virtual DbSet<EDCCode> EDCCodes { get; set; }
        public virtual DbSet<EDCImpact> EDCImpacts { get; set; }
        public virtual DbSet<eGFR> eGFRs { get; set; }
        public virtual DbSet<EthnicCode> EthnicCodes { get; set; }
        public virtual DbSet<ExtractionTable> ExtractionTables { get; set; }
        public virtual DbSet<FrequencyCode> FrequencyCodes { get; set; }
        public virtual DbSet<GenderCode> GenderCodes { get; set; }
        public virtual DbSet<HealthMeasure> HealthMeasures { get; set; }
        public virtual DbSet<HealthMeasureICPC> HealthMeasureICPCs { get; set; }
        public virtual DbSet<HealthMeasureTermsToIgnore> HealthMeasureTermsToIgnores { get; set; }
        public virtual DbSet<PopulationDocument> PopulationDocuments { get; set; }
        public virtual DbSet<PopulationOutbreak> PopulationOutbreaks { get; set; }
        public virtual DbSet<PopulationDocumentTerm> PopulationDocumentTerms { get; set; }
        public virtual DbSet<ICPCClassification> ICPCClassifications { get; set; }
        public virtual DbSet<ICPCCode> ICPCCodes { get; set; }
        public virtual DbSet<Immunisation> Immunisations { get; set; }
        public virtual DbSet<ImmunisationClassification> ImmunisationClassifications { get; set; }
        public virtual DbSet<Keyword> Keywords { get; set; }
        public virtual DbSet<LicenseDetail> LicenseDetails { get; set; }
        public virtual DbSet<LOINCClassification> LOINCClassifications { get; set; }
        public virtual DbSet<LOINCCode> LOINCCodes { get; set; }
        public virtual DbSet<LTCSydneyUniversity> LTCSydneyUniversities { get; set; }
        public virtual DbSet<MBSFee> MBSFees { get; set; }
        public virtual DbSet<MDMedication> MDMedications { get; set; }
        public virtual DbSet<Notation> Notations { get; set; }
        public virtual DbSet<PapCode> PapCodes { get; set; }
        public virtual DbSet<PatientStatu> PatientStatus { get; set; }
        public virtual DbSet<PostCode> PostCodes { get; set; }
        /// <summary>
        /// Each of these five sets holds rows that must point at an ExtractionTable.
        /// PracticeTableName rows may also point at another PracticeTableName as their parent. Both
        /// rules are configured in OnModelCreating.
        /// </summary>
        public virtual DbSet<PracticeTableColumnDetail> PracticeTableColumnDetails { get; set; }
        public virtual DbSet<PracticeTableDateFilterClause> PracticeTableDateFilterClauses { get; set; }
        public virtual DbSet<PracticeTableJoinStatement> PracticeTableJoinStatements { get; set; }
        public virtual DbSet<PracticeTableName> PracticeTableNames { get; set; }
        public virtual DbSet<PracticeTableWhereClause> PracticeTableWhereClauses { get; set; }
        public virtual DbSet<RecordStatu> RecordStatus { get; set; }
        /// <summary>
        /// Report takes part in more relationships than any other type here. Each Report must
        /// reference a ReportGroup, a ReportPriority and a ReportType, and it is the required
        /// parent of eight child sets: data, diagnoses, keywords, MBS items, medications,
        /// pathologies, table descriptions and table names.
        /// </summary>
        public virtual DbSet<Report> Reports { get; set; }
        public virtual DbSet<ReportAction> ReportActions { get; set; }
        public virtual DbSet<ReportData> ReportDatas { get; set; }
        public virtual DbSet<ReportDiagnosi> ReportDiagnosis { get; set; }
        public virtual DbSet<ReportGroup> ReportGroups { get; set; }
        public virtual DbSet<ReportKeyword> ReportKeywords { get; set; }
        public virtual DbSet<ReportMBSItem> ReportMBSItems { get; set; }
        public virtual DbSet<ReportMedication> ReportMedications { get; set; }
        public virtual DbSet<ReportPathology> ReportPathologies { get; set; }
        public virtual DbSet<ReportPriority> ReportPriorities { get; set; }
        public virtual DbSet<ReportTableDescription> ReportTableDescriptions { get; set; }
        public virtual DbSet<ReportTableName> ReportTableNames { get; set; }
        public virtual DbSet<ReportType> ReportTypes { get; set; }
        public virtual DbSet<RouteCode> RouteCodes { get; set; }
        public virtual DbSet<SmokerCode> SmokerCodes { get; set; }
        public virtual DbSet<StaffStatu> StaffStatus { get; set; }
        public virtual DbSet<Template> Templates { get; set; }
        public virtual DbSet<TemplateKeyword> TemplateKeywords { get; set; }
        public virtual DbSet<TemplateType> TemplateTypes { get; set; }
        public virtual DbSet<ThirdPartySoftware> ThirdPartySoftwares { get; set; }
        public virtual DbSet<WebJob> WebJobs { get; set; }

        /// <summary>
        /// EF calls this once per context type per app domain, when the first instance first needs
        /// the model, and caches the result for later instances, so nothing here may depend on
        /// instance state. Anything not configured here comes from EF conventions and any
        /// attributes on the entity classes. By convention, string properties left out of these
        /// calls map to Unicode columns, and required relationships left out get cascade delete.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // IsUnicode(false) maps a string property to a non-Unicode column, varchar rather than
            // nvarchar on SQL Server, and EF sends the matching parameters as non-Unicode, so
            // filters compare like types with the column. Characters outside the column's code
            // page cannot be stored faithfully and may come back changed. Every string property
            // configured in this method gets this setting.
            modelBuilder.Entity<ACGCondition>()
                .Property(e => e.ColumnName)
                .IsUnicode(false);

            modelBuilder.Entity<ACGCondition>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<ActionCode>()
                .Property(e => e.Status)
                .IsUnicode(false);

            // IsFixedLength makes the column char(n) rather than varchar(n), so stored values are
            // padded with trailing spaces up to the column length. If this column were char(3),
            // saving "A" would read back as "A  ", and code comparing it with "A" would have to
            // trim first. Every property marked IsFixedLength below is padded in the same way.
            modelBuilder.Entity<ActionCode>()
                .Property(e => e.MDAction)
                .IsFixedLength()
                .IsUnicode(false);

            // CreatedBy and UpdatedBy appear on many of the entities configured here and get the
            // same non-Unicode mapping. This context sets no values for them, so whatever fills
            // them does so outside this class.
            modelBuilder.Entity<ActionCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ActionCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ActiveCode>()
                .Property(e => e.Status)
                .IsUnicode(false);

            modelBuilder.Entity<ActiveCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ActiveCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AlcoholCode>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<AlcoholCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AlcoholCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AlertGPAction>()
                .Property(e => e.Action)
                .IsUnicode(false);

            modelBuilder.Entity<AlertGPAction>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AlertGPAction>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AlertMedicationRuleFilter>()
                .Property(e => e.FilterRuleDescription)
                .IsUnicode(false);

            // Makes AlertMedication a required dependent of AlertMedicationRuleFilter. Its foreign
            // key is non-nullable and EF infers the key property by naming convention, since no
            // HasForeignKey is given. With cascade off, a filter that still has medications cannot
            // be deleted: SaveChanges fails, either in EF's relationship checks for tracked rows
            // or at the database foreign key. AlertMedication is also required by AlertRule and
            // ATCCode, so each row needs all three parents to exist.
            modelBuilder.Entity<AlertMedicationRuleFilter>()
                .HasMany(e => e.AlertMedications)
                .WithRequired(e => e.AlertMedicationRuleFilter)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<AlertRule>()
                .Property(e => e.RuleName)
                .IsUnicode(false);

            modelBuilder.Entity<AlertRule>()
                .Property(e => e.StoredProc)
                .IsUnicode(false);

            modelBuilder.Entity<AlertRule>()
                .Property(e => e.AlertRecommendation)
                .IsUnicode(false);

            modelBuilder.Entity<AlertRule>()
                .Property(e => e.AlertMessage)
                .IsUnicode(false);

            modelBuilder.Entity<AlertRule>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AlertRule>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AlertRule>()
                .Property(e => e.StoredProcedureName)
                .IsUnicode(false);

            modelBuilder.Entity<AlertRule>()
                .Property(e => e.ShortName)
                .IsUnicode(false);

            modelBuilder.Entity<AlertRule>()
                .Property(e => e.MedicationSafetyNotificationMessage)
                .IsUnicode(false);

            // AlertRule is the required parent of three link sets: AlertDiagnosis (paired with
            // ICPCCode), AlertMedications (paired with ATCCode) and AlertPathologies (paired with
            // LOINCCode). None of these cascade, so a rule's rows in all three sets must be
            // removed before the rule itself. The same requirement blocks deleting an ICPCCode,
            // ATCCode or LOINCCode while any alert row still references it.
            modelBuilder.Entity<AlertRule>()
                .HasMany(e => e.AlertDiagnosis)
                .WithRequired(e => e.AlertRule)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<AlertRule>()
                .HasMany(e => e.AlertMedications)
                .WithRequired(e => e.AlertRule)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<AlertRule>()
                .HasMany(e => e.AlertPathologies)
                .WithRequired(e => e.AlertRule)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<AlertRuleFilter>()
                .Property(e => e.Filter)
                .IsUnicode(false);

            modelBuilder.Entity<AlertRuleFilter>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<AlertRuleFilter>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AlertRuleFilter>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            // Unlike the required relationships above, this one is optional.
            // AlertRule.RuleFilterID is the nullable foreign key, and a rule whose RuleFilterID is
            // null has no filter. HasForeignKey binds the relationship to that property explicitly
            // instead of leaving EF to infer one by naming convention. No cascade option is set,
            // so when a filter is deleted EF nulls RuleFilterID on the rules it is tracking; rows
            // it has not loaded are left to the database constraint.
            modelBuilder.Entity<AlertRuleFilter>()
                .HasMany(e => e.AlertRules)
                .WithOptional(e => e.AlertRuleFilter)
                .HasForeignKey(e => e.RuleFilterID);

            modelBuilder.Entity<AllergyRecordedCode>()
                .Property(e => e.Status)
                .IsUnicode(false);

            modelBuilder.Entity<AllergyRecordedCode>()
                .Property(e => e.MDAllergyRecorded)
                .IsUnicode(false);

            modelBuilder.Entity<AllergyRecordedCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AllergyRecordedCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AllergySeverity>()
                .Property(e => e.Severity)
                .IsUnicode(false);

            modelBuilder.Entity<AllergySeverity>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AllergySeverity>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AllergyType>()
                .Property(e => e.TypeName)
                .IsUnicode(false);

            modelBuilder.Entity<AllergyType>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AllergyType>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AppointmentCode>()
                .Property(e => e.Status)
                .IsUnicode(false);

            modelBuilder.Entity<AppointmentCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<AppointmentCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ATCClassification>()
                .Property(e => e.Code)
                .IsUnicode(false);

            modelBuilder.Entity<ATCClassification>()
                .Property(e => e.Classification)
                .IsUnicode(false);

            modelBuilder.Entity<ATCCode>()
                .Property(e => e.Code)
                .IsUnicode(false);

            modelBuilder.Entity<ATCCode>()
                .Property(e => e.DrugName)
                .IsUnicode(false);

            // ATCCode is a required parent on both the alert side (AlertMedications) and the
            // report side (ReportMedications). One code can be referenced from both areas, and it
            // cannot be deleted while either side still points at it.
            modelBuilder.Entity<ATCCode>()
                .HasMany(e => e.AlertMedications)
                .WithRequired(e => e.ATCCode)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<ATCCode>()
                .HasMany(e => e.ReportMedications)
                .WithRequired(e => e.ATCCode)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<BPMedication>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<BPMedication>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<BPMedication>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            // ChartQuery, PatientIDPlaceholder and the axis titles are plain text to this model.
            // They are stored and returned exactly as written, limited only by the non-Unicode
            // column.
            modelBuilder.Entity<Chart>()
                .Property(e => e.ChartQuery)
                .IsUnicode(false);

            modelBuilder.Entity<Chart>()
                .Property(e => e.ChartName)
                .IsUnicode(false);

            modelBuilder.Entity<Chart>()
                .Property(e => e.PatientIDPlaceholder)
                .IsUnicode(false);

            modelBuilder.Entity<Chart>()
                .Property(e => e.XAxisTitle)
                .IsUnicode(false);

            modelBuilder.Entity<Chart>()
                .Property(e => e.YAxisTitle)
                .IsUnicode(false);

            modelBuilder.Entity<Chart>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<Chart>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ChartType>()
                .Property(e => e.ChartType1)
                .IsUnicode(false);

            modelBuilder.Entity<ChartType>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<ChartType>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ChartType>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<Component>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<Component>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            // Component and ThirdPartySoftware, the latter configured near the end, are joined
            // through ComponentThirdPartySoftware, and each link row needs both of them. Each link
            // row is in turn the required parent of LicenseDetails. Nothing in this chain
            // cascades, so deleting a Component means deleting its LicenseDetails, then its link
            // rows, then the Component itself, in that order.
            modelBuilder.Entity<Component>()
                .HasMany(e => e.ComponentThirdPartySoftwares)
                .WithRequired(e => e.Component)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<ComponentThirdPartySoftware>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ComponentThirdPartySoftware>()
                .HasMany(e => e.LicenseDetails)
                .WithRequired(e => e.ComponentThirdPartySoftware)
                .WillCascadeOnDelete(false);

            // GoogleGraphScript and ReportResponseHTML hold script and markup text in non-Unicode
            // columns. Any content stored in them must fit the column's code page.
            modelBuilder.Entity<Config>()
                .Property(e => e.GoogleGraphScript)
                .IsUnicode(false);

            modelBuilder.Entity<Config>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<Config>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<Config>()
                .Property(e => e.ReportResponseHTML)
                .IsUnicode(false);

            modelBuilder.Entity<DrugStatu>()
                .Property(e => e.Status)
                .IsUnicode(false);

            modelBuilder.Entity<DrugStatu>()
                .Property(e => e.MDStampActionCode)
                .IsFixedLength()
                .IsUnicode(false);

            modelBuilder.Entity<DrugStatu>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<DrugStatu>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<EDCClassification>()
                .Property(e => e.Classification)
                .IsUnicode(false);

            modelBuilder.Entity<EDCClassification>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<EDCClassification>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            // Every EDCCode must reference an EDCClassification, so a classification can only be
            // deleted after its codes are removed or moved to another classification.
            modelBuilder.Entity<EDCClassification>()
                .HasMany(e => e.EDCCodes)
                .WithRequired(e => e.EDCClassification)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<EDCCode>()
                .Property(e => e.Code)
                .IsUnicode(false);

            modelBuilder.Entity<EDCImpact>()
                .Property(e => e.Code)
                .IsFixedLength()
                .IsUnicode(false);

            modelBuilder.Entity<eGFR>()
                .Property(e => e.LOINC)
                .IsUnicode(false);

            modelBuilder.Entity<eGFR>()
                .Property(e => e.TestName)
                .IsUnicode(false);

            modelBuilder.Entity<eGFR>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<eGFR>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<EthnicCode>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<EthnicCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<EthnicCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ExtractionTable>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<ExtractionTable>()
                .Property(e => e.TableName)
                .IsUnicode(false);

            modelBuilder.Entity<ExtractionTable>()
                .Property(e => e.Abbreviation)
                .IsUnicode(false);

            modelBuilder.Entity<ExtractionTable>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ExtractionTable>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            // ExtractionTable is the required parent of five PracticeTable sets: column details,
            // date-filter clauses, join statements, table names and where clauses. None of them
            // cascade, so an ExtractionTable can be deleted only after its rows in all five sets
            // are gone. Each of those rows also needs its ExtractionTable to exist when it is
            // inserted.
            modelBuilder.Entity<ExtractionTable>()
                .HasMany(e => e.PracticeTableColumnDetails)
                .WithRequired(e => e.ExtractionTable)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<ExtractionTable>()
                .HasMany(e => e.PracticeTableDateFilterClauses)
                .WithRequired(e => e.ExtractionTable)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<ExtractionTable>()
                .HasMany(e => e.PracticeTableJoinStatements)
                .WithRequired(e => e.ExtractionTable)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<ExtractionTable>()
                .HasMany(e => e.PracticeTableNames)
                .WithRequired(e => e.ExtractionTable)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<ExtractionTable>()
                .HasMany(e => e.PracticeTableWhereClauses)
                .WithRequired(e => e.ExtractionTable)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<FrequencyCode>()
                .Property(e => e.Frequency)
                .IsUnicode(false);

            modelBuilder.Entity<FrequencyCode>()
                .Property(e => e.MDFrequency)
                .IsUnicode(false);

            modelBuilder.Entity<FrequencyCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<FrequencyCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<GenderCode>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<GenderCode>()
                .Property(e => e.MDGenderCode)
                .IsFixedLength()
                .IsUnicode(false);

            modelBuilder.Entity<GenderCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<GenderCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<HealthMeasure>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<HealthMeasure>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<HealthMeasure>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<HealthMeasure>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<HealthMeasure>()
                .Property(e => e.Colour)
                .IsUnicode(false);

            // HealthMeasure is the required parent of HealthMeasureICPCs and
            // HealthMeasureTermsToIgnores, and both must be empty for a measure before it can be
            // deleted. HealthMeasureICPC rows also require an ICPCCode, so that set links measures
            // to codes.
            modelBuilder.Entity<HealthMeasure>()
                .HasMany(e => e.HealthMeasureICPCs)
                .WithRequired(e => e.HealthMeasure)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<HealthMeasure>()
                .HasMany(e => e.HealthMeasureTermsToIgnores)
                .WithRequired(e => e.HealthMeasure)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<HealthMeasureICPC>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<HealthMeasureICPC>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<HealthMeasureTermsToIgnore>()
                .Property(e => e.Term)
                .IsUnicode(false);

            modelBuilder.Entity<HealthMeasureTermsToIgnore>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<HealthMeasureTermsToIgnore>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ICPCClassification>()
                .Property(e => e.Classification)
                .IsUnicode(false);

            // Grouper is the only ICPCCode property configured as fixed-length, so it reads back
            // padded to the column length, while ICPC and DocleCode below keep their stored
            // length.
            modelBuilder.Entity<ICPCCode>()
                .Property(e => e.Grouper)
                .IsFixedLength()
                .IsUnicode(false);

            modelBuilder.Entity<ICPCCode>()
                .Property(e => e.ICPC)
                .IsUnicode(false);

            modelBuilder.Entity<ICPCCode>()
                .Property(e => e.DocleCode)
                .IsUnicode(false);

            modelBuilder.Entity<ICPCCode>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<ICPCCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ICPCCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            // ICPCCode is a required parent in three places: alert diagnoses, health-measure links
            // and report diagnoses. A code still referenced from any of them cannot be deleted.
            modelBuilder.Entity<ICPCCode>()
                .HasMany(e => e.AlertDiagnosis)
                .WithRequired(e => e.ICPCCode)
                .WillCascadeOnDelete(false);

            // This is the only one of ICPCCode's three relationships that names its foreign key:
            // HealthMeasureICPC.ICPCID holds the ICPCCode key. Without HasForeignKey, EF would
            // infer a key property by naming convention, and if no property matched it would
            // expect an extra column of its own in the table.
            modelBuilder.Entity<ICPCCode>()
                .HasMany(e => e.HealthMeasureICPCs)
                .WithRequired(e => e.ICPCCode)
                .HasForeignKey(e => e.ICPCID)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<ICPCCode>()
                .HasMany(e => e.ReportDiagnosis)
                .WithRequired(e => e.ICPCCode)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Immunisation>()
                .Property(e => e.VaccineName)
                .IsUnicode(false);

            modelBuilder.Entity<Immunisation>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<Immunisation>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ImmunisationClassification>()
                .Property(e => e.Classification)
                .IsUnicode(false);

            modelBuilder.Entity<ImmunisationClassification>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ImmunisationClassification>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            // Every Immunisation must reference an ImmunisationClassification, so a
            // classification's immunisations must be removed or reassigned before the
            // classification is deleted.
            modelBuilder.Entity<ImmunisationClassification>()
                .HasMany(e => e.Immunisations)
                .WithRequired(e => e.ImmunisationClassification)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Keyword>()
                .Property(e => e.Name)
                .IsUnicode(false);

            // Keyword is shared by reports and templates through the ReportKeyword and
            // TemplateKeyword sets. Each row in those sets requires both its Keyword and its
            // Report or Template. A keyword is attached or detached by adding or removing a link
            // row, and a Keyword can only be deleted after its links on both sides are gone.
            modelBuilder.Entity<Keyword>()
                .HasMany(e => e.ReportKeywords)
                .WithRequired(e => e.Keyword)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Keyword>()
                .HasMany(e => e.TemplateKeywords)
                .WithRequired(e => e.Keyword)
                .WillCascadeOnDelete(false);

            // Version and LicenseTerms are free text. A LicenseDetail cannot exist without the
            // ComponentThirdPartySoftware row it belongs to, configured above.
            modelBuilder.Entity<LicenseDetail>()
                .Property(e => e.Version)
                .IsUnicode(false);

            modelBuilder.Entity<LicenseDetail>()
                .Property(e => e.LicenseTerms)
                .IsUnicode(false);

            modelBuilder.Entity<LicenseDetail>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<LOINCClassification>()
                .Property(e => e.Classification)
                .IsUnicode(false);

            modelBuilder.Entity<LOINCCode>()
                .Property(e => e.LOINC)
                .IsUnicode(false);

            modelBuilder.Entity<LOINCCode>()
                .Property(e => e.TestName)
                .IsUnicode(false);

            modelBuilder.Entity<LOINCCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<LOINCCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            // LOINCCode is the required parent of AlertPathologies and ReportPathologies, so a
            // test code still used by any alert rule or report cannot be deleted.
            modelBuilder.Entity<LOINCCode>()
                .HasMany(e => e.AlertPathologies)
                .WithRequired(e => e.LOINCCode)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<LOINCCode>()
                .HasMany(e => e.ReportPathologies)
                .WithRequired(e => e.LOINCCode)
                .WillCascadeOnDelete(false);

            // The ICPC property here is plain text, not a navigation. No relationship is declared
            // from it to ICPCCode, so this model does not check that its values match any
            // ICPCCode.
            modelBuilder.Entity<LTCSydneyUniversity>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<LTCSydneyUniversity>()
                .Property(e => e.ICPC)
                .IsUnicode(false);

            modelBuilder.Entity<LTCSydneyUniversity>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<LTCSydneyUniversity>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            // HasPrecision(19, 4) maps Fee to decimal(19,4): up to 15 digits before the decimal
            // point and 4 after. A fee of 39.75 fits, but any digits beyond the fourth decimal
            // place do not fit the column's scale.
            modelBuilder.Entity<MBSFee>()
                .Property(e => e.Fee)
                .HasPrecision(19, 4);

            modelBuilder.Entity<MBSFee>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<MDMedication>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<MDMedication>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<MDMedication>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<Notation>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<Notation>()
                .Property(e => e.MDNotation)
                .IsFixedLength()
                .IsUnicode(false);

            modelBuilder.Entity<Notation>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<Notation>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PapCode>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<PapCode>()
                .Property(e => e.MDPapCode)
                .IsFixedLength()
                .IsUnicode(false);

            modelBuilder.Entity<PapCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PapCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PatientStatu>()
                .Property(e => e.Status)
                .IsUnicode(false);

            modelBuilder.Entity<PatientStatu>()
                .Property(e => e.MDStatusCode)
                .IsFixedLength()
                .IsUnicode(false);

            modelBuilder.Entity<PatientStatu>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PatientStatu>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PostCode>()
                .Property(e => e.Code)
                .IsUnicode(false);

            modelBuilder.Entity<PostCode>()
                .Property(e => e.Suburb)
                .IsUnicode(false);

            modelBuilder.Entity<PostCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PostCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            // decimal(10,8) leaves two digits before the decimal point, so the largest magnitude
            // is 99.99999999. That covers the ±90 range of a latitude such as -35.12345678.
            modelBuilder.Entity<PostCode>()
                .Property(e => e.Latitude)
                .HasPrecision(10, 8);

            // Longitude needs one more total digit than latitude: decimal(11,8) allows three
            // digits before the point, so 149.12345678 fits, which a (10,8) column would not
            // allow.
            modelBuilder.Entity<PostCode>()
                .Property(e => e.Longitude)
                .HasPrecision(11, 8);

            modelBuilder.Entity<PracticeTableColumnDetail>()
                .Property(e => e.ColumnName)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableColumnDetail>()
                .Property(e => e.SelectStatement)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableColumnDetail>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableColumnDetail>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableDateFilterClause>()
                .Property(e => e.Clause)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableDateFilterClause>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableDateFilterClause>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableJoinStatement>()
                .Property(e => e.JoinStatement)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableJoinStatement>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableJoinStatement>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableName>()
                .Property(e => e.TableName)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableName>()
                .Property(e => e.PrimaryKeyName)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableName>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableName>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            // Gives PracticeTableName a parent-child hierarchy. ParentID is a nullable key to
            // another PracticeTableName, PracticeTableName2 is the parent navigation, and
            // PracticeTableName1 is the collection of children. A row whose ParentID is null has
            // no parent. The relationship is optional with no cascade setting, so deleting a
            // parent makes EF null the ParentID of children it is tracking; children it has not
            // loaded are left to the database constraint.
            modelBuilder.Entity<PracticeTableName>()
                .HasMany(e => e.PracticeTableName1)
                .WithOptional(e => e.PracticeTableName2)
                .HasForeignKey(e => e.ParentID);

            modelBuilder.Entity<PracticeTableWhereClause>()
                .Property(e => e.Clause)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableWhereClause>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<PracticeTableWhereClause>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<RecordStatu>()
                .Property(e => e.Status)
                .IsUnicode(false);

            modelBuilder.Entity<RecordStatu>()
                .Property(e => e.MDStatusCode)
                .IsFixedLength()
                .IsUnicode(false);

            modelBuilder.Entity<RecordStatu>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<RecordStatu>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<Report>()
                .Property(e => e.ReportTitle)
                .IsUnicode(false);

            modelBuilder.Entity<Report>()
                .Property(e => e.ReportDescription)
                .IsUnicode(false);

            modelBuilder.Entity<Report>()
                .Property(e => e.StoredProcedureName)
                .IsUnicode(false);

            modelBuilder.Entity<Report>()
                .Property(e => e.ReportText)
                .IsUnicode(false);

            modelBuilder.Entity<Report>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<Report>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<Report>()
                .Property(e => e.Colour)
                .IsUnicode(false);

            // These eight required, non-cascading child sets all hang off Report. Deleting a
            // report means first removing its data, diagnoses, keywords, MBS items, medications,
            // pathologies, table descriptions and table names, or SaveChanges fails on the first
            // remaining child.
            modelBuilder.Entity<Report>()
                .HasMany(e => e.ReportDatas)
                .WithRequired(e => e.Report)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Report>()
                .HasMany(e => e.ReportDiagnosis)
                .WithRequired(e => e.Report)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Report>()
                .HasMany(e => e.ReportKeywords)
                .WithRequired(e => e.Report)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Report>()
                .HasMany(e => e.ReportMBSItems)
                .WithRequired(e => e.Report)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Report>()
                .HasMany(e => e.ReportMedications)
                .WithRequired(e => e.Report)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Report>()
                .HasMany(e => e.ReportPathologies)
                .WithRequired(e => e.Report)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Report>()
                .HasMany(e => e.ReportTableDescriptions)
                .WithRequired(e => e.Report)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Report>()
                .HasMany(e => e.ReportTableNames)
                .WithRequired(e => e.Report)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<ReportAction>()
                .Property(e => e.Action)
                .IsUnicode(false);

            modelBuilder.Entity<ReportData>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ReportData>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ReportGroup>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<ReportGroup>()
                .Property(e => e.Description)
                .IsUnicode(false);

            // ReportGroup, ReportPriority and ReportType are each required parents of Report. A
            // new Report needs all three set before it can be saved, and none of the three can be
            // deleted while any report references it.
            modelBuilder.Entity<ReportGroup>()
                .HasMany(e => e.Reports)
                .WithRequired(e => e.ReportGroup)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<ReportMBSItem>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ReportMBSItem>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<ReportPriority>()
                .Property(e => e.Priority)
                .IsUnicode(false);

            modelBuilder.Entity<ReportPriority>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<ReportPriority>()
                .HasMany(e => e.Reports)
                .WithRequired(e => e.ReportPriority)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<ReportTableDescription>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<ReportTableName>()
                .Property(e => e.TableName)
                .IsUnicode(false);

            modelBuilder.Entity<ReportType>()
                .Property(e => e.Type)
                .IsUnicode(false);

            modelBuilder.Entity<ReportType>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<ReportType>()
                .HasMany(e => e.Reports)
                .WithRequired(e => e.ReportType)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<RouteCode>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<RouteCode>()
                .Property(e => e.MDRouteCode)
                .IsUnicode(false);

            modelBuilder.Entity<RouteCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<RouteCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<SmokerCode>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<SmokerCode>()
                .Property(e => e.MDSmoker)
                .IsFixedLength()
                .IsUnicode(false);

            modelBuilder.Entity<SmokerCode>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<SmokerCode>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<StaffStatu>()
                .Property(e => e.Status)
                .IsUnicode(false);

            modelBuilder.Entity<StaffStatu>()
                .Property(e => e.MDStatusCode)
                .IsFixedLength()
                .IsUnicode(false);

            modelBuilder.Entity<StaffStatu>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<StaffStatu>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<Template>()
                .Property(e => e.Title)
                .IsUnicode(false);

            modelBuilder.Entity<Template>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<Template>()
                .Property(e => e.BlobURL)
                .IsUnicode(false);

            modelBuilder.Entity<Template>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<Template>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);

            // TemplateKeywords rows require their Template, so a template's keyword links must be
            // removed before the template. Template itself must reference a TemplateType,
            // configured next.
            modelBuilder.Entity<Template>()
                .HasMany(e => e.TemplateKeywords)
                .WithRequired(e => e.Template)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<TemplateType>()
                .Property(e => e.Type)
                .IsUnicode(false);

            modelBuilder.Entity<TemplateType>()
                .Property(e => e.Description)
                .IsUnicode(false);

            // Every Template must reference a TemplateType, so a type with templates cannot be
            // deleted until those templates are removed or moved to another type.
            modelBuilder.Entity<TemplateType>()
                .HasMany(e => e.Templates)
                .WithRequired(e => e.TemplateType)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<ThirdPartySoftware>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<ThirdPartySoftware>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            // This is the other side of the Component link. A ThirdPartySoftware row cannot be
            // deleted while any ComponentThirdPartySoftware row names it, and each such link can
            // only be removed after its LicenseDetails are gone.
            modelBuilder.Entity<ThirdPartySoftware>()
                .HasMany(e => e.ComponentThirdPartySoftwares)
                .WithRequired(e => e.ThirdPartySoftware)
                .WillCascadeOnDelete(false);

            // WebJob takes part in no relationship configured here; only its text columns are
            // mapped as non-Unicode.
            modelBuilder.Entity<WebJob>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<WebJob>()
                .Property(e => e.Description)
                .IsUnicode(false);

            modelBuilder.Entity<WebJob>()
                .Property(e => e.CreatedBy)
                .IsUnicode(false);

            modelBuilder.Entity<WebJob>()
                .Property(e => e.UpdatedBy)
                .IsUnicode(false);
        }
    }
}
