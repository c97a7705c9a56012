/*
 * Turns a list of medication extract models into the rows of a SQL Server table-valued parameter,
 * and builds each row only when the driver asks for it. A caller wraps its list in this object and
 * passes the result of GetSQLParameter to a command. When the command runs, the client library
 * enumerates the object through GetEnumerator, and each model is copied into a new 23-column
 * SqlDataRecord. The list is held by reference and read only at that moment, so the rows sent are
 * whatever the list contains when the command executes.
 */
using Microsoft.SqlServer.Server;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using LanraTec.Models.Api;

namespace LanraTec.Data.Api
{
    public class FullStreamingMedicationRecord : IEnumerable<SqlDataRecord>
    {
        /// <summary>
        /// The caller's list, stored without a copy or a null check; a null list makes
        /// GetSQLParameter throw NullReferenceException when it reads Count.
        /// </summary>
        private List<ExtractMedicationModel> _inputData;
        public FullStreamingMedicationRecord(List<ExtractMedicationModel> inputData)
        {
            _inputData = inputData;
        }

        /// <summary>
        /// The schema is rebuilt on every call, so the object can be enumerated again if the
        /// command is executed again. Because of yield return, none of this runs until the driver
        /// first calls MoveNext.
        /// </summary>
        public IEnumerator<SqlDataRecord> GetEnumerator()
        {
            // Create the schema for the rows of the table-valued parameter.
            SqlMetaData[] columnStructure = new SqlMetaData[]{                      
                              new SqlMetaData("MedicationID", SqlDbType.Int),
                              new SqlMetaData("PatientID", SqlDbType.Int),
                              new SqlMetaData("StaffID", SqlDbType.Int),
                              new SqlMetaData("DrugNumber", SqlDbType.Int),
                              new SqlMetaData("Dose", SqlDbType.VarChar, 50),
                              new SqlMetaData("Quantity", SqlDbType.Int),
                              new SqlMetaData("Repeats", SqlDbType.SmallInt),
                              new SqlMetaData("FirstDate", SqlDbType.DateTime),
                              new SqlMetaData("LastDate", SqlDbType.DateTime),
                              new SqlMetaData("CeasedDate", SqlDbType.DateTime),
                              new SqlMetaData("MDDrugStatus", SqlDbType.Char, 1),
                              new SqlMetaData("BPDrugStatus", SqlDbType.Int),
                              new SqlMetaData("MDFrequency", SqlDbType.VarChar, 10),
                              new SqlMetaData("BPFrequency", SqlDbType.Int),
                              new SqlMetaData("MDRoute", SqlDbType.Char, 2),
                              new SqlMetaData("BPRoute", SqlDbType.Int),
                              new SqlMetaData("MDDocle", SqlDbType.VarChar, 80),
                              new SqlMetaData("BPTermID", SqlDbType.Int), 
                              new SqlMetaData("Reason", SqlDbType.VarChar, 250),
                              new SqlMetaData("MDStatusCode", SqlDbType.Char, 1),
                              new SqlMetaData("BPRecordStatus", SqlDbType.Int),
                              new SqlMetaData("Created", SqlDbType.DateTime),
                              new SqlMetaData("Updated", SqlDbType.DateTime)
                          };

            // The driver rejects a structured parameter that yields no rows, so GetSQLParameter
            // sends an empty list as null instead.
            foreach (ExtractMedicationModel record in _inputData)
            {
                // Create a new record
                SqlDataRecord sqlRecord = new SqlDataRecord(columnStructure);

                // Each ordinal is a position in columnStructure: 0 is MedicationID, filled from
                // record.ID, up to 22 for Updated. Table-valued parameter columns are matched to
                // the server type by position, not by name, so adding or moving a column means
                // changing the array, these calls and the server type together.
                sqlRecord.SetValue(0, record.ID);
                sqlRecord.SetValue(1, record.PatientID);
                sqlRecord.SetValue(2, record.StaffID);
                sqlRecord.SetValue(3, record.DrugNumber);
                sqlRecord.SetValue(4, record.Dose);
                sqlRecord.SetValue(5, record.Quantity);
                sqlRecord.SetValue(6, record.Repeats);
                sqlRecord.SetValue(7, record.FirstDate);
                sqlRecord.SetValue(8, record.LastDate);
                sqlRecord.SetValue(9, record.CeasedDate);
                sqlRecord.SetValue(10, record.MDDrugStatus);
                sqlRecord.SetValue(11, record.BPDrugStatus);
                sqlRecord.SetValue(12, record.MDFrequency);
                sqlRecord.SetValue(13, record.BPFrequency);
                sqlRecord.SetValue(14, record.MDRoute);
                sqlRecord.SetValue(15, record.BPRoute);
                sqlRecord.SetValue(16, record.MDDocle);
                sqlRecord.SetValue(17, record.BPTermID); 
                sqlRecord.SetValue(18, record.Reason);
                sqlRecord.SetValue(19, record.MDStatusCode);
                sqlRecord.SetValue(20, record.BPRecordStatus);
                sqlRecord.SetValue(21, record.Created);
                sqlRecord.SetValue(22, record.Updated);
                    
                // A new record is made for each model, so a row already handed to the driver is
                // not overwritten by the next one. If the list is changed while the driver is
                // still pulling rows, the List enumerator throws InvalidOperationException.
                yield return sqlRecord;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SqlParameter GetSQLParameter()
        {
            SqlParameter importTableParam = new SqlParameter("@ImportTable", _inputData.Count > 0 ? (object)this : null); 
            importTableParam.TypeName = "PS.udtExtractMedication";
            importTableParam.SqlDbType = SqlDbType.Structured;     
            return importTableParam;
        }
    }
}
