using System.Diagnostics;

namespace CyviRix.Tests;

// Runs stubs/Device, the phone stand-in a user starts, with a fresh app data folder, feeds it the
// commands and returns what it showed.
class Telefono
{
    public string Datos = Path.Combine(Path.GetTempPath(), "cyvirix_" + Guid.NewGuid().ToString("N"));
    public string Imagenes;

    static string Raiz()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "CyviRix.slnx"))) dir = dir.Parent;
        return dir.FullName;
    }

    public Telefono()
    {
        Directory.CreateDirectory(Datos);
    }

    // Inicio ya configurado: paths.ini apunta a una carpeta de imágenes que existe.
    public Telefono ConCarpeta()
    {
        Imagenes = Path.Combine(Datos, "sd", "Lorvolix", "cyvirix", "dir_imagenes");
        Directory.CreateDirectory(Imagenes);
        Directory.CreateDirectory(Path.Combine(Datos, "dir_censo"));
        File.WriteAllText(Path.Combine(Datos, "paths.ini"), Imagenes);
        return this;
    }

    public string Csv => Path.Combine(Datos, "dir_censo", $"{(DateTime.UtcNow.AddHours(-6).Month * 2 - 1) * 2}.csv");

    public string Correr(params string[] comandos)
    {
        string configuracion = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
        var inicio = new ProcessStartInfo("dotnet", [Path.Combine(Raiz(), "stubs", "Device", "bin", configuracion, "net10.0", "Device.dll"), Datos])
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using var proceso = Process.Start(inicio);
        var error = proceso.StandardError.ReadToEndAsync();
        foreach (string comando in comandos) proceso.StandardInput.WriteLine(comando);
        proceso.StandardInput.Close();
        string salida = proceso.StandardOutput.ReadToEnd();
        proceso.WaitForExit();
        return salida + error.Result;
    }

    public static string[] Ingresar(string usuario, string clave) => ["type txtUsuario " + usuario, "type txtClave " + clave, "tap Ingresar"];

    // Cada texto aparece en la salida después del anterior.
    public static void EnOrden(string salida, params string[] textos)
    {
        int desde = 0;
        foreach (string texto in textos)
        {
            int i = salida.IndexOf(texto, desde);
            Xunit.Assert.True(i >= 0, $"Falta \"{texto}\" después de:\n{salida[Math.Min(desde, salida.Length)..]}");
            desde = i + texto.Length;
        }
    }

    // Lo que mostró la pantalla tras la última vez que se dio el comando.
    public static string Tras(string salida, string comando)
    {
        int i = salida.LastIndexOf("> " + comando + "\n");
        int fin = salida.IndexOf("\n> ", i + 1);
        return fin < 0 ? salida[i..] : salida[i..fin];
    }
}
