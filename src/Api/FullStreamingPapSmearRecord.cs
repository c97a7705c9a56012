/*
 * Maps Pap smear extract models onto the rows of an 11-column table-valued parameter for SQL
 * Server. The caller passes the @ImportTable parameter from GetSQLParameter to a command. When
 * that command executes, the driver walks GetEnumerator, which turns each model into a
 * SqlDataRecord on demand, in list order. The list is held by reference rather than copied, and an
 * empty list is sent as null rather than as a table with no rows.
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
    public class FullStreamingPapSmearRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractPapSmearModel> _inputData;
        public FullStreamingPapSmearRecord(List<ExtractPapSmearModel> inputData)
        {
            _inputData = inputData;
        }

        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Create the schema for the rows of the table-valued parameter.
            SqlMetaData[] columnStructure = new SqlMetaData[]{                      
                              new SqlMetaData("PatientID", SqlDbType.Int),    
                              new SqlMetaData("PapSmearID", SqlDbType.Int),                                                            
                              new SqlMetaData("StaffID", SqlDbType.Int),
                              new SqlMetaData("PapDate", SqlDbType.DateTime),
                              new SqlMetaData("MDPapCode", SqlDbType.Char, 1),
                              new SqlMetaData("BPPapCode", SqlDbType.Int),
                              new SqlMetaData("HPV", SqlDbType.Bit),
                              new SqlMetaData("EndOcx", SqlDbType.Bit),
                              new SqlMetaData("Created", SqlDbType.DateTime),
                              new SqlMetaData("Updated", SqlDbType.DateTime),
                              new SqlMetaData("OptOut", SqlDbType.Bit)
                          };

            foreach (ExtractPapSmearModel record in _inputData)
            {
                // Create a new record
                SqlDataRecord sqlRecord = new SqlDataRecord(columnStructure);
                                
                // Unlike the medication and observation rows, PatientID comes first here, and the
                // model's ID goes second at ordinal 1 under PapSmearID. The order follows this
                // file's columnStructure and the server type, not the order of the model's
                // properties.
                sqlRecord.SetValue(0, record.PatientID);
                sqlRecord.SetValue(1, record.ID);
                sqlRecord.SetValue(2, record.StaffID);
                sqlRecord.SetValue(3, record.PapDate);
                sqlRecord.SetValue(4, record.MDPapCode);
                sqlRecord.SetValue(5, record.BPPapCode);
                // HPV, EndOcx and OptOut are the Bit columns, at ordinals 6, 7 and 10. OptOut sits
                // last, after Updated, so the server type must list it last as well.
                sqlRecord.SetValue(6, record.HPV);
                sqlRecord.SetValue(7, record.EndOcx);
                sqlRecord.SetValue(8, record.Created);
                sqlRecord.SetValue(9, record.Updated);                
                sqlRecord.SetValue(10, record.OptOut);                
                    
                yield return sqlRecord;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The value is this object only when the list has at least one model; otherwise it is
        /// null. Rows are built when the command runs, not here.
        /// </summary>
        public SqlParameter GetSQLParameter()
        {
            SqlParameter importTableParam = new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null); 
            importTableParam.TypeName = "PS.udtExtractPapSmear";
            importTableParam.SqlDbType = SqlDbType.Structured;     
            return importTableParam;
        }
    }
}
