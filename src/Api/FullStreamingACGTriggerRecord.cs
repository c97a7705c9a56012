/*
 * Streams a list of ACG trigger details to SQL Server as a table-valued parameter with three
 * integer columns. GetSQLParameter passes this object as the parameter value. GetEnumerator builds
 * the rows lazily, only when SqlClient reads the parameter while the command executes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using LanraTec.Data.Api.Entities;

namespace LanraTec.Data.Api
{
    public class FullStreamingACGTriggerRecord : IEnumerable<SqlDataRecord>
    {
        private readonly List<ACGTriggerDetail> _inputData;
        public FullStreamingACGTriggerRecord(List<ACGTriggerDetail> inputData)
        {
            _inputData = inputData;
        }
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // The order of this metadata must match the column order of PS.udtACGTriggerDetail.
            // The SetValue calls below address columns by their positions in this array, 0 to 2.
            var columnStructure = new[]{
                new SqlMetaData("ID", SqlDbType.Int),
                new SqlMetaData("PracticeID", SqlDbType.Int),
                new SqlMetaData("PatientID", SqlDbType.Int)
            };
            foreach (var item in _inputData)
            {
                SqlDataRecord sqlDataRecord = new SqlDataRecord(columnStructure);
                sqlDataRecord.SetValue(0, item.ID);
                sqlDataRecord.SetValue(1, item.PracticeID);
                sqlDataRecord.SetValue(2, item.PatientID);

                yield return sqlDataRecord;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The list is first read here, so a null list passed to the constructor fails at this
        /// call, not when the object is built.
        /// </summary>
        public SqlParameter GetSQLParameter()
        {
            // An empty list is sent as null (not supplied), since a structured parameter with
            // zero rows cannot be streamed from an enumerator.
            return new SqlParameter("@ACGTrigger", _inputData.Any() ? (object)this : null)
            {
                TypeName = "PS.udtACGTriggerDetail",
                SqlDbType = SqlDbType.Structured
            };
        }
    }
}
