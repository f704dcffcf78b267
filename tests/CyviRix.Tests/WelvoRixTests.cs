/*
 * Unit tests for the WelvoRix helpers: AES tokens, strings, bytes and files, random keys, pivot
 * tables built from lists and DataTables, JSON and CSV conversion, file encoding detection, day
 * and month names, small helpers, the messenger and NotifyBase. File tests work in a fresh
 * temporary folder from Temporal, so tests do not share files. Failure cases use Cortado, which
 * drops the last byte of the base64 ciphertext, to force a decryption error. Several tests check
 * that errors reach the caller as exceptions rather than as empty results or error text.
 */
using System.Data;
using System.Security.Cryptography;
using System.Text;
using WelvoRix;
using Xunit;

namespace CyviRix.Tests;

public class WelvoRixTests
{
    // El texto cifrado sin su último byte: el descifrado siempre falla.
    static string Cortado(string cifrado) => Convert.ToBase64String(Convert.FromBase64String(cifrado)[..^1]);

    static string Temporal()
    {
        // The GUID in N format is 32 hex digits with no hyphens, which gives a unique folder name;
        // the folder is not deleted afterwards.
        string dir = Path.Combine(Path.GetTempPath(), "welvorix_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void ValToken_AceptaMinutoActualYAnterior_NoMasAntiguo()
    {
        // ValToken must accept the current UTC minute and the one before, but not two minutes
        // back. The time text is hour then minute with no padding, so 9:05 gives "95".
        Assert.True(clsEncriptarAes.ValToken(clsEncriptarAes.CrearToken()));
        var anterior = DateTime.UtcNow.AddMinutes(-1);
        Assert.True(clsEncriptarAes.ValToken(clsEncriptarAes.EncriptarDefault(anterior.Hour.ToString() + anterior.Minute.ToString())));
        var viejo = DateTime.UtcNow.AddMinutes(-2);
        Assert.False(clsEncriptarAes.ValToken(clsEncriptarAes.EncriptarDefault(viejo.Hour.ToString() + viejo.Minute.ToString())));
        Assert.True(clsEncriptarAes.ValToken2(clsEncriptarAes.CrearToken2()));
        // ValToken2 accepts its own CrearToken2 output but must reject a default-encrypted fixed
        // string.
        Assert.False(clsEncriptarAes.ValToken2(clsEncriptarAes.EncriptarDefault("000")));
        var ahora = DateTime.UtcNow;
        // Same time text as a passing token but encrypted with another key, so only the key is
        // different.
        Assert.False(clsEncriptarAes.ValToken(clsEncriptarAes.Encrypt(ahora.Hour.ToString() + ahora.Minute.ToString(), "otra clave")));
    }

    [Fact]
    public void Archivo_EncriptaYDesencripta()
    {
        string dir = Temporal();
        string original = Path.Combine(dir, "a.txt"), cifrado = Path.Combine(dir, "a.enc"), salida = Path.Combine(dir, "a.out");
        File.WriteAllText(original, "censo de vallas ñ");
        // The path overload writes ciphertext to a second file; Decrypt with false writes
        // plaintext to a third, and the ñ must survive the round trip.
        clsEncriptarAes.Encrypt(original, cifrado, "clave");
        Assert.NotEqual(File.ReadAllBytes(original), File.ReadAllBytes(cifrado));
        clsEncriptarAes.Decrypt(cifrado, salida, "clave", false);
        Assert.Equal("censo de vallas ñ", File.ReadAllText(salida));

        // With true as the fourth argument, the original path ends up holding ciphertext and no
        // file is left at the target path.
        clsEncriptarAes.Encrypt(original, cifrado, "clave", true);
        Assert.False(File.Exists(cifrado));
        Assert.NotEqual("censo de vallas ñ", File.ReadAllText(original));

        // Si el cifrado falla, el error llega al que llama y el original no se borra.
        File.WriteAllText(original, "censo de vallas ñ");
        // The target folder does not exist, so the write fails with DirectoryNotFoundException,
        // and the plaintext written just before must still be in the original.
        Assert.Throws<DirectoryNotFoundException>(() => clsEncriptarAes.Encrypt(original, Path.Combine(dir, "no", "a.enc"), "clave", true));
        Assert.Equal("censo de vallas ñ", File.ReadAllText(original));
    }

    [Fact]
    public void Bytes_EncriptanYDesencriptan_ClaveIncorrectaFalla()
    {
        byte[] datos = Encoding.UTF8.GetBytes("datos del censo");
        // Three byte APIs must each round-trip: with a password, with the default key, and the Old
        // variant. A wrong password must throw CryptographicException or a subclass, which is why
        // ThrowsAny is used.
        Assert.Equal(datos, clsEncriptarAes.DecryptBytes(clsEncriptarAes.EncryptBytes(datos, "pw1"), "pw1"));
        Assert.Equal(datos, clsEncriptarAes.DecryptBytesDefault(clsEncriptarAes.EncryptBytesDefault(datos)));
        Assert.Equal(datos, clsEncriptarAes.DecryptBytesOld(clsEncriptarAes.EncryptBytesOld(datos, "pw1"), "pw1"));
        Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => clsEncriptarAes.DecryptBytes(clsEncriptarAes.EncryptBytes(datos, "pw1"), "otra"));
    }

    [Fact]
    public void Cadenas_EncriptanConClaveYSalt()
    {
        // String round trips for each helper; EncryptService is the one that takes a 16-character
        // key and no salt.
        Assert.Equal("hola", clsEncriptarAes.DeEncriptarDefault(clsEncriptarAes.EncriptarDefault("hola")));
        Assert.Equal("hola", clsEncriptarAes.DecryptV2(clsEncriptarAes.EncryptV2("hola", "k", "salt1234"), "k", "salt1234"));
        // Un descifrado que falla lanza el error en vez de devolverlo como texto.
        Assert.ThrowsAny<CryptographicException>(() => clsEncriptarAes.DecryptV2(Cortado(clsEncriptarAes.EncryptV2("hola", "k", "salt1234")), "k", "salt1234"));
        // clsFirmar.Decrypt is held to the same rule as DecryptV2: truncated ciphertext throws.
        Assert.ThrowsAny<CryptographicException>(() => clsFirmar.Decrypt(Cortado(clsFirmar.Encrypt("hola", "k", "salt1234")), "k", "salt1234"));
        Assert.Equal("hola", EncryptService.Decrypt(EncryptService.Encrypt("hola", "0123456789abcdef"), "0123456789abcdef"));
        Assert.Equal("hola", clsFirmar.Decrypt(clsFirmar.Encrypt("hola", "k", "salt1234"), "k", "salt1234"));
        Assert.Equal("hola", clsFirmar.DecryptV2(clsFirmar.EncryptV2("hola", "k"), "k"));
    }

    [Fact]
    public void LlaveAleatoria_YSuFormaDummy()
    {
        // Each of the eight characters must have a code from 60 to 124 inclusive; the dummy form
        // must differ from the key and convert back to it exactly.
        string llave = clsEncriptarAes.CrearLlaveAleatoria(8);
        Assert.Equal(8, llave.Length);
        Assert.All(llave, c => Assert.InRange((int)c, 60, 124));
        string dummy = clsEncriptarAes.ConvertLLaveToDummy(llave);
        Assert.NotEqual(llave, dummy);
        Assert.Equal(llave, clsEncriptarAes.ConvertDummyToKey(dummy));
    }

    [Fact]
    public void ArchivoDeBytes_SeGuardaYCargaEncriptado()
    {
        string dir = Temporal();
        byte[] datos = Encoding.UTF8.GetBytes("foto");
        // On success "OK" comes back, and with encryption on the file must not hold the plain
        // bytes; loading with the same password returns them.
        Assert.Equal("OK", clsEncriptarAes.GuardarBytesAArchivo(datos, "f.bin", dir, true, "pw"));
        Assert.NotEqual(datos, File.ReadAllBytes(Path.Combine(dir, "f.bin")));
        Assert.Equal(datos, clsEncriptarAes.LoadBytesFromArchivo("f.bin", dir, true, "pw"));
        Assert.True(clsEncriptarAes.SaveBytes(Path.Combine(dir, "g.bin"), datos));
        // SaveBytes returns false on a second call for a path that already exists, and LoadBytes
        // still returns the data.
        Assert.False(clsEncriptarAes.SaveBytes(Path.Combine(dir, "g.bin"), datos));
        Assert.Equal(datos, clsEncriptarAes.LoadBytes(Path.Combine(dir, "g.bin")));
    }

    /// <summary>
    /// Row type for the list pivot: Anio gives the columns, Mes the rows and Monto the values.
    /// </summary>
    class Venta
    {
        public string Mes { get; set; }
        public int Anio { get; set; }
        public double Monto { get; set; }
    }

    [Fact]
    public void TablaDinamica_Lista_SumaYPromedioConTotales()
    {
        var lista = new List<Venta>
        {
            new Venta { Mes = "ENE", Anio = 2023, Monto = 10 },
            new Venta { Mes = "ENE", Anio = 2023, Monto = 20 },
            new Venta { Mes = "FEB", Anio = 2024, Monto = 5 },
        };
        // Column names are C_ plus the column value. ENE sums 10+20=30 under C_2023 and gets 0
        // under C_2024, where it has no sale, and the _TOTAL row holds 30+5=35.
        DataTable suma = clsPivotLinq.ConstruirTablaDinamica(lista, "Anio", "Mes", "Monto");
        DataRow ene = suma.Select("Mes = 'ENE'")[0];
        Assert.Equal(30.0, ene["C_2023"]);
        Assert.Equal(0.0, ene["C_2024"]);
        Assert.Equal(30.0, ene["TOTAL"]);
        DataRow total = suma.Select("Mes = '_TOTAL'")[0];
        Assert.Equal(35.0, total["TOTAL"]);

        // In averaging mode ENE 2023 is (10+20)/2=15, and the AVG column averages the row's two
        // year columns, (15+0)/2=7.5.
        DataTable promedio = clsPivotLinq.ConstruirTablaDinamica(lista, "Anio", "Mes", "Monto", true, true, "C_", "AVG");
        Assert.Equal(15.0, promedio.Select("Mes = 'ENE'")[0]["C_2023"]);
        Assert.Equal(7.5, promedio.Select("Mes = 'ENE'")[0]["AVG"]);
    }

    [Fact]
    public void TablaDinamica_DataTable_SegunTiposDeColumna()
    {
        DataTable origen = new DataTable();
        origen.Columns.Add("Zona", typeof(string));
        origen.Columns.Add("Mes", typeof(long));
        origen.Columns.Add("Monto", typeof(int));
        origen.Rows.Add("NORTE", 1L, 4);
        origen.Rows.Add("NORTE", 1L, 6);
        origen.Rows.Add("SUR", 2L, 3);
        // Zona keys the columns, so the first row has NORTE 4+6=10; the bottom-right cell is the
        // grand total 10+3=13.
        DataTable dt = origen.ConstruirTablaDinamica("Zona", "Mes", "Monto");
        Assert.Equal(10.0, dt.Rows[0]["C_NORTE"]);
        Assert.Equal(13.0, dt.Rows[dt.Rows.Count - 1][dt.Columns.Count - 1]);

        DataTable fecha = new DataTable();
        fecha.Columns.Add("Dia", typeof(DateTime));
        fecha.Columns.Add("Zona", typeof(bool));
        fecha.Columns.Add("Monto", typeof(double));
        fecha.Rows.Add(DateTime.Today, true, 1.0);
        // A DateTime column key with a bool row key must give a table with no columns, not an
        // exception.
        Assert.Empty(fecha.ConstruirTablaDinamica("Dia", "Zona", "Monto").Columns);

        // Un error al construirla llega al que llama, no como una tabla vacía.
        DataTable grande = new DataTable();
        grande.Columns.Add("Zona", typeof(string));
        grande.Columns.Add("Mes", typeof(long));
        grande.Columns.Add("Monto", typeof(int));
        // 5000000000 is larger than int.MaxValue (2147483647), and the test expects the
        // OverflowException to reach the caller.
        grande.Rows.Add("NORTE", 5000000000L, 1);
        Assert.Throws<OverflowException>(() => grande.ConstruirTablaDinamica("Zona", "Mes", "Monto"));

        // Two times on one day add into one day column, with a string and with an int row key.
        foreach (object[] zonas in new[] { new object[] { "NORTE", "SUR" }, new object[] { 1, 2 } })
        {
            DataTable dias = new DataTable();
            dias.Columns.Add("Fecha", typeof(DateTime));
            dias.Columns.Add("Zona", zonas[0].GetType());
            dias.Columns.Add("Monto", typeof(double));
            // 8:00 and 17:30 on 1 March both go into C_01_03_24 (day, month, two-digit year),
            // 1.5+2.0=3.5, and the other zone's 4.0 goes into C_02_03_24.
            dias.Rows.Add(new DateTime(2024, 3, 1, 8, 0, 0), zonas[0], 1.5);
            dias.Rows.Add(new DateTime(2024, 3, 1, 17, 30, 0), zonas[0], 2.0);
            dias.Rows.Add(new DateTime(2024, 3, 2, 9, 0, 0), zonas[1], 4.0);
            dt = dias.ConstruirTablaDinamica("Fecha", "Zona", "Monto");
            // Four columns: the row key, two day columns and TOTAL. The third row is the totals
            // row: 3.5 under the first day and 3.5+4.0=7.5 overall.
            Assert.Equal(4, dt.Columns.Count);
            Assert.Equal(3.5, dt.Rows[0]["C_01_03_24"]);
            Assert.Equal(4.0, dt.Rows[1]["C_02_03_24"]);
            Assert.Equal(3.5, dt.Rows[2]["C_01_03_24"]);
            Assert.Equal(7.5, dt.Rows[2]["TOTAL"]);
        }
    }

    [Fact]
    public void JsonToCSV_ClaveQueFaltaDejaCampoVacio()
    {
        // The second object has no Edad: the CSV keeps the column with an empty field and ends
        // lines with a bare newline, the filter "nombre" matches Nombre whatever its case, and the
        // HTML shows the gap as an empty cell.
        string json = "[{\"Nombre\":\"Ana\",\"Edad\":30},{\"Nombre\":\"Luis\"}]";
        Assert.Equal("Nombre,Edad\nAna,30\nLuis,\n", Helpers.JsonToCSV(json, ""));
        Assert.Equal("Nombre\nAna\nLuis\n", Helpers.JsonToCSV(json, "nombre"));
        Assert.Equal("<table><thead><tr><th>Nombre</th><th>Edad</th></tr></thead><tbody><tr><td>Ana</td><td>30</td></tr><tr><td>Luis</td><td></td></tr></tbody></table>", Helpers.JsonToHTML(json, null));
    }

    [Fact]
    public void CSVToDataTable_TiposDeLaSegundaLinea_YErrorDaTablaVacia()
    {
        // The header's quotes are removed and types come from the first data line (Ana as string,
        // 10 as double); a header with no data gives an empty table rather than an exception.
        DataTable dt = Helpers.CSVToDataTable("\"Nombre\",Monto\nAna,10\nLuis,5\n");
        Assert.Equal(typeof(string), dt.Columns["Nombre"].DataType);
        Assert.Equal(typeof(double), dt.Columns["Monto"].DataType);
        Assert.Equal(2, dt.Rows.Count);
        Assert.Empty(Helpers.CSVToDataTable("solo,cabecera").Columns);
    }

    [Fact]
    public void GetFileEncoding_PorBomYSinBom()
    {
        string dir = Temporal();
        string f = Path.Combine(dir, "t.txt");
        // FF FE 00 00 is the UTF-32 little-endian BOM, followed by 41 00 00 00 for "A"; FF FE
        // alone is the UTF-16 little-endian BOM.
        File.WriteAllBytes(f, new byte[] { 0xFF, 0xFE, 0x00, 0x00, 0x41, 0, 0, 0 });
        Assert.Equal(Encoding.UTF32, Helpers.GetFileEncoding(f, out string texto));
        Assert.Equal("A", texto);
        File.WriteAllBytes(f, new byte[] { 0xFF, 0xFE, 0x41, 0x00 });
        Assert.Equal(Encoding.Unicode, Helpers.GetFileEncoding(f, out texto));
        // Encoding.GetBytes writes no BOM, so from here on the encoding must be found from the
        // bytes themselves.
        File.WriteAllBytes(f, Encoding.UTF8.GetBytes("año señal camión"));
        Assert.Equal(Encoding.UTF8, Helpers.GetFileEncoding(f, out texto));
        Assert.Equal("año señal camión", texto);
        File.WriteAllBytes(f, Encoding.BigEndianUnicode.GetBytes("valla publicitaria"));
        Assert.Equal(Encoding.BigEndianUnicode, Helpers.GetFileEncoding(f, out texto));
        // Un carácter UTF-8 de cuatro bytes (F0 ...) sin BOM, y un texto ASCII con '+', que no se lee como UTF-7.
        File.WriteAllBytes(f, Encoding.UTF8.GetBytes("valla \U0001F600 nueva"));
        Assert.Equal(Encoding.UTF8, Helpers.GetFileEncoding(f, out texto));
        File.WriteAllBytes(f, Encoding.ASCII.GetBytes("total+iva=10"));
        Helpers.GetFileEncoding(f, out texto);
        Assert.Equal("total+iva=10", texto);
    }

    [Fact]
    public void NombreDiaYMes_Limites()
    {
        // Days run from 1 for domingo to 7 for sábado; 0 and 8 give an empty string, as do month
        // 13 and month 0 for the short name.
        Assert.Equal("domingo", Helpers.NombreDia(1));
        Assert.Equal("sábado", Helpers.NombreDia(7));
        Assert.Equal("", Helpers.NombreDia(0));
        Assert.Equal("", Helpers.NombreDia(8));
        Assert.Equal("diciembre", Helpers.NombreMes(12));
        Assert.Equal("", Helpers.NombreMes(13));
        Assert.Equal("", Helpers.NombreMesSmall(0));
    }

    [Fact]
    public void Helpers_CorreoVariablesLocalizadorYBase64()
    {
        // A domain without a dot is refused, and so is whitespace alone.
        Assert.True(Helpers.IsValidEmail("ana@ejemplo.com"));
        Assert.False(Helpers.IsValidEmail("ana@ejemplo"));
        Assert.False(Helpers.IsValidEmail(" "));

        string nombre = "CYVIRIX_PRUEBA_" + Guid.NewGuid().ToString("N");
        // Reading an unset variable throws rather than returning null; the GUID in the name makes
        // sure it starts unset.
        Assert.Throws<Exception>(() => Helpers.GetEnvironmentVariable(nombre));
        Helpers.SetEnvironmentVariable(nombre, "valor", EnvironmentVariableTarget.Process);
        Assert.Equal("valor", Helpers.GetEnvironmentVariable(nombre));

        // Locator shapes: a hex prefix, five digits, then six-character blocks drawn from 2-9 and
        // A-Z.
        Assert.Matches("^[0-9A-F]+-[0-9]{5}-[2-9A-Z]{6}-[2-9A-Z]{6}$", Helpers.GetRecordLocatorFecha());
        Assert.Matches("^[0-9A-F]+-[2-9A-Z]{6}$", Helpers.GetRecordLocatorFechaSmall());

        Assert.Equal("ñandú", Helpers.ConvertFromBase64(Helpers.ConvertToBase64("ñandú")));
        // "QQ==" is a complete four-character base64 block; "QQ=" has a length that is not a
        // multiple of four.
        Assert.True(Helpers.IsBase64String("QQ=="));
        Assert.False(Helpers.IsBase64String("QQ="));
        Assert.Equal("HONDURAS", clsPais.GetPaisFromCodigoPais(504).NombrePais);
        // An unknown code returns an object whose NombrePais is null, not a null object.
        Assert.Null(clsPais.GetPaisFromCodigoPais(999).NombrePais);
    }

    [Fact]
    public void MessengerService_EntregaSoloAlContextoIgual()
    {
        // Handlers are keyed by message type and context: only "uno" and 4, sent on canal1 before
        // Unregister, arrive, and canal2, a null context and anything sent after Unregister
        // deliver nothing.
        var recibidos = new List<string>();
        object receptor = new object();
        MessengerService.Default.Register<string>(receptor, m => recibidos.Add(m), "canal1");
        MessengerService.Default.Register<int>(receptor, n => recibidos.Add("n" + n), "canal1");
        MessengerService.Default.Send("uno", "canal1");
        MessengerService.Default.Send("dos", "canal2");
        MessengerService.Default.Send("tres", null);
        MessengerService.Default.Send(4, "canal1");
        MessengerService.Default.Unregister(receptor, "canal1");
        MessengerService.Default.Send("cinco", "canal1");
        MessengerService.Default.Send(6, "canal1");
        Assert.Equal(new[] { "uno", "n4" }, recibidos);
    }

    class Persona : NotifyBase
    {
        string _nombre;
        /// <summary>
        /// SetValueUpper stores the value trimmed and upper-cased, so " ana " becomes ANA; SetValue
        /// stores it as given.
        /// </summary>
        public string Nombre { get => _nombre; set => SetValueUpper(ref _nombre, value); }
        int _edad;
        public int Edad { get => _edad; set => SetValue(ref _edad, value); }
    }

    [Fact]
    public void NotifyBase_AvisaSoloCuandoCambia()
    {
        var p = new Persona();
        var avisos = new List<string>();
        p.PropertyChanged += (s, e) => avisos.Add(e.PropertyName);
        // Setting Edad to its current value 0 raises nothing and leaves IsChanged false; each real
        // change then raises IsChanged before the property's own name.
        p.Edad = 0;
        Assert.Empty(avisos);
        Assert.False(p.IsChanged);
        p.Edad = 5;
        p.Nombre = " ana ";
        Assert.Equal("ANA", p.Nombre);
        Assert.True(p.IsChanged);
        Assert.Equal(new[] { "IsChanged", "Edad", "IsChanged", "Nombre" }, avisos);
    }
}
