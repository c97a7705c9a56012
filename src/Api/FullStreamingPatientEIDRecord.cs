/*
 * Sends a list of strings as a one-column table-valued parameter named @PatientEIDs, typed
 * PS.udtPatientEID. Each string becomes one VarChar(50) row in list order. Rows are built only
 * when a command executes with the parameter and the driver enumerates this object.
 */
using Microsoft.SqlServer.Server;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public class FullStreamingPatientEIDRecord : IEnumerable<SqlDataRecord>
    {
        private List<string> _inputData;
        public FullStreamingPatientEIDRecord(List<string> inputData)
        {
            _inputData = inputData;
        }

        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Create the schema for the rows of the table-valued parameter.
            SqlMetaData[] columnStructure = new SqlMetaData[]{                      
                              new SqlMetaData("EID", SqlDbType.VarChar, 50)
                          };

            foreach (string record in _inputData)
            {
                // Create a new record
                SqlDataRecord sqlRecord = new SqlDataRecord(columnStructure);
                // The string goes in unchanged, and nothing filters the list, so duplicate strings
                // become duplicate rows.
                sqlRecord.SetValue(0, record);
                    
                yield return sqlRecord;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SqlParameter GetSQLParameter()
        {
            // The parameter value is this object itself, so the list is read at execution time,
            // not here.
            SqlParameter importTableParam = new SqlParameter("@PatientEIDs", this); 
            importTableParam.TypeName = "PS.udtPatientEID";
            importTableParam.SqlDbType = SqlDbType.Structured;     
            return importTableParam;
        }
    }
}
