/*
 * Streams extracted visit reason models to SQL Server as a table-valued parameter of type
 * PS.udtExtractVisitReason. GetEnumerator lazily builds one eleven-column SqlDataRecord per model
 * as the provider reads the parameter during execution. GetSQLParameter sends the enumerable only
 * for a non-empty list and null otherwise.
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
    public class FullStreamingVisitReasonRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractVisitReasonModel> _inputData;

        public FullStreamingVisitReasonRecord(List<ExtractVisitReasonModel> inputData)
        {
            this._inputData = inputData;
        }

        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            SqlMetaData[] columnStructure = new SqlMetaData[11];

            columnStructure[0] = new SqlMetaData("PatientID", SqlDbType.Int);
            columnStructure[1] = new SqlMetaData("VisitReasonID", SqlDbType.Int);
            columnStructure[2] = new SqlMetaData("StaffID", SqlDbType.Int);
            columnStructure[3] = new SqlMetaData("VisitDate", SqlDbType.DateTime);
            columnStructure[4] = new SqlMetaData("MDDocle", SqlDbType.VarChar, 80);
            // BPTermID is a fixed-length char 12, while Reason allows varchar up to 250.
            columnStructure[5] = new SqlMetaData("BPTermID", SqlDbType.Char, 12);
            columnStructure[6] = new SqlMetaData("Reason", SqlDbType.VarChar, 250);
            columnStructure[7] = new SqlMetaData("MDStatusCode", SqlDbType.Char, 1);
            columnStructure[8] = new SqlMetaData("BPRecordStatus", SqlDbType.Int);
            columnStructure[9] = new SqlMetaData("Created", SqlDbType.DateTime);
            columnStructure[10] = new SqlMetaData("Updated", SqlDbType.DateTime);

            foreach (var item in _inputData)
            {
                SqlDataRecord row = new SqlDataRecord(columnStructure);

                // PatientID comes first and the model's own ID fills VisitReasonID second,
                // following the metadata rather than the model.
                row.SetValue(0, item.PatientID);
                row.SetValue(1, item.ID);
                row.SetValue(2, item.StaffID);
                row.SetValue(3, item.VisitDate);
                row.SetValue(4, item.MDDocle);
                row.SetValue(5, item.BPTermID);
                row.SetValue(6, item.Reason);
                row.SetValue(7, item.MDStatusCode);
                row.SetValue(8, item.BPRecordStatus);
                row.SetValue(9, item.Created);
                row.SetValue(10, item.Updated);

                yield return row;

            }

        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SqlParameter GetSQLParameter()
        {
            // The object cast lets this and null share the conditional's type. Count 0 sends null,
            // and Count 5 sends this enumerable, which yields five records.
            SqlParameter param = new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null) { TypeName = "PS.udtExtractVisitReason", SqlDbType = System.Data.SqlDbType.Structured };

            return param;
        }
    }

}
