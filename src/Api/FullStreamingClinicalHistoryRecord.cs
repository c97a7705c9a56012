/*
 * Converts extracted clinical-history models into rows for the PS.udtExtractClinicalHistory table
 * type, supplied through @ImportTable. GetSQLParameter passes this object as the value of a
 * structured parameter. When the command runs, SqlClient enumerates it, and GetEnumerator yields
 * one fourteen-column record per model from the stored list as it stands at that time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public class FullStreamingClinicalHistoryRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractClinicalHistoryModel> _inputData;
        public FullStreamingClinicalHistoryRecord(List<ExtractClinicalHistoryModel> inputData)
        {
            _inputData = inputData;
        }
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // This array fixes both the column names and the ordinals, and its order must match
            // the table type. Each SetValue index below must match the position here, from 0 for
            // ClinicalHistoryID to 13 for Updated.
            var columnStructure = new[]{
                new SqlMetaData("ClinicalHistoryID", SqlDbType.Int),
                new SqlMetaData("PatientID", SqlDbType.Int),
                new SqlMetaData("StaffID", SqlDbType.Int),
                new SqlMetaData("YearTranspired", SqlDbType.Int),
                new SqlMetaData("MDDocle", SqlDbType.VarChar,80),
                new SqlMetaData("BPTermID", SqlDbType.Int),
                new SqlMetaData("Reason", SqlDbType.VarChar, 250),
                new SqlMetaData("ProvisionalDiagnosis", SqlDbType.Bit),
                new SqlMetaData("MDActive", SqlDbType.Bit),
                new SqlMetaData("BPStatusCode", SqlDbType.Int),
                new SqlMetaData("MDStatusCode", SqlDbType.Char,1),
                new SqlMetaData("BPRecordStatus", SqlDbType.Int),
                new SqlMetaData("Created", SqlDbType.DateTime),
                new SqlMetaData("Updated", SqlDbType.DateTime),
            };
            foreach (var item in _inputData)
            {
                SqlDataRecord sqlDataRecord = new SqlDataRecord(columnStructure);
                // The model's ID fills ordinal 0, ClinicalHistoryID. PatientID and StaffID follow
                // at 1 and 2, in the same order as the metadata.
                sqlDataRecord.SetValue(0, item.ID);
                sqlDataRecord.SetValue(1, item.PatientID);
                sqlDataRecord.SetValue(2, item.StaffID);
                sqlDataRecord.SetValue(3, item.YearTranspired);
                sqlDataRecord.SetValue(4, item.MDDocle);
                sqlDataRecord.SetValue(5, item.BPTermID);
                sqlDataRecord.SetValue(6, item.Reason);
                // The model's ProvisionDiagnosis property feeds the ProvisionalDiagnosis column.
                // That is a Bit column, like MDActive at ordinal 8, so it takes a boolean value.
                sqlDataRecord.SetValue(7, item.ProvisionDiagnosis);
                sqlDataRecord.SetValue(8, item.MDActive);
                sqlDataRecord.SetValue(9, item.BPStatusCode);
                sqlDataRecord.SetValue(10, item.MDStatusCode);
                sqlDataRecord.SetValue(11, item.BPRecordStatus);
                sqlDataRecord.SetValue(12, item.Created);
                sqlDataRecord.SetValue(13, item.Updated);

                yield return sqlDataRecord;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SqlParameter GetSQLParameter()
        {
            // Passes this enumerator as a structured parameter; an empty list is sent as null,
            // which the procedure receives as a table with zero rows.
            return new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null)
            {
                TypeName = "PS.udtExtractClinicalHistory",
                SqlDbType = SqlDbType.Structured
            };
        }
    }
}
