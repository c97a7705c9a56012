/*
 * Streams pathology result extract models to SQL Server as the rows of a 13-column table-valued
 * parameter. Each row carries its own ID and a PathologyRequestID, and has no patient or staff
 * column. GetSQLParameter wraps this object as @ImportTable, and the client library enumerates
 * GetEnumerator when the command executes, building one SqlDataRecord per model. An empty list is
 * sent as null instead of as a table with no rows.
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
    public class FullStreamingPathologyResultRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractPathologyResultModel> _inputData;
        public FullStreamingPathologyResultRecord(List<ExtractPathologyResultModel> inputData)
        {
            _inputData = inputData;
        }

        /// <summary>
        /// Rows are created lazily, one per model, in list order. The schema is rebuilt each time,
        /// so executing the command again enumerates the list again.
        /// </summary>
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Create the schema for the rows of the table-valued parameter.
            SqlMetaData[] columnStructure = new SqlMetaData[]{                      
                              new SqlMetaData("PathologyResultID", SqlDbType.Int),    
                              new SqlMetaData("PathologyRequestID", SqlDbType.Int),                              
                              new SqlMetaData("Date", SqlDbType.DateTime),
                              new SqlMetaData("LOINC", SqlDbType.VarChar, 50),
                              new SqlMetaData("Resultname", SqlDbType.VarChar, 20),                              
                              new SqlMetaData("Result", SqlDbType.VarChar, 20),                              
                              new SqlMetaData("Units", SqlDbType.VarChar, 20),                              
                              new SqlMetaData("Range", SqlDbType.VarChar, 20),                                                         
                              new SqlMetaData("AbnormalFlag", SqlDbType.Char, 3),                                                         
                              new SqlMetaData("MDStatusCode", SqlDbType.Char, 1),       
                              new SqlMetaData("BPRecordStatus", SqlDbType.Int),  
                              new SqlMetaData("Created", SqlDbType.DateTime),
                              new SqlMetaData("Updated", SqlDbType.DateTime)
                          };

            foreach (ExtractPathologyResultModel record in _inputData)
            {
                // Create a new record
                SqlDataRecord sqlRecord = new SqlDataRecord(columnStructure);
                                
                // The schema spells the column Resultname while the model property is ResultName.
                // The spelling has no effect, because table-valued parameter columns are matched
                // by position. ResultName, Result, Units and Range are four adjacent VarChar(20)
                // columns at ordinals 4 to 7, so any swap among these calls would store values
                // under the wrong column without an error.
                sqlRecord.SetValue(0, record.ID);
                sqlRecord.SetValue(1, record.PathologyRequestID);
                sqlRecord.SetValue(2, record.Date);
                sqlRecord.SetValue(3, record.LOINC);
                sqlRecord.SetValue(4, record.ResultName);
                sqlRecord.SetValue(5, record.Result);
                sqlRecord.SetValue(6, record.Units);
                sqlRecord.SetValue(7, record.Range);
                sqlRecord.SetValue(8, record.AbnormalFlag);
                sqlRecord.SetValue(9, record.MDStatusCode);
                sqlRecord.SetValue(10, record.BPRecordStatus);
                sqlRecord.SetValue(11, record.Created);
                sqlRecord.SetValue(12, record.Updated);                
                    
                yield return sqlRecord;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// A list of 2 results gives a PS.udtExtractPathologyResult parameter that streams 2 rows.
        /// An empty list gives a null value, so GetEnumerator is not run.
        /// </summary>
        public SqlParameter GetSQLParameter()
        {
            SqlParameter importTableParam = new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null); 
            importTableParam.TypeName = "PS.udtExtractPathologyResult";
            importTableParam.SqlDbType = SqlDbType.Structured;     
            return importTableParam;
        }
    }
}
