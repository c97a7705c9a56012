/*
 * Streams extracted patient visit models to SQL Server as a table-valued parameter of type
 * PS.udtExtractPatientVisit. GetEnumerator lazily turns each model into a ten-column SqlDataRecord
 * when the provider reads the parameter during execution. It replaces a missing location with an
 * empty string. GetSQLParameter sends the enumerator only when the list has items.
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
    public class FullStreamingPatientVisitRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractPatientVisitModel> _inputData;

        public FullStreamingPatientVisitRecord(List<ExtractPatientVisitModel> inputData)
        {
            this._inputData = inputData;
        }

        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Column order here fixes the SetValue indexes below. PatientVisitID is first and
            // takes the model's own ID.
            SqlMetaData[] columnStructure = new SqlMetaData[10];

            columnStructure[0] = new SqlMetaData("PatientVisitID", SqlDbType.Int);
            columnStructure[1] = new SqlMetaData("PatientID", SqlDbType.Int);
            columnStructure[2] = new SqlMetaData("StaffID", SqlDbType.Int);
            columnStructure[3] = new SqlMetaData("VisitDate", SqlDbType.DateTime);
            columnStructure[4] = new SqlMetaData("Cancelled", SqlDbType.Bit);
            columnStructure[5] = new SqlMetaData("Location", SqlDbType.VarChar, 100);
            columnStructure[6] = new SqlMetaData("MDStatusCode", SqlDbType.Char, 1);
            columnStructure[7] = new SqlMetaData("BPRecordStatus", SqlDbType.Int);
            columnStructure[8] = new SqlMetaData("Created", SqlDbType.DateTime);
            columnStructure[9] = new SqlMetaData("Updated", SqlDbType.DateTime);

            foreach (var item in _inputData)
            {
                // Null and empty locations both become an empty string. For example, a null
                // Location is sent as "", so this stream never sends null for Location.
                string Location = !string.IsNullOrEmpty(item.Location) ? item.Location : "";

                SqlDataRecord row = new SqlDataRecord(columnStructure);

                row.SetValue(0, item.ID);
                row.SetValue(1, item.PatientID);
                row.SetValue(2, item.StaffID);
                row.SetValue(3, item.VisitDate);
                row.SetValue(4, item.Cancelled);
                row.SetValue(5, Location);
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
            // The cast to object lets the conditional join this and null. With Count 0 the value
            // is null, and with Count 3 it is this enumerable, which yields three records.
            SqlParameter param = new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null) { TypeName = "PS.udtExtractPatientVisit", SqlDbType = System.Data.SqlDbType.Structured };

            return param;
        }
    }

}
