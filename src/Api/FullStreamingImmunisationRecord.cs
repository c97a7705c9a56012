/*
 * Sends extracted immunisation models to the PS.udtExtractImmunisation table type as @ImportTable.
 * Records are made lazily: GetEnumerator defines nine columns and yields one record per model
 * whenever the object is enumerated. SqlClient enumerates it while executing the command that
 * carries the parameter from GetSQLParameter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public class FullStreamingImmunisationRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractImmunisationModel> _inputData;
        public FullStreamingImmunisationRecord(List<ExtractImmunisationModel> inputData)
        {
            _inputData = inputData;
        }
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // The column order and types must agree with the table type. VaccineName is declared
            // VarChar(50), and ImmunisationDate is sent as DateTime at ordinal 3.
            var columnStructure = new[]{
                new SqlMetaData("ImmunisationID", SqlDbType.Int),
                new SqlMetaData("PatientID", SqlDbType.Int),
                new SqlMetaData("StaffID", SqlDbType.Int),
                new SqlMetaData("ImmunisationDate", SqlDbType.DateTime),
                new SqlMetaData("VaccineName", SqlDbType.VarChar,50),
                new SqlMetaData("MDStatusCode", SqlDbType.Char,1),
                new SqlMetaData("BPRecordStatus", SqlDbType.Int),
                new SqlMetaData("Created", SqlDbType.DateTime),
                new SqlMetaData("Updated", SqlDbType.DateTime),
            };
            foreach (var item in _inputData)
            {
                SqlDataRecord sqlDataRecord = new SqlDataRecord(columnStructure);
                // Ordinals 0 to 8 follow the metadata array exactly, with the model's ID as
                // ImmunisationID.
                sqlDataRecord.SetValue(0, item.ID);
                sqlDataRecord.SetValue(1, item.PatientID);
                sqlDataRecord.SetValue(2, item.StaffID);
                sqlDataRecord.SetValue(3, item.ImmunisationDate);
                sqlDataRecord.SetValue(4, item.VaccineName);
                sqlDataRecord.SetValue(5, item.MDStatusCode);
                sqlDataRecord.SetValue(6, item.BPRecordStatus);
                sqlDataRecord.SetValue(7, item.Created);
                sqlDataRecord.SetValue(8, item.Updated);

                yield return sqlDataRecord;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SqlParameter GetSQLParameter()
        {
            // With no models the value is null and no enumeration takes place. A null list makes
            // the Count read throw.
            return new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null)
            {
                TypeName = "PS.udtExtractImmunisation",
                SqlDbType = SqlDbType.Structured
            };
        }
    }
}
