/*
 * Turns extracted allergic-reaction models into rows for the PS.udtExtractAllergicReaction table
 * type, passed as @ImportTable. The constructor only keeps a reference to the caller's list.
 * GetEnumerator walks that list on each enumeration and creates one eleven-column record per
 * model. GetSQLParameter hands this object to SqlClient, so the walk happens when the command
 * executes.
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
    public class FullStreamingAllergicReactionRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractAllergicReactionModel> _inputData;
        public FullStreamingAllergicReactionRecord(List<ExtractAllergicReactionModel> inputData)
        {
            _inputData = inputData;
        }
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // The SetValue indexes refer to the positions in this array. PatientID is column 0 and
            // the model's ID goes to column 1, AllergicReactionID. If either side is reordered,
            // values can land in the wrong columns.
            var columnStructure = new[]{
                new SqlMetaData("PatientID", SqlDbType.Int),
                new SqlMetaData("AllergicReactionID", SqlDbType.Int),
                new SqlMetaData("StaffID", SqlDbType.Int),
                new SqlMetaData("AllergyType", SqlDbType.Int),
                new SqlMetaData("AllergicTo", SqlDbType.VarChar,50),
                new SqlMetaData("Reaction", SqlDbType.VarChar,50),
                new SqlMetaData("Severity", SqlDbType.Int),
                new SqlMetaData("MDStatusCode", SqlDbType.Char,1),
                new SqlMetaData("BPRecordStatus", SqlDbType.Int),
                new SqlMetaData("Created", SqlDbType.DateTime),
                new SqlMetaData("Updated", SqlDbType.DateTime),
            };
            foreach (var item in _inputData)
            {
                // A null or empty reaction is sent as an empty string, so the Reaction column
                // never receives null. For example, a model with Reaction == null produces "" at
                // ordinal 5. AllergicTo gets no such substitution.
                string Reaction = !string.IsNullOrEmpty(item.Reaction) ? item.Reaction : "";
                SqlDataRecord sqlDataRecord = new SqlDataRecord(columnStructure);
                sqlDataRecord.SetValue(0, item.PatientID);
                sqlDataRecord.SetValue(1, item.ID);
                sqlDataRecord.SetValue(2, item.StaffID);
                sqlDataRecord.SetValue(3, item.AllergyType);
                sqlDataRecord.SetValue(4, item.AllergicTo);
                sqlDataRecord.SetValue(5, Reaction);
                sqlDataRecord.SetValue(6, item.Severity);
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
            // As for the ACG trigger parameter, an empty list is sent as null, since a structured
            // parameter with zero rows cannot be streamed from an enumerator.
            return new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null)
            {
                TypeName = "PS.udtExtractAllergicReaction",
                SqlDbType = SqlDbType.Structured
            };
        }
    }
}
