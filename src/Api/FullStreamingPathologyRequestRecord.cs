/*
 * Converts pathology request extract models into the rows of a 10-column table-valued parameter
 * for SQL Server. GetSQLParameter wraps this object as @ImportTable. When a command executes, the
 * client library enumerates GetEnumerator, which makes one SqlDataRecord per model in list order.
 * Row building is deferred until then, and an empty list is sent as a null value because SqlClient
 * rejects a structured parameter that yields no rows.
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
    public class FullStreamingPathologyRequestRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractPathologyRequestModel> _inputData;
        public FullStreamingPathologyRequestRecord(List<ExtractPathologyRequestModel> inputData)
        {
            _inputData = inputData;
        }

        /// <summary>
        /// The schema is rebuilt on each enumeration and rows are yielded one at a time, so only
        /// the row currently being sent is built from the list.
        /// </summary>
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Create the schema for the rows of the table-valued parameter.
            SqlMetaData[] columnStructure = new SqlMetaData[]{                      
                              new SqlMetaData("PatientID", SqlDbType.Int),    
                              new SqlMetaData("PathologyRequestID", SqlDbType.Int),                                                            
                              new SqlMetaData("StaffID", SqlDbType.Int),
                              new SqlMetaData("RequestDate", SqlDbType.DateTime),                              
                              new SqlMetaData("ReportDate", SqlDbType.DateTime),                              
                              new SqlMetaData("MDStatusCode", SqlDbType.Char, 1),       
                              new SqlMetaData("BPRecordStatus", SqlDbType.Int),  
                              new SqlMetaData("TestName", SqlDbType.VarChar, 250),  
                              new SqlMetaData("Created", SqlDbType.DateTime),
                              new SqlMetaData("Updated", SqlDbType.DateTime)
                          };

            foreach (ExtractPathologyRequestModel record in _inputData)
            {
                // Create a new record
                SqlDataRecord sqlRecord = new SqlDataRecord(columnStructure);
                                
                // PatientID is at ordinal 0 and the model's ID is at ordinal 1, under
                // PathologyRequestID. RequestDate and ReportDate are adjacent DateTime columns, so
                // swapping their calls would raise no error and would store each date under the
                // other column. TestName sits at ordinal 7, between BPRecordStatus and Created.
                sqlRecord.SetValue(0, record.PatientID);
                sqlRecord.SetValue(1, record.ID);
                sqlRecord.SetValue(2, record.StaffID);
                sqlRecord.SetValue(3, record.RequestDate);
                sqlRecord.SetValue(4, record.ReportDate);
                sqlRecord.SetValue(5, record.MDStatusCode);
                sqlRecord.SetValue(6, record.BPRecordStatus);
                sqlRecord.SetValue(7, record.TestName);
                sqlRecord.SetValue(8, record.Created);
                sqlRecord.SetValue(9, record.Updated);                
                    
                yield return sqlRecord;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// With a non-empty list, the value is this object, typed as PS.udtExtractPathologyRequest,
        /// and is enumerated when the command runs. With an empty list, the value is null.
        /// </summary>
        public SqlParameter GetSQLParameter()
        {
            SqlParameter importTableParam = new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null);
            importTableParam.TypeName = "PS.udtExtractPathologyRequest";
            importTableParam.SqlDbType = SqlDbType.Structured;     
            return importTableParam;
        }
    }
}
