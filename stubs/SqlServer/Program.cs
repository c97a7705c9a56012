// Stands in for SQL Server: listens for TDS 7.4 clients (System.Data.SqlClient, EF6) on 127.0.0.1 and does the work
// in PostgreSQL. `Initial Catalog` picks the PostgreSQL database; procedures are PostgreSQL functions of the same
// schema and name; EF's T-SQL is rewritten token by token (see Rewriter). Started by stubs/start.sh.
// Environment: SQLSTUB_PORT (default 14330), PGSTUB_PORT (default 55432), SQLSTUB_LOG=1 logs each request to stderr.
using System.Net;
using System.Net.Sockets;
using SqlServerStub;

int port = int.Parse(Environment.GetEnvironmentVariable("SQLSTUB_PORT") ?? "14330");
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, PostgreSQL on 127.0.0.1:{Session.PgPort}");
while (true)
{
    var client = listener.AcceptTcpClient();
    client.NoDelay = true;
    new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
}
