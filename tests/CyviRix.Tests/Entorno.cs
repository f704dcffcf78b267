using System.Runtime.CompilerServices;
using MySqlConnector;

namespace CyviRix.Tests;

// Points the code's service addresses at the gateway stand-in started by stubs/DbGateway/iniciar.sh,
// unless they are already set, and runs the tests' own SQL on its MariaDB with parameters.
static class Entorno
{
    public static string Gateway = Environment.GetEnvironmentVariable("DBGATEWAY_URL") ?? "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("DBGATEWAY_PUERTO") ?? "5080");

    [ModuleInitializer]
    internal static void Iniciar()
    {
        foreach (string nombre in new[] { "DBGATEWAY_URL", "IPLOOKUP_URL", "COUNTRYLOOKUP_URL" })
        {
            Environment.SetEnvironmentVariable(nombre, Environment.GetEnvironmentVariable(nombre) ?? Gateway);
        }
        Environment.SetEnvironmentVariable("DBFUNCTIONS_URL", Environment.GetEnvironmentVariable("DBFUNCTIONS_URL") ?? Gateway + "/api/SQLServerGetData");
    }

    public static object Ejecutar(string sql, params (string, object)[] parametros)
    {
        using var conexion = new MySqlConnection(Environment.GetEnvironmentVariable("DBGATEWAY_MYSQL_PRUEBAS") ?? "Server=127.0.0.1;User ID=cyvirix;Password=cyvirix;Database=db_exteriores");
        conexion.Open();
        using var comando = new MySqlCommand(sql, conexion);
        foreach (var (nombre, valor) in parametros)
        {
            comando.Parameters.AddWithValue(nombre, valor);
        }
        return comando.ExecuteScalar();
    }
}
