// Stand-in for the outside HTTP services the code calls: the database gateway (clsDBMySQL,
// clsDBSQLServer) over MariaDB, the caller's IP lookup and the country lookup (Helpers).
using System.Data;
using LibDBAzure;
using MySqlConnector;
using Newtonsoft.Json;

var app = WebApplication.CreateBuilder(args).Build();

string conexionBase = Environment.GetEnvironmentVariable("DBGATEWAY_MYSQL") ?? "Server=127.0.0.1;User ID=cyvirix;Password=cyvirix";
string codigoArea = Environment.GetEnvironmentVariable("DBGATEWAY_CODIGO_AREA") ?? "504";

async Task<IResult> GetData(HttpRequest request)
{
    clsResponse resp = new clsResponse() { data = new DataTable() };
    try
    {
        string body = await new StreamReader(request.Body).ReadToEndAsync();
        clsRequest req = JsonConvert.DeserializeObject<clsRequest>(body);
        resp.format = req.format;
        if (!req.ValidarRequest())
        {
            resp.error1 = "Token inválido";
        }
        else
        {
            var cadena = new MySqlConnectionStringBuilder(conexionBase) { Database = req.dbname };
            using var conexion = new MySqlConnection(cadena.ConnectionString);
            await conexion.OpenAsync();
            using var comando = new MySqlCommand(req.sql, conexion);
            using var lector = await comando.ExecuteReaderAsync();
            resp.data.Load(lector);
            while (!lector.IsClosed && lector.NextResult()) { }
            resp.count = resp.data.Columns.Count > 0 ? resp.data.Rows.Count : Math.Max(lector.RecordsAffected, 0);
        }
    }
    catch (Exception ex)
    {
        resp.error1 = ex.Message;
    }
    return Results.Text(JsonConvert.SerializeObject(resp), "application/json");
}

app.MapPost("/mysql/getdata", GetData);
app.MapPost("/api/SQLServerGetData", GetData);
app.MapGet("/api/getip", (HttpContext ctx) => ctx.Connection.RemoteIpAddress?.MapToIPv4().ToString() ?? "");
app.MapGet("/helpers/getpais", () => Results.Text("[{\"CodigoArea\": " + codigoArea + "}]", "application/json"));

app.Run();
