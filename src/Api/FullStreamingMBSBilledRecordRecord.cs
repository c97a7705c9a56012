/*
 * Streams extracted MBS billed-record models into the PS.udtExtractMBSBilledRecord table type via
 * @ImportTable. GetSQLParameter sets this object as a structured parameter value. SqlClient then
 * enumerates it during execution, and GetEnumerator yields one nine-column record per model,
 * reading the list only at that point.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public class FullStreamingMBSBilledRecordRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractMBSBilledRecordModel> _inputData;
        public FullStreamingMBSBilledRecordRecord(List<ExtractMBSBilledRecordModel> inputData)
        {
            _inputData = inputData;
        }
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // These rows are keyed to a PatientVisitID rather than a PatientID, and Cancelled is a
            // Bit column at ordinal 4. The SetValue indexes must stay aligned with this order.
            var columnStructure = new[]{
                new SqlMetaData("MBSBilledRecordID", SqlDbType.Int),
                new SqlMetaData("PatientVisitID", SqlDbType.Int),
                new SqlMetaData("Date", SqlDbType.DateTime),
                new SqlMetaData("MBSItem", SqlDbType.Int),
                new SqlMetaData("Cancelled", SqlDbType.Bit),
                new SqlMetaData("MDStatusCode", SqlDbType.Char,1),
                new SqlMetaData("BPRecordStatus", SqlDbType.Int),
                new SqlMetaData("Created", SqlDbType.DateTime),
                new SqlMetaData("Updated", SqlDbType.DateTime),
            };
            foreach (var item in _inputData)
            {
                // Each model gets a new record, so yielded rows stay independent. The model's ID
                // fills MBSBilledRecordID at ordinal 0.
                SqlDataRecord sqlDataRecord = new SqlDataRecord(columnStructure);
                sqlDataRecord.SetValue(0, item.ID);
                sqlDataRecord.SetValue(1, item.PatientVisitID);
                sqlDataRecord.SetValue(2, item.Date);
                sqlDataRecord.SetValue(3, item.MBSItem);
                sqlDataRecord.SetValue(4, item.Cancelled);
                sqlDataRecord.SetValue(5, item.MDStatusCode);
                sqlDataRecord.SetValue(6, item.BPRecordStatus);
                sqlDataRecord.SetValue(7, item.Created);
                sqlDataRecord.SetValue(8, item.Updated);

                yield return sqlDataRecord;
            }
        }
        /// <summary>
        /// The non-generic GetEnumerator defers to the generic one, so both produce the same
        /// records.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SqlParameter GetSQLParameter()
        {
            // Passes this enumerator, or null when the list is empty, so the procedure then
            // receives zero rows.
            return new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null)
            {
                TypeName = "PS.udtExtractMBSBilledRecord",
                SqlDbType = SqlDbType.Structured
            };
        }
    }
}
