/*
 * A list of inactive row ids, where Rows stays null until something assigns it.
 */
using System.Collections.Generic;

namespace LanraTec.Data.Api.Entities {

    public class InactiveTableDetail {
        public List<InactiveRowDetail> Rows { get; set; }
    }
}
