/*
 * Streams extracted staff models to SQL Server as a table-valued parameter of type
 * PS.udtExtractStaff. The provider enumerates the object when the command executes, and each model
 * then becomes an eight-column SqlDataRecord built on shared metadata. The column order must match
 * the table type and the SetValue indexes.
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
    public class FullStreamingStaffRecord : IEnumerable<SqlDataRecord>
    {
        private List<ExtractStaffModel> _inputData;

        public FullStreamingStaffRecord(List<ExtractStaffModel> inputData)
        {
            this._inputData = inputData;
        }

        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // The staff row carries two status pairs: StatusCode with RecordStatus, and
            // MDStatusCode with BPRecordStatus. Each code is a single char and each status an
            // integer.
            SqlMetaData[] columnStructure = new SqlMetaData[8];

            columnStructure[0] = new SqlMetaData("StaffID", SqlDbType.Int);
            columnStructure[1] = new SqlMetaData("StatusCode", SqlDbType.Char, 1);
            columnStructure[2] = new SqlMetaData("RecordStatus", SqlDbType.Int);
            columnStructure[3] = new SqlMetaData("IsDoctor", SqlDbType.Bit);
            columnStructure[4] = new SqlMetaData("MDStatusCode", SqlDbType.Char, 1);
            columnStructure[5] = new SqlMetaData("BPRecordStatus", SqlDbType.Int);
            columnStructure[6] = new SqlMetaData("Created", SqlDbType.DateTime);
            columnStructure[7] = new SqlMetaData("Updated", SqlDbType.DateTime);

            foreach (var item in _inputData)
            {
                SqlDataRecord row = new SqlDataRecord(columnStructure);

                // The model's ID fills StaffID, and indexes 0 to 7 follow the metadata order
                // exactly.
                row.SetValue(0, item.ID);
                row.SetValue(1, item.StatusCode);
                row.SetValue(2, item.RecordStatus);
                row.SetValue(3, item.IsDoctor);
                row.SetValue(4, item.MDStatusCode);
                row.SetValue(5, item.BPRecordStatus);
                row.SetValue(6, item.Created);
                row.SetValue(7, item.Updated);

                yield return row;

            }

        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SqlParameter GetSQLParameter()
        {
            // This stream always passes the object, even for an empty list, unlike the visit and
            // prescription streams, which send null for Count 0.
            SqlParameter param = new SqlParameter("@ImportTable", this) { TypeName = "PS.udtExtractStaff", SqlDbType = System.Data.SqlDbType.Structured };

            return param;
        }
    }

}
