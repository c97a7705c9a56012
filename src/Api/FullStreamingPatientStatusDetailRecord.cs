/*
 * Streams patient status detail models to SQL Server as the table-valued parameter
 * @PatientStatusDetails of type PS.udtPatientStatusDetail. The provider enumerates the object
 * during command execution, and each model becomes one three-column record at that time. The
 * metadata order must match the table type, and each SetValue index must match it too.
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
    public class FullStreamingPatientStatusDetailRecord : IEnumerable<SqlDataRecord>
    {
        private List<PatientStatusDetailModel> _inputData;

        public FullStreamingPatientStatusDetailRecord(List<PatientStatusDetailModel> inputData)
        {
            this._inputData = inputData;
        }

        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // The three columns are EID as varchar 50, a one-character status code and an integer
            // status, in that order.
            SqlMetaData[] columnStructure = new SqlMetaData[3];
            
            columnStructure[0] = new SqlMetaData("EID", SqlDbType.VarChar, 50);
            columnStructure[1] = new SqlMetaData("StatusCode", SqlDbType.Char, 1);
            columnStructure[2] = new SqlMetaData("PatientStatus", SqlDbType.Int);

            foreach (var item in _inputData)
            {
                SqlDataRecord row = new SqlDataRecord(columnStructure);

                row.SetValue(0, item.EID);
                row.SetValue(1, item.StatusCode);
                row.SetValue(2, item.PatientStatus);

                yield return row;

            }

        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SqlParameter GetSQLParameter()
        {
            // The object itself is the value whatever the list's count, so an empty list is still
            // sent as this enumerable.
            SqlParameter param = new SqlParameter("@PatientStatusDetails", this) { TypeName = "PS.udtPatientStatusDetail", SqlDbType = System.Data.SqlDbType.Structured };

            return param;
        }
    }

}
