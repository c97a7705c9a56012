/*
 * Streams extracted consultation models into the PS.udtExtractConsultation table type as
 * @ImportTable. The object is its own parameter value: GetSQLParameter wraps it. GetEnumerator
 * then lazily yields one eight-column record per model when SqlClient reads it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public class FullStreamingConsultationRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractConsultationModel> _inputData;
        public FullStreamingConsultationRecord(List<ExtractConsultationModel> inputData)
        {
            _inputData = inputData;
        }
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Here MDStatusCode and BPRecordStatus sit at ordinals 3 and 4, and Date comes after
            // them at 5. The SetValue calls follow this order and must change whenever it changes.
            var columnStructure = new[]{
                new SqlMetaData("ConsultationID", SqlDbType.Int),
                new SqlMetaData("PatientID", SqlDbType.Int),
                new SqlMetaData("StaffID", SqlDbType.Int),
                new SqlMetaData("MDStatusCode", SqlDbType.Char,1),
                new SqlMetaData("BPRecordStatus", SqlDbType.Int),
                new SqlMetaData("Date",SqlDbType.DateTime),
                new SqlMetaData("Created", SqlDbType.DateTime),
                new SqlMetaData("Updated", SqlDbType.DateTime),
            };
            foreach (var item in _inputData)
            {
                SqlDataRecord sqlDataRecord = new SqlDataRecord(columnStructure);
                sqlDataRecord.SetValue(0, item.ID);
                sqlDataRecord.SetValue(1, item.PatientID);
                sqlDataRecord.SetValue(2, item.StaffID);
                sqlDataRecord.SetValue(3, item.MDStatusCode);
                sqlDataRecord.SetValue(4, item.BPRecordStatus);
                sqlDataRecord.SetValue(5, item.Date);
                sqlDataRecord.SetValue(6, item.Created);
                sqlDataRecord.SetValue(7, item.Updated);

                yield return sqlDataRecord;
            }
        }

        /// <summary>
        /// The non-generic enumerator returns the generic one, so both interfaces yield the same
        /// records, built the same way.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SqlParameter GetSQLParameter()
        {
            // An empty list gives a null value, so no enumerator is handed to SqlClient. Otherwise
            // the list is read only when the command executes, not here.
            return new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null)
            {
                TypeName = "PS.udtExtractConsultation",
                SqlDbType = SqlDbType.Structured
            };
        }
    }
}
