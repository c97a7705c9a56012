/*
 * Converts patient lifestyle extract models into the rows of a 15-column table-valued parameter
 * for SQL Server. GetSQLParameter returns an @ImportTable parameter whose value is this object.
 * When a command executes, the client library enumerates GetEnumerator, which builds one
 * SqlDataRecord per model in list order. Before a row is filled, two status strings have null
 * replaced with an empty string. An empty list is sent as null, because SqlClient rejects a
 * structured parameter that yields no rows.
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
    public class FullStreamingPatientLifestyleRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractPatientLifestyleModel> _inputData;
        public FullStreamingPatientLifestyleRecord(List<ExtractPatientLifestyleModel> inputData)
        {
            _inputData = inputData;
        }

        /// <summary>
        /// Rows are yielded one at a time, and the schema is rebuilt on each enumeration. The list
        /// is therefore read when the command runs and can be enumerated again on re-execution.
        /// </summary>
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Create the schema for the rows of the table-valued parameter.
            SqlMetaData[] columnStructure = new SqlMetaData[]{                      
                              new SqlMetaData("PatientLifestyleID", SqlDbType.Int),    
                              new SqlMetaData("PatientID", SqlDbType.Int),     
                              new SqlMetaData("MDAllergyStatus", SqlDbType.VarChar, 20),                              
                              new SqlMetaData("BPAllergyStatus", SqlDbType.Int),  
                              new SqlMetaData("MDSmokingStatus", SqlDbType.Char, 1),  
                              new SqlMetaData("BPSmokingStatus", SqlDbType.Int),  
                              new SqlMetaData("MDAlcoholStatus", SqlDbType.Int),                              
                              new SqlMetaData("BPAlcoholStatus", SqlDbType.Int),                          
                              new SqlMetaData("AuditC", SqlDbType.Int),                          
                              new SqlMetaData("MDStatusCode", SqlDbType.Char, 1),       
                              new SqlMetaData("BPRecordStatus", SqlDbType.Int),   
                              new SqlMetaData("LivesAlone", SqlDbType.Bit),   
                              new SqlMetaData("RACF", SqlDbType.Bit),   
                              new SqlMetaData("Created", SqlDbType.DateTime),
                              new SqlMetaData("Updated", SqlDbType.DateTime)
                          };

            foreach (ExtractPatientLifestyleModel record in _inputData)
            {
                // Create a new record
                SqlDataRecord sqlRecord = new SqlDataRecord(columnStructure);
                // MDAllergyStatus and MDSmokingStatus are the only values substituted. A null one
                // is sent as "", and all other model values go to SetValue unchanged. For example,
                // a model with MDSmokingStatus null writes "" at ordinal 4.
                var MDAllergyStatus = record.MDAllergyStatus == null ? "" : record.MDAllergyStatus;
                var MDSmokingStatus = record.MDSmokingStatus == null ? "" : record.MDSmokingStatus;

                sqlRecord.SetValue(0, record.ID);
                sqlRecord.SetValue(1, record.PatientID);
                sqlRecord.SetValue(2, MDAllergyStatus);
                sqlRecord.SetValue(3, record.BPAllergyStatus);
                sqlRecord.SetValue(4, MDSmokingStatus);
                sqlRecord.SetValue(5, record.BPSmokingStatus);
                // MDAlcoholStatus is an Int column, while the other two MD status columns are
                // character columns. AuditC follows it at ordinal 8.
                sqlRecord.SetValue(6, record.MDAlcoholStatus);
                sqlRecord.SetValue(7, record.BPAlcoholStatus);
                sqlRecord.SetValue(8, record.AuditC);                                    
                sqlRecord.SetValue(9, record.MDStatusCode);
                sqlRecord.SetValue(10, record.BPRecordStatus);
                // LivesAlone and RACF are the Bit columns at ordinals 11 and 12, placed before
                // Created and Updated, so the server type must list them in the same positions.
                sqlRecord.SetValue(11, record.LivesAlone);
                sqlRecord.SetValue(12, record.RACF);
                sqlRecord.SetValue(13, record.Created);
                sqlRecord.SetValue(14, record.Updated);                
                                    
                yield return sqlRecord;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// With a non-empty list, the parameter is typed PS.udtExtractPatientLifestyle and streams
        /// one row per model. With an empty list, the value is null and the enumerator never runs.
        /// </summary>
        public SqlParameter GetSQLParameter()
        {
            SqlParameter importTableParam = new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null);
            importTableParam.TypeName = "PS.udtExtractPatientLifestyle";
            importTableParam.SqlDbType = SqlDbType.Structured;     
            return importTableParam;
        }
    }
}
