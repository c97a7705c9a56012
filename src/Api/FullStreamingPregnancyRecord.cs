/*
 * Streams extracted pregnancy models to SQL Server as a table-valued parameter of type
 * PS.udtExtractPregnancy. The provider enumerates the object while the command runs, and each
 * model then becomes a ten-column SqlDataRecord built on shared metadata. An empty list is sent as
 * a null value instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanraTec.Models.Api;
using Microsoft.SqlServer.Server;

namespace LanraTec.Data.Api
{
    public class FullStreamingPregnancyRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractPregnancyModel> _inputData;

        public FullStreamingPregnancyRecord(List<ExtractPregnancyModel> inputData)
        {
            this._inputData = inputData;
        }

        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Four date columns follow the two ids, and each is typed DateTime. The matching model
            // values must therefore be ones SetValue can store as datetime.
            SqlMetaData[] columnStructure = new SqlMetaData[10];

            columnStructure[0] = new SqlMetaData("PatientID", SqlDbType.Int);
            columnStructure[1] = new SqlMetaData("PregnancyID", SqlDbType.Int);
            columnStructure[2] = new SqlMetaData("EDC", SqlDbType.DateTime);
            columnStructure[3] = new SqlMetaData("EDCUS", SqlDbType.DateTime);
            columnStructure[4] = new SqlMetaData("LNMPDate", SqlDbType.DateTime);
            columnStructure[5] = new SqlMetaData("EndDate", SqlDbType.DateTime);
            columnStructure[6] = new SqlMetaData("MDStatusCode", SqlDbType.Char, 1);
            columnStructure[7] = new SqlMetaData("BPRecordStatus", SqlDbType.Int);
            columnStructure[8] = new SqlMetaData("Created", SqlDbType.DateTime);
            columnStructure[9] = new SqlMetaData("Updated", SqlDbType.DateTime);

            foreach (var item in _inputData)
            {
                SqlDataRecord row = new SqlDataRecord(columnStructure);

                // PatientID comes first and the model's own ID second, reversing the model's
                // natural order. The position follows the metadata, not the model.
                row.SetValue(0, item.PatientID);
                row.SetValue(1, item.ID);
                row.SetValue(2, item.EDC);
                row.SetValue(3, item.EDCUS);
                row.SetValue(4, item.LNMPDate);
                row.SetValue(5, item.EndDate);
                row.SetValue(6, item.MDStatusCode);
                row.SetValue(7, item.BPRecordStatus);
                row.SetValue(8, item.Created);
                row.SetValue(9, item.Updated);

                yield return row;

            }

        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SqlParameter GetSQLParameter()
        {
            // With an empty list the value is null, not this enumerable. For example, Count 0
            // gives null and Count 2 gives this, which yields two records.
            SqlParameter param = new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null) { TypeName = "PS.udtExtractPregnancy", SqlDbType = System.Data.SqlDbType.Structured };
            
            return param;
        }
    }

}
