/*
 * Streams a list of extracted patient models to SQL Server as a table-valued parameter of type
 * PS.udtExtractPatient. GetSQLParameter puts the object itself in the parameter, and the provider
 * enumerates it when the command runs. GetEnumerator then builds one SqlDataRecord per model as it
 * is read, instead of filling a DataTable first. The fifteen metadata entries must match the table
 * type's columns in order and SQL type, and each SetValue index must match the column at that
 * position.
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
    public class FullStreamingPatientRecord : IEnumerable<SqlDataRecord>
    {
        /// <summary>
        /// Only the list reference is stored. Items added or changed before the command runs are
        /// therefore part of the rows sent.
        /// </summary>
        private List<ExtractPatientModel> _inputData;

        public FullStreamingPatientRecord(List<ExtractPatientModel> inputData)
        {
            this._inputData = inputData;
        }

        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Built once for each enumeration and shared by every record, so all rows get the same
            // column shape.
            SqlMetaData[] columnStructure = new SqlMetaData[15];

            columnStructure[0] = new SqlMetaData("PatientID", SqlDbType.Int);
            columnStructure[1] = new SqlMetaData("EID", SqlDbType.VarChar, 50);
            columnStructure[2] = new SqlMetaData("UID", SqlDbType.VarChar, 50);
            columnStructure[3] = new SqlMetaData("ATSI", SqlDbType.SmallInt);
            columnStructure[4] = new SqlMetaData("EthnicCode", SqlDbType.Int);
            columnStructure[5] = new SqlMetaData("GenderCode", SqlDbType.Char, 1);
            columnStructure[6] = new SqlMetaData("SexCode", SqlDbType.Int);
            columnStructure[7] = new SqlMetaData("StatusCode", SqlDbType.Char, 1);
            columnStructure[8] = new SqlMetaData("PatientStatus", SqlDbType.Int);
            columnStructure[9] = new SqlMetaData("MDStatusCode", SqlDbType.Char, 1);
            columnStructure[10] = new SqlMetaData("BPRecordStatus", SqlDbType.Int);
            columnStructure[11] = new SqlMetaData("Veteran", SqlDbType.Bit);
            columnStructure[12] = new SqlMetaData("DateFactor", SqlDbType.Int);
            columnStructure[13] = new SqlMetaData("Created", SqlDbType.DateTime);
            columnStructure[14] = new SqlMetaData("Updated", SqlDbType.DateTime);

            foreach (var item in _inputData)
            {
                // A new record for each model. The yield return passes it to the provider before
                // the next model is read.
                SqlDataRecord row = new SqlDataRecord(columnStructure);

                // The model's ID fills the PatientID column. Reordering these calls without
                // changing the metadata would put values under the wrong columns.
                row.SetValue(0, item.ID);
                row.SetValue(1, item.EID);
                row.SetValue(2, item.UID);
                row.SetValue(3, item.ATSI);
                row.SetValue(4, item.EthnicCode);
                row.SetValue(5, item.GenderCode);
                row.SetValue(6, item.SexCode);
                row.SetValue(7, item.StatusCode);
                row.SetValue(8, item.PatientStatus);
                row.SetValue(9, item.MDStatusCode);
                row.SetValue(10, item.BPRecordStatus);
                row.SetValue(11, item.Veteran);
                row.SetValue(12, item.DateFactor);
                row.SetValue(13, item.Created);
                row.SetValue(14, item.Updated);

                yield return row;

            }

        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The parameter holds this enumerable rather than the rows, so no record is built until
        /// execution. This stream passes the object whatever the list's count, while the visit,
        /// pregnancy, prescription and visit reason streams send null for an empty list.
        /// </summary>
        public SqlParameter GetSQLParameter()
        {
            SqlParameter param = new SqlParameter("@ImportTable", this) { TypeName = "PS.udtExtractPatient", SqlDbType = System.Data.SqlDbType.Structured };
            
            return param;
        }
    }

}
