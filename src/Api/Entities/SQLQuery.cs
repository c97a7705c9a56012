/*
 * Holds a table id, query text and integer query type.
 */
namespace LanraTec.Data.Api.Entities
{
    public class SQLQuery
    { 
        public int TableID { get; set; }

        public string Query { get; set; }

        public int QueryType { get; set; }
    }
}
