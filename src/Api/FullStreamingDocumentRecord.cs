/*
 * Feeds extracted document models into the PS.udtExtractDocument table type through @ImportTable.
 * GetSQLParameter wraps this object as a structured parameter value. During execution SqlClient
 * calls GetEnumerator, which builds thirteen column definitions once per pass and yields a new
 * record for each model in list order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using LanraTec.Models.Api;
using System;

namespace LanraTec.Data.Api
{
    public class FullStreamingDocumentRecord : IEnumerable<SqlDataRecord>
    {
        /// <summary>
        /// Only a reference to the caller's list is kept. The rows sent reflect the list's contents
        /// when the command runs, not when this object was created.
        /// </summary>
        private List<ExtractDocumentModel> _inputData;

        public FullStreamingDocumentRecord(List<ExtractDocumentModel> inputData)
        {
            _inputData = inputData;
        }
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // PatientID comes before DocumentID here, so the model's ID goes to ordinal 1.
            // CheckedByID and CheckedDate sit at 9 and 10, between the notation columns and the
            // timestamps.
            var columnStructure = new[]{
                new SqlMetaData("PatientID", SqlDbType.Int),
                new SqlMetaData("DocumentID", SqlDbType.Int),
                new SqlMetaData("Category", SqlDbType.VarChar,50),
                new SqlMetaData("DateReceived", SqlDbType.DateTime),
                new SqlMetaData("MDStatusCode", SqlDbType.Char,1),
                new SqlMetaData("BPRecordStatus", SqlDbType.Int),
                new SqlMetaData("DocumentFrom", SqlDbType.VarChar,100),
                new SqlMetaData("MDNotation", SqlDbType.Char,1),
                new SqlMetaData("BPNotation", SqlDbType.Int),
                new SqlMetaData("CheckedByID", SqlDbType.Int),
                new SqlMetaData("CheckedDate", SqlDbType.DateTime),
                new SqlMetaData("Created", SqlDbType.DateTime),
                new SqlMetaData("Updated", SqlDbType.DateTime),
            };
            foreach (var item in _inputData)
            {
                // Each model gets a separate record, so records already yielded do not change when
                // later models are written.
                SqlDataRecord sqlDataRecord = new SqlDataRecord(columnStructure);
                sqlDataRecord.SetValue(0, item.PatientID);
                sqlDataRecord.SetValue(1, item.ID);
                sqlDataRecord.SetValue(2, item.Category);
                sqlDataRecord.SetValue(3, item.DateReceived);
                sqlDataRecord.SetValue(4, item.MDStatusCode);
                sqlDataRecord.SetValue(5, item.BPRecordStatus);
                sqlDataRecord.SetValue(6, item.DocumentFrom);
                sqlDataRecord.SetValue(7, item.MDNotation);
                sqlDataRecord.SetValue(8, item.BPNotation);
                sqlDataRecord.SetValue(9, item.CheckedByID);
                sqlDataRecord.SetValue(10, item.CheckedDate);
                sqlDataRecord.SetValue(11, item.Created);
                sqlDataRecord.SetValue(12, item.Updated);

                yield return sqlDataRecord;
            }
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SqlParameter GetSQLParameter()
        {
            // An empty list is sent as null, so the table parameter arrives with no rows.
            return new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null)
            {
                TypeName = "PS.udtExtractDocument",
                SqlDbType = SqlDbType.Structured
            };
        }
    }
}
