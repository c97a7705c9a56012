/*
 * Sends extracted appointment-date models to the PS.udtExtractAppointmentDate table type through
 * @ImportTable. GetSQLParameter returns a structured parameter whose value is this object.
 * SqlClient later calls GetEnumerator, which builds the eleven column definitions and yields one
 * record per model in list order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public class FullStreamingAppointmentDateRecord : IEnumerable<SqlDataRecord>
    {
        /// <summary>
        /// The caller's list is held by reference, so models added or removed before the command
        /// runs are included or dropped. Changing the list during enumeration makes the List
        /// enumerator throw InvalidOperationException.
        /// </summary>
        private List<ExtractAppointmentDateModel> _inputData;
        public FullStreamingAppointmentDateRecord(List<ExtractAppointmentDateModel> inputData)
        {
            _inputData = inputData;
        }
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            var columnStructure = new[]{
                new SqlMetaData("AppointmentDateID", SqlDbType.Int),
                new SqlMetaData("PatientID", SqlDbType.Int),
                new SqlMetaData("StaffID", SqlDbType.Int),
                new SqlMetaData("AppointmentDate", SqlDbType.DateTime),
                new SqlMetaData("MDFlag", SqlDbType.Int),
                new SqlMetaData("BPAppointmentCode", SqlDbType.Int),
                new SqlMetaData("Location", SqlDbType.VarChar, 100),
                new SqlMetaData("MDStatusCode", SqlDbType.Char,1),
                new SqlMetaData("BPRecordStatus", SqlDbType.Int),
                new SqlMetaData("Created", SqlDbType.DateTime),
                new SqlMetaData("Updated", SqlDbType.DateTime),
            };
            // Each model gets a fresh SqlDataRecord, so a record that has already been yielded
            // keeps its own values instead of being overwritten by the next row.
            foreach (var item in _inputData)
            {
                SqlDataRecord sqlDataRecord = new SqlDataRecord(columnStructure);
                // The model's ID fills ordinal 0, AppointmentDateID. Every index must match the
                // position of its SqlMetaData entry above.
                sqlDataRecord.SetValue(0, item.ID);
                sqlDataRecord.SetValue(1, item.PatientID);
                sqlDataRecord.SetValue(2, item.StaffID);
                sqlDataRecord.SetValue(3, item.AppointmentDate);
                sqlDataRecord.SetValue(4, item.MDFlag);
                sqlDataRecord.SetValue(5, item.BPAppointmentCode);
                sqlDataRecord.SetValue(6, item.Location);
                sqlDataRecord.SetValue(7, item.MDStatusCode);
                sqlDataRecord.SetValue(8, item.BPRecordStatus);
                sqlDataRecord.SetValue(9, item.Created);
                sqlDataRecord.SetValue(10, item.Updated);

                yield return sqlDataRecord;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SqlParameter GetSQLParameter()
        {
            // An empty list is sent as null; enumeration happens only when the command runs, so
            // the list must stay unchanged until then.
            return new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null)
            {
                TypeName = "PS.udtExtractAppointmentDate",
                SqlDbType = SqlDbType.Structured
            };
        }
    }
}
