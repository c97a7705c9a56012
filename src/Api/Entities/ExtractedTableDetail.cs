/*
 * A list of extracted row details, where Rows stays null until something assigns it.
 */
using System.Collections.Generic;

namespace LanraTec.Data.Api.Entities {

    public class ExtractedTableDetail {
        public List<ExtractedRowDetail> Rows { get; set; }
    }
}
