/*
 * Integration tests that drive the LibDBAzure data helpers against the gateway and MariaDB that
 * Entorno points at. Each test creates its own rows or documents under random ids, reads them back
 * through the library, and where needed checks the raw tables with Entorno.Ejecutar, which runs
 * parameterized SQL outside the library. The shared MyDocContext field targets "db_exteriores"
 * with "3" as its first argument. One test swaps a private static URL of clsDBSQLServer by
 * reflection and puts it back in a finally block, so later tests reach the real endpoint again.
 */
using System.Reflection;
using System.Text;
using LibDBAzure;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelvoRix;
using Xunit;

namespace CyviRix.Tests;

public class LibDBAzureTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own context, all on
    /// the same database.
    /// </summary>
    MyDocContext ctx = new MyDocContext("3", "db_exteriores");

    static int NuevoMedio(string nombre)
    {
        // Random.Shared.Next excludes its upper bound, so ids run from 100000 to int.MaxValue - 1,
        // which makes clashes between repeated runs on the same table unlikely.
        int id = Random.Shared.Next(100000, int.MaxValue);
        Entorno.Ejecutar("Insert Into in_Medios (IDMedio, Medio) Values (@id, @medio)", ("@id", id), ("@medio", nombre));
        return id;
    }

    [Fact]
    public void GetData_MySQLYSQLServer_DevuelvenFilas()
    {
        int id = NuevoMedio("MALL PRUEBA");
        // The interpolated id is an int and yields only digits; the test expects no error, exactly
        // one row and the inserted name.
        clsResponse resp = clsDBMySQL.GetData("3", "db_exteriores", $"Select IDMedio, Medio From in_Medios Where IDMedio = {id}");
        Assert.Null(resp.error1);
        Assert.Equal(1, resp.count);
        Assert.Equal("MALL PRUEBA", resp.data.Rows[0]["Medio"]);

        // An Update through clsDBSQLServer is expected to report the affected rows in count, and
        // the new value is then read straight from the table rather than through the library.
        resp = clsDBSQLServer.GetData("3", "db_exteriores", $"Update in_Medios Set Medio = 'MALL 2' Where IDMedio = {id}");
        Assert.Null(resp.error1);
        Assert.Equal(1, resp.count);
        Assert.Equal("MALL 2", Entorno.Ejecutar("Select Medio From in_Medios Where IDMedio = @id", ("@id", id)));

        // Una llamada al gateway que falla vuelve con el error en error1.
        FieldInfo urlGetData = typeof(clsDBSQLServer).GetField("urlGetData", BindingFlags.NonPublic | BindingFlags.Static);
        // Saves the current address for the finally block; without the restore, every later test
        // in the process would call the broken path.
        object url = urlGetData.GetValue(null);
        urlGetData.SetValue(null, Entorno.Gateway + "/api/noexiste");
        try
        {
            // The unknown path's 404 status is expected to arrive as text in error1, not as an
            // exception.
            Assert.Contains("404", clsDBSQLServer.GetData("3", "db_exteriores", "Select 1").error1);
        }
        finally
        {
            urlGetData.SetValue(null, url);
        }
    }

    [Fact]
    public async Task Gateway_TokenInvalidoYSentenciaFallida_VuelvenEnError1()
    {
        using var http = new HttpClient();
        // Posts straight to /mysql/getdata with a token built from a fixed string, which the test
        // expects to be refused: error1 is set and data is present but holds no rows.
        string body = JsonConvert.SerializeObject(new clsRequest() { dbname = "db_exteriores", sql = "Select 1", token = clsEncriptarAes.EncriptarDefault("000") });
        var respuesta = await http.PostAsync(Entorno.Gateway + "/mysql/getdata", new StringContent(body, Encoding.UTF8, "application/json"));
        clsResponse resp = JsonConvert.DeserializeObject<clsResponse>(await respuesta.Content.ReadAsStringAsync());
        Assert.False(string.IsNullOrEmpty(resp.error1));
        Assert.Empty(resp.data.Rows);

        // A missing table is reported in error1 by GetData, while GetListDocumentsJson is expected
        // to throw with the table name in its message.
        Assert.False(string.IsNullOrEmpty(clsDBMySQL.GetData("3", "db_exteriores", "Select * From tabla_inexistente").error1));
        var ex = Assert.Throws<Exception>(() => ctx.GetListDocumentsJson("Select * From tabla_inexistente"));
        Assert.Contains("tabla_inexistente", ex.Message);
    }

    [Fact]
    public void Documento_SeGuardaSeLeeYSeBorra()
    {
        var cookie = new docSessionCookie() { UsuarioID = "ana", AppID = "CyviRix", IP = "127.0.0.1", ExpirationDate = DateTime.Today.AddDays(1) };
        ctx.InsertUpdate(cookie);
        Assert.Equal("ana", ctx.GetDocument<docSessionCookie>(cookie.id).UsuarioID);
        // The stored TipoClase is docSessionToken, not the C# class name docSessionCookie; this
        // assertion pins that mapping.
        Assert.Equal("docSessionToken", (string)JObject.Parse(ctx.GetDocumentJson(cookie.id))["TipoClase"]);

        // One query feeds three readers: GetListDocumentsJson and GetListDocuments return parsed
        // documents, while GetListDocumentsJsonOld keeps the raw text in a "doc" string field.
        string sql = $"Select CONVERT(doc USING utf8) as doc From tbl_general Where id = '{cookie.id}'";
        Assert.Equal("ana", (string)JArray.Parse(ctx.GetListDocumentsJson(sql))[0]["UsuarioID"]);
        Assert.Equal("ana", ctx.GetListDocuments<docSessionCookie>(sql)[0].UsuarioID);
        Assert.Contains("UsuarioID", (string)JArray.Parse(ctx.GetListDocumentsJsonOld(sql))[0]["doc"]);

        // Once Destroy reports one row removed, each reader must return its empty form: an empty
        // string, null and an empty list.
        Assert.Equal(1, ctx.Destroy(cookie.id));
        Assert.Equal("", ctx.GetDocumentJson(cookie.id));
        Assert.Null(ctx.GetDocument<docSessionCookie>(cookie.id));
        Assert.Empty(ctx.GetListDocuments<docSessionCookie>(sql));
    }

    [Fact]
    public void InsertUpdate_CombinaConElAnteriorYGuardaVersiones()
    {
        // The second write leaves out Nota, and the test expects Token to be replaced while Nota
        // from the first write survives.
        string id = Helpers.GetRecordLocator(10);
        ctx.InsertUpdate("{\"id\":\"" + id + "\",\"TipoClase\":\"docToken\",\"Token\":\"t1\",\"Nota\":\"uno\"}");
        ctx.InsertUpdate("{\"id\":\"" + id + "\",\"TipoClase\":\"docToken\",\"Token\":\"t2\"}");
        JObject doc = JObject.Parse(ctx.GetDocumentJson(id));
        Assert.Equal("t2", (string)doc["Token"]);
        Assert.Equal("uno", (string)doc["Nota"]);
        // Each write adds a row to tbl_general_versiones while tbl_general keeps one row per id;
        // the counts are compared as long because MySQL COUNT returns BIGINT.
        Assert.Equal(2L, Entorno.Ejecutar("Select Count(*) From tbl_general_versiones Where id = @id", ("@id", id)));
        Assert.Equal(1L, Entorno.Ejecutar("Select Count(*) From tbl_general Where id = @id", ("@id", id)));

        // Delete takes the whole document JSON, reports one row, leaves GetDocument returning the
        // default value, and still adds a third version row.
        Assert.Equal(1, ctx.Delete(doc.ToString()));
        Assert.Equal(default(docToken), ctx.GetDocument<docToken>(id));
        Assert.Equal(3L, Entorno.Ejecutar("Select Count(*) From tbl_general_versiones Where id = @id", ("@id", id)));
    }

    [Fact]
    public void InsertUpdate_SinIdOTipoClase_Falla()
    {
        // Both a JSON without id and an object with no class type must throw, with a message
        // naming what is missing.
        Assert.Contains("id", Assert.Throws<Exception>(() => ctx.InsertUpdate("{\"TipoClase\":\"x\"}")).Message);
        Assert.Contains("tipo de clase", Assert.Throws<Exception>(() => ctx.InsertUpdate(new docSinTipoClase())).Message);
    }

    /// <summary>
    /// Has an id but nothing that declares a class type, so it reaches the type check.
    /// </summary>
    class docSinTipoClase
    {
        public string id { get; set; } = "x1";
    }

    [Fact]
    public async Task Helpers_IpYPaisPorElGateway()
    {
        Assert.Equal("127.0.0.1", Helpers.GetWANIPAddess());
        Assert.Equal("127.0.0.1", await Helpers.GetWANIPAddessLite());
        Assert.Equal(504, Helpers.GetComputerCodigoPais());
    }
}
