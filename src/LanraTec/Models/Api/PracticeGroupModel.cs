/*
 * Pairs a practice group's ID with its name, as two settable properties.
 */
namespace LanraTec.Models.Api
{
    using System;

    /// <summary>
    /// A practice group.
    /// </summary>
    public class PracticeGroupModel
    {
        public int ID                          { get; set; }
        public string GroupName                { get; set; }
    }
}
