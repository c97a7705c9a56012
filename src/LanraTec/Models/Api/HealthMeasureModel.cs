/*
 * Holds a health measure's own columns plus two child lists, the linked ICPC codes and the ignored
 * terms, so one object carries the measure and its links together. It has no logic, and IsDeleted
 * is a nullable bool, so it can be absent as well as true or false.
 */
namespace LanraTec.Models.Api
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A health measure with its linked ICPC codes and the terms it ignores.
    /// </summary>
    public class HealthMeasureModel
    {
        public int                                   ID                          { get; set; }
        public string                                Name                        { get; set; }
        public string                                Description                 { get; set; }
        public string                                Colour                      { get; set; }
        public string                                CreatedBy                   { get; set; }
        public DateTime                              CreatedDate                 { get; set; }
        public string                                UpdatedBy                   { get; set; }
        public DateTime?                             UpdatedDate                 { get; set; }
        public bool?                                 IsDeleted                   { get; set; }
        /// <summary>
        /// Neither list is created by the class, so both stay null until a caller assigns them.
        /// </summary>
        public List<HealthMeasureICPCModel>          HealthMeasureICPCCodes      { get; set; }
        public List<HealthMeasureTermsToIgnoreModel> HealthMeasureTermsToIgnore  { get; set; }
    }
}
