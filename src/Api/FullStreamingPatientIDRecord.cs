/*
 * Sends a list of integers as a one-column table-valued parameter named @PatientIDs, typed
 * PS.udtPatientID. Each integer becomes one Int row in list order. Rows are built lazily when a
 * command executes with the parameter and the driver enumerates this object.
 */
using Microsoft.SqlServer.Server;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public class FullStreamingPatientIDRecord : IEnumerable<SqlDataRecord>
    {
        private List<int> _inputData;
        public FullStreamingPatientIDRecord(List<int> inputData)
        {
            _inputData = inputData;
        }

        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Create the schema for the rows of the table-valued parameter.
            SqlMetaData[] columnStructure = new SqlMetaData[]{                      
                              new SqlMetaData("PatientID", SqlDbType.Int)
                          };

            foreach (int record in _inputData)
            {
                // Create a new record
                SqlDataRecord sqlRecord = new SqlDataRecord(columnStructure);
                // Each int is boxed by SetValue and written to ordinal 0. Duplicates in the list
                // become duplicate rows, since nothing removes them.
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
            // The value is this object, so the rows reflect the list's contents when the command
            // runs.
            SqlParameter patientIdsParam = new SqlParameter("@PatientIDs", this); 
            patientIdsParam.TypeName = "PS.udtPatientID";
            patientIdsParam.SqlDbType = SqlDbType.Structured;     
            return patientIdsParam;
        }
    }
}
