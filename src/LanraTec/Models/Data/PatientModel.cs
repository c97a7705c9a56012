/*
 * Gathers a patient's identifiers, names, address and phone details, status codes and consent
 * flags into one flat record.
 */
namespace LanraTec.Models.Data
{
    using System;

    /// <summary>
    /// A patient from the practice software.
    /// </summary>
    public class PatientModel
    {
        /// <summary>
        /// Id is the numeric key, and EID is kept beside it as text.
        /// </summary>
        public int       Id                          { get; set; }
        public string    EID                         { get; set; }
        public string    Title                       { get; set; }
        public string    FirstNames                  { get; set; }
        public string    MiddleNames                 { get; set; }
        public string    Surnames                    { get; set; }
        public string    KnownAs                     { get; set; }
        public string    Gender                      { get; set; }
        /// <summary>
        /// Nullable, so a patient with no recorded birth date has null here instead of
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? DateOfBirth                 { get; set; }
        public string    AddressLine1                { get; set; }
        public string    AddressLine2                { get; set; }
        public string    AddressLine3                { get; set; }
        public string    City                        { get; set; }
        public string    Suburb                      { get; set; }
        public string    State                       { get; set; }
        public string    Postcode                    { get; set; }
        public string    HomePhone                   { get; set; }
        public string    WorkPhone                   { get; set; }
        public string    MobilePhone                 { get; set; }
        public string    Email                       { get; set; }
        public bool      Enabled                     { get; set; }
        /// <summary>
        /// There are two status fields of different types: BPStatusCode is numeric and reads 0 when
        /// unset, while MDStatusCode is text and reads null when unset.
        /// </summary>
        public int       BPStatusCode                { get; set; }
        public string    MDStatusCode                { get; set; }
        /// <summary>
        /// These four consent flags are plain bools, so a flag that was never set cannot be told
        /// apart from an explicit false.
        /// </summary>
        public bool      LanraTecOptOut              { get; set; }
        public bool      PracticeSoftwareOptOut      { get; set; }
        public bool      DoNotAllowSecondaryUsage    { get; set; }
        public bool      DoNotLinkMyData             { get; set; }
    }
}
