/*
 * Groups the four input file row lists into one object, and each list stays null until a caller
 * assigns it.
 */
using System.Collections.Generic;

namespace LanraTec.Data.Api.Entities
{
    public class ACGInputFileData
    {
        public List<ACGInputFile1Data> File1Data { get; set; }

        public List<ACGInputFile2Data> File2Data { get; set; }

        public List<ACGInputFile3Data> File3Data { get; set; }

        public List<ACGInputFile4Data> File4Data { get; set; }

    }
}
