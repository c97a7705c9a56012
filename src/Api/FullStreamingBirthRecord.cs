/*
 * Streams extracted birth models into the PS.udtExtractBirth table type as @ImportTable. Rows are
 * produced lazily: GetEnumerator builds eight column definitions and yields one record per model
 * each time it is enumerated. That enumeration happens when SqlClient reads the structured
 * parameter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public class FullStreamingBirthRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractBirthModel> _inputData;
        public FullStreamingBirthRecord(List<ExtractBirthModel> inputData)
        {
            _inputData = inputData;
        }
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // The definitions are rebuilt on every GetEnumerator call. Enumerating the object a
            // second time, for instance when a command runs again with the same parameter, yields
            // the list's current contents again.
            var columnStructure = new[]{
                new SqlMetaData("BirthID", SqlDbType.Int),
                new SqlMetaData("PatientID", SqlDbType.Int),
                new SqlMetaData("PregnancyID", SqlDbType.Int),
                new SqlMetaData("Weight", SqlDbType.Int),
                new SqlMetaData("MDStatusCode", SqlDbType.Char, 1),
                new SqlMetaData("BPRecordStatus", SqlDbType.Int),
                new SqlMetaData("Created", SqlDbType.DateTime),
                new SqlMetaData("Updated", SqlDbType.DateTime),
            };
            foreach (var item in _inputData)
            {
                SqlDataRecord sqlDataRecord = new SqlDataRecord(columnStructure);
                sqlDataRecord.SetValue(0, item.ID);
                sqlDataRecord.SetValue(1, item.PatientID);
                sqlDataRecord.SetValue(2, item.PregnancyID);
                sqlDataRecord.SetValue(3, item.Weight);
                sqlDataRecord.SetValue(4, item.MDStatusCode);
                sqlDataRecord.SetValue(5, item.BPRecordStatus);
                sqlDataRecord.SetValue(6, item.Created);
                sqlDataRecord.SetValue(7, item.Updated);

                yield return sqlDataRecord;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// For an empty list the value is null instead of this object, so SqlClient never
        /// enumerates an empty sequence. A null list makes the Count read throw
        /// NullReferenceException.
        /// </summary>
        public SqlParameter GetSQLParameter()
        {
            return new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null)
            {
                TypeName = "PS.udtExtractBirth",
                SqlDbType = SqlDbType.Structured
            };
        }
    }
}
