/*
 * Streams extracted prescription models to SQL Server as a table-valued parameter of type
 * PS.udtExtractPrescription. GetEnumerator builds eighteen-column records lazily, one per model,
 * as the provider reads the parameter during execution. The column metadata, the SetValue indexes
 * and the table type must agree position by position. GetSQLParameter sends null instead of the
 * enumerator when there are no models.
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
    public class FullStreamingPrescriptionRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractPrescriptionModel> _inputData;

        public FullStreamingPrescriptionRecord(List<ExtractPrescriptionModel> inputData)
        {
            this._inputData = inputData;
        }

        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Metadata is built once for each enumeration and reused for every row. Text columns
            // carry their length here, for example DrugName varchar 150 and MDRoute a fixed char
            // 2.
            SqlMetaData[] columnStructure = new SqlMetaData[18];

            columnStructure[0] = new SqlMetaData("PrescriptionID", SqlDbType.Int);
            columnStructure[1] = new SqlMetaData("PatientID", SqlDbType.Int);
            columnStructure[2] = new SqlMetaData("StaffID", SqlDbType.Int);
            columnStructure[3] = new SqlMetaData("DrugNumber", SqlDbType.Int);
            columnStructure[4] = new SqlMetaData("DrugName", SqlDbType.VarChar, 150);
            columnStructure[5] = new SqlMetaData("Strength", SqlDbType.VarChar, 80);
            columnStructure[6] = new SqlMetaData("Dose", SqlDbType.VarChar, 50);
            // Frequency and route each take two columns, an MD text code and a BP integer. Both
            // are filled from the model's separate MD and BP values.
            columnStructure[7] = new SqlMetaData("MDFrequency", SqlDbType.VarChar, 10);
            columnStructure[8] = new SqlMetaData("BPFrequency", SqlDbType.Int);
            columnStructure[9] = new SqlMetaData("MDRoute", SqlDbType.Char, 2);
            columnStructure[10] = new SqlMetaData("BPRoute", SqlDbType.Int);
            columnStructure[11] = new SqlMetaData("Quantity", SqlDbType.Int);
            // Repeats is the only SmallInt column, while Quantity is a full Int.
            columnStructure[12] = new SqlMetaData("Repeats", SqlDbType.SmallInt);
            columnStructure[13] = new SqlMetaData("Date", SqlDbType.DateTime);
            columnStructure[14] = new SqlMetaData("MDStatusCode", SqlDbType.Char, 1);
            columnStructure[15] = new SqlMetaData("BPRecordStatus", SqlDbType.Int);
            columnStructure[16] = new SqlMetaData("Created", SqlDbType.DateTime);
            columnStructure[17] = new SqlMetaData("Updated", SqlDbType.DateTime);

            foreach (var item in _inputData)
            {
                SqlDataRecord row = new SqlDataRecord(columnStructure);

                // The model's ID fills PrescriptionID. Each index from 0 to 17 must match the
                // metadata position declared above.
                row.SetValue(0, item.ID);
                row.SetValue(1, item.PatientID);
                row.SetValue(2, item.StaffID);
                row.SetValue(3, item.DrugNumber);
                row.SetValue(4, item.DrugName);
                row.SetValue(5, item.Strength);
                row.SetValue(6, item.Dose);
                row.SetValue(7, item.MDFrequency);
                row.SetValue(8, item.BPFrequency);
                row.SetValue(9, item.MDRoute);
                row.SetValue(10, item.BPRoute);
                row.SetValue(11, item.Quantity);
                row.SetValue(12, item.Repeats);
                row.SetValue(13, item.Date);
                row.SetValue(14, item.MDStatusCode);
                row.SetValue(15, item.BPRecordStatus);
                row.SetValue(16, item.Created);
                row.SetValue(17, item.Updated);

                // Each record is handed out as soon as it is filled, so a large list is never held
                // twice as rows.
                yield return row;

            }

        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SqlParameter GetSQLParameter()
        {
            // The conditional needs the object cast so that this and null share one type. Count 0
            // sends null, and any larger count sends this enumerable.
            SqlParameter param = new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null) { TypeName = "PS.udtExtractPrescription", SqlDbType = System.Data.SqlDbType.Structured };
           
            return param;
        }
    }

}
