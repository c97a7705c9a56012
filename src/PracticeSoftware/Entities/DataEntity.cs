namespace LanraTec.Data.PracticeSoftware.Entities
{
    /// <summary>
    /// Entity names used in parameter validation messages.
    /// </summary>
    public static class DataEntity
    {
        public const string ImmunisationClassification = "ImmunisationClassification";

        public const string ReportType = "ReportType";
    }
}
