/*
 * Holds a single flag telling whether an update is required.
 */
using System;

namespace LanraTec.Data.Api.Entities
{
    public class ACGTrigger
    {
        public Boolean UpdateRequired { get; set; }
    }
}
