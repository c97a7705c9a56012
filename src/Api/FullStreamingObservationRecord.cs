/*
 * Streams observation extract models to SQL Server as the rows of an 11-column table-valued
 * parameter. GetSQLParameter returns an @ImportTable parameter whose value is this object. When a
 * command executes with it, the client library enumerates GetEnumerator, which creates one
 * SqlDataRecord per model in list order. An empty list gives a null parameter value instead,
 * because SqlClient rejects a structured parameter whose enumeration yields no rows.
 */
using Microsoft.SqlServer.Server;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public class FullStreamingObservationRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractObservationModel> _inputData;
        public FullStreamingObservationRecord(List<ExtractObservationModel> inputData)
        {
            _inputData = inputData;
        }

        /// <summary>
        /// Rows are produced lazily, and the schema is recreated on each enumeration. The list is
        /// therefore read when the command runs, and items added after GetSQLParameter but before
        /// execution are still sent.
        /// </summary>
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Create the schema for the rows of the table-valued parameter.
            SqlMetaData[] columnStructure = new SqlMetaData[]{                      
                              new SqlMetaData("ObservationID", SqlDbType.Int),
                              new SqlMetaData("PatientID", SqlDbType.Int),
                              new SqlMetaData("StaffID", SqlDbType.Int),
                              new SqlMetaData("Type", SqlDbType.VarChar, 15),
                              new SqlMetaData("Measurement", SqlDbType.VarChar, 32),
                              new SqlMetaData("Date", SqlDbType.DateTime),
                              new SqlMetaData("MDAction", SqlDbType.Char, 1),
                              new SqlMetaData("MDStatusCode", SqlDbType.Char, 1),
                              new SqlMetaData("BPRecordStatus", SqlDbType.Int),
                              new SqlMetaData("Created", SqlDbType.DateTime),
                              new SqlMetaData("Updated", SqlDbType.DateTime)
                          };

            foreach (ExtractObservationModel record in _inputData)
            {
                // Create a new record
                SqlDataRecord sqlRecord = new SqlDataRecord(columnStructure);

                // Each ordinal must match its position in columnStructure, for example 6 for
                // MDAction and 7 for MDStatusCode. Both of those are Char(1), so swapping these
                // two calls would raise no error and would store each value under the other
                // column.
                sqlRecord.SetValue(0, record.ID);
                sqlRecord.SetValue(1, record.PatientID);
                sqlRecord.SetValue(2, record.StaffID);
                sqlRecord.SetValue(3, record.Type);
                sqlRecord.SetValue(4, record.Measurement);
                sqlRecord.SetValue(5, record.Date);
                sqlRecord.SetValue(6, record.MDAction);
                sqlRecord.SetValue(7, record.MDStatusCode);
                sqlRecord.SetValue(8, record.BPRecordStatus);
                sqlRecord.SetValue(9, record.Created);
                sqlRecord.SetValue(10, record.Updated);
                    
                yield return sqlRecord;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// A list of 4 models gives a PS.udtExtractObservation parameter that streams 4 rows. An
        /// empty list gives a null value, so the enumerator is never run.
        /// </summary>
        public SqlParameter GetSQLParameter()
        {
            SqlParameter importTableParam = new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null);
            importTableParam.TypeName = "PS.udtExtractObservation";
            importTableParam.SqlDbType = SqlDbType.Structured;     
            return importTableParam;
        }
    }
}
