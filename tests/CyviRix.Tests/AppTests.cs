/*
 * Exercises the app end to end: each test seeds the database through Entorno.Ejecutar with rows
 * keyed by random values, so tests do not collide. It then passes Telefono.Correr a list of device
 * commands (tap, type, pick, answer, cancel, back, offline, online) and asserts on the returned
 * screen text and on the files left in the phone's data folder. Login, folder assignment, census
 * download, deletion with the admin key, photographing census items and adding new ones are
 * covered, mostly by walking through every message a screen can show in one run. Some tests run
 * one Telefono twice, and the second run sees the files left by the first.
 */
using Xunit;
using static CyviRix.Tests.Telefono;

namespace CyviRix.Tests;

public class AppTests
{
    const string ClaveAdmin = "ADMIN_KEY_PLACEHOLDER";

    /// <summary>
    /// Inserts a user with Status 'A' whose name, e-mail and password share an 8-character suffix
    /// taken from a new Guid, e.g. suffix 3f9a0c1b gives user u3f9a0c1b and password K3f9a0c1b;
    /// returns the name and password.
    /// </summary>
    static (string usuario, string clave) NuevoUsuario()
    {
        string sufijo = Guid.NewGuid().ToString("N")[..8];
        Entorno.Ejecutar("Insert Into acc_usuariosOma (Usuario, eMail, Clave, Status) Values (@u, @e, @c, 'A')",
            ("@u", "u" + sufijo), ("@e", "u" + sufijo + "@ejemplo.com"), ("@c", "K" + sufijo));
        return ("u" + sufijo, "K" + sufijo);
    }

    // Un mall con dos elementos de censo; devuelve el nombre del mall y los ids.
    static (string mall, int medio, int censo1, int censo2) NuevoCenso()
    {
        // Ids start at 1000; the census id stays below int.MaxValue - 10 so censo + 1 cannot
        // overflow.
        int medio = Random.Shared.Next(1000, int.MaxValue);
        int censo = Random.Shared.Next(1000, int.MaxValue - 10);
        string mall = "MALL T" + medio;
        Entorno.Ejecutar("Insert Into in_Medios (IDMedio, Medio) Values (@id, @m)", ("@id", medio), ("@m", mall));
        // The higher id (censo + 1, Pantalla LED) is inserted first, so the CSV test's expectation
        // of censo1's line ahead of censo2's does not follow insertion order.
        Entorno.Ejecutar("Insert Into in_Censo (IDCenso, IDMedio, Descripcion, TipoPublicidad) Values (@c2, @m, 'Pantalla LED', 'PANTALLA'), (@c1, @m, 'Valla entrada', 'VALLA')",
            ("@c1", censo), ("@c2", censo + 1), ("@m", medio));
        return (mall, medio, censo, censo + 1);
    }

    [Fact]
    public void IniciarSesion_CadaResultado()
    {
        // The second user supplies a password that is valid but not this user's, to reach the
        // wrong-password message.
        var (usuario, clave) = NuevoUsuario();
        var (otro, claveOtro) = NuevoUsuario();
        // Walks every login outcome in one run: empty fields, no network, unknown user, wrong
        // password, then success, with tap Salir closing each message before the next try.
        string salida = new Telefono().ConCarpeta().Correr(
            ["tap Ingresar", "tap Salir", "offline", .. Ingresar(usuario, clave), "tap Salir", "online",
             .. Ingresar("nadie" + usuario, "X" + clave), "tap Salir",
             .. Ingresar(usuario, claveOtro), "tap Salir",
             .. Ingresar(usuario, clave)]);
        EnOrden(salida, "== LoginPage", "Debe asignar Usuario y Clave!!", "Sin conexión a internet!!", "Usuario Inválido!!", "Clave Incorrecta!!", "== MainPage Inicio CyviRix ==");
        // Splitting on the marker gives one more piece than there are occurrences, so this asserts
        // MainPage appeared exactly once, after the last login.
        Assert.Equal(1, salida.Split("== MainPage").Length - 1);
    }

    [Fact]
    public void Inicio_AsignaCarpetaLorvolix_TrasRechazarOtra()
    {
        var (usuario, clave) = NuevoUsuario();
        var telefono = new Telefono();
        // This Telefono is built without ConCarpeta, and the run expects the app to ask to assign
        // a folder after login.
        string sd = Path.Combine(telefono.Datos, "sd");
        Directory.CreateDirectory(Path.Combine(sd, "otra"));
        Directory.CreateDirectory(Path.Combine(sd, "lorVOLIX"));
        // The first answer, sd/otra, is rejected; the second, lorVOLIX in mixed case, is accepted,
        // so the folder-name check does not depend on case.
        string salida = telefono.Correr([.. Ingresar(usuario, clave), "tap Si", "answer " + Path.Combine(sd, "otra"), "tap Si", "answer " + Path.Combine(sd, "lorVOLIX")]);
        EnOrden(salida, "¿Asignar Carpeta?", "PROMPT", "Carpeta debe ser Lorvolix en SDCARD", "PROMPT", "== MainPage", "Carga de datos censo requerida.");
        string imagenes = Path.Combine(sd, "lorVOLIX", "cyvirix", "dir_imagenes");
        // paths.ini holds just the images path, cyvirix/dir_imagenes under the chosen folder, and
        // both that folder and dir_censo under the data folder must exist afterward.
        Assert.Equal(imagenes, File.ReadAllText(Path.Combine(telefono.Datos, "paths.ini")));
        Assert.True(Directory.Exists(imagenes));
        Assert.True(Directory.Exists(Path.Combine(telefono.Datos, "dir_censo")));
    }

    [Fact]
    public void Inicio_SinCarpeta_NoCierraSesion()
    {
        var (usuario, clave) = NuevoUsuario();
        var telefono = new Telefono();
        // Answering No to the folder question shows Sesión Cerrada!!, and closing that message
        // returns to LoginPage without writing paths.ini.
        string salida = telefono.Correr([.. Ingresar(usuario, clave), "tap No", "tap Salir"]);
        EnOrden(salida, "¿Asignar Carpeta?", "Sesión Cerrada!!", "> tap Salir\n== LoginPage");
        Assert.False(File.Exists(Path.Combine(telefono.Datos, "paths.ini")));
    }

    [Fact]
    public void CargarCenso_EscribeElCsvDelCiclo()
    {
        var (usuario, clave) = NuevoUsuario();
        var (mall, medio, censo1, censo2) = NuevoCenso();
        var telefono = new Telefono().ConCarpeta();
        // The census load asks for the user's password in a prompt before opening CargaCensoPage;
        // Cargar Censo then returns to ConfigPage, and back returns to MainPage.
        string salida = telefono.Correr([.. Ingresar(usuario, clave), "tap Configuración", "tap Cargar datos censo", "answer " + clave, "tap Cargar Censo", "back"]);
        EnOrden(salida, "Carga de datos censo requerida.", "PROMPT Usuario CyviRix", "== CargaCensoPage", "> tap Cargar Censo\n== ConfigPage", "> back\n== MainPage");
        // Once the CSV exists, MainPage no longer says the census load is required.
        Assert.DoesNotContain("Carga de datos censo requerida.", Tras(salida, "back"));
        string[] lineas = File.ReadAllLines(telefono.Csv);
        // Lines are picked by their IDMedio prefix because the download may also hold rows
        // inserted by other tests.
        Assert.Equal("IDMedio;IDCenso;Medio;Descripcion;TipoPublicidad;BkColor;Fotos", lineas[0]);
        var mias = lineas.Where(l => l.StartsWith(medio + ";")).ToList();
        // Freshly loaded items start with BkColor Transparent and 0 photos.
        Assert.Equal([$"{medio};{censo1};{mall};Valla entrada;VALLA;Transparent;0", $"{medio};{censo2};{mall};Pantalla LED;PANTALLA;Transparent;0"], mias);
    }

    [Fact]
    public void CargarCenso_ClaveMalaArchivoExistenteYSinConexion()
    {
        var (usuario, clave) = NuevoUsuario();
        var telefono = new Telefono().ConCarpeta();
        // A wrong password in the census prompt gives Usuario Inválido!!, not Clave Incorrecta!!
        // as at login; after the right one, going offline makes Cargar Censo fail without writing
        // the CSV.
        string salida = telefono.Correr([.. Ingresar(usuario, clave), "tap Configuración", "tap Cargar datos censo", "answer mala" + clave, "tap Salir",
            "tap Cargar datos censo", "answer " + clave, "offline", "tap Cargar Censo"]);
        EnOrden(salida, "Usuario Inválido!!", "== CargaCensoPage", "Sin conexión a internet!!");
        Assert.False(File.Exists(telefono.Csv));

        // A second run on the same Telefono, with a CSV already present: opening the census load
        // reports that the data already exist.
        File.WriteAllText(telefono.Csv, "IDMedio;IDCenso;Medio;Descripcion;TipoPublicidad;BkColor;Fotos\n");
        salida = telefono.Correr([.. Ingresar(usuario, clave), "tap Configuración", "tap Cargar datos censo"]);
        Assert.Contains("Datos censo requerido ya existe!!", Tras(salida, "tap Cargar datos censo"));
    }

    [Fact]
    public void Eliminar_IniCensoEImagenes_ConClaveAdmin()
    {
        var (usuario, clave) = NuevoUsuario();
        var telefono = new Telefono().ConCarpeta();
        File.WriteAllText(telefono.Csv, "IDMedio;IDCenso;Medio;Descripcion;TipoPublicidad;BkColor;Fotos\n");
        File.WriteAllText(Path.Combine(telefono.Imagenes, "I_1.jpg"), "foto");
        // Each deletion means choosing the option, confirming with Si, typing the admin key into
        // txtClave and pressing Aceptar.
        string[] eliminar(string opcion, string claveAdmin) => ["tap " + opcion, "tap Si", "type txtClave " + claveAdmin, "tap Aceptar"];

        // First run: each option with a wrong key, then No at the confirmation and Cancelar at the
        // key entry; nothing may be deleted.
        string salida = telefono.Correr([.. Ingresar(usuario, clave), "tap Configuración",
            .. eliminar("Eliminar datos censo", "mala"), "tap Salir", .. eliminar("Eliminar imágenes", "mala"), "tap Salir",
            .. eliminar("Eliminar Archivo Ini", "mala"), "tap Salir", "tap Eliminar datos censo", "tap No", "tap Eliminar imágenes", "tap Si", "tap Cancelar"]);
        // Splitting on the message counts its occurrences: one per wrong key.
        Assert.Equal(3, salida.Split("Clave Incorrecta!!").Length - 1);
        Assert.True(File.Exists(telefono.Csv));
        Assert.True(File.Exists(Path.Combine(telefono.Imagenes, "I_1.jpg")));
        Assert.True(File.Exists(Path.Combine(telefono.Datos, "paths.ini")));

        // The second run, with the admin key, deletes the census files, the images and paths.ini.
        salida = telefono.Correr([.. Ingresar(usuario, clave), "tap Configuración",
            .. eliminar("Eliminar datos censo", ClaveAdmin), .. eliminar("Eliminar imágenes", ClaveAdmin), .. eliminar("Eliminar Archivo Ini", ClaveAdmin)]);
        Assert.DoesNotContain("Clave Incorrecta!!", salida);
        Assert.Empty(Directory.GetFiles(Path.Combine(telefono.Datos, "dir_censo")));
        Assert.Empty(Directory.GetFiles(telefono.Imagenes));
        Assert.False(File.Exists(Path.Combine(telefono.Datos, "paths.ini")));
    }

    static Telefono ConCsv(string mall, int medio, int censo1, int censo2)
    {
        var telefono = new Telefono().ConCarpeta();
        // Lists censo2 before censo1 and adds a second mall (medio + 1) whose description holds a
        // semicolon and doubled quotes, quoted as in CSV; foto.jpg is the file the camera answers
        // point to.
        File.WriteAllLines(telefono.Csv, ["IDMedio;IDCenso;Medio;Descripcion;TipoPublicidad;BkColor;Fotos",
            $"{medio};{censo2};{mall};Pantalla LED;PANTALLA;Transparent;0", $"{medio};{censo1};{mall};Valla entrada;VALLA;Transparent;0",
            $"{medio + 1};5;OTRO MALL;\"Banner; \"\"doble\"\"\";BANNER;Transparent;0"]);
        File.WriteAllText(Path.Combine(telefono.Datos, "foto.jpg"), "jpeg");
        return telefono;
    }

    [Fact]
    public void Monitorear_FotografiaUnElemento()
    {
        var (usuario, clave) = NuevoUsuario();
        var telefono = ConCsv("MALL UNO", 7, 10, 11);
        string foto = Path.Combine(telefono.Datos, "foto.jpg");
        // Photographs item 11, taps it again and declines the extra-photo question, cancels the
        // camera for item 10, then photographs item 5 of the other mall.
        string salida = telefono.Correr([.. Ingresar(usuario, clave), "tap Monitorear", "pick cmbMedio MALL UNO", "tap Censo 11", "answer " + foto,
            "tap Censo 11", "tap No", "tap Censo 10", "cancel",
            "pick cmbMedio OTRO MALL", "tap Censo 5", "answer " + foto]);
        EnOrden(salida, "Picker cmbMedio: MALL UNO, OTRO MALL", "Ciclo ", " / Items 2", "Censo 10 |", "Censo 11 |", "CAMARA", "[Fotos: 1 | Censo 11", "¿Agregar foto a censo 11?");
        // Cancelling the camera leaves item 10 with 0 photos.
        Assert.Contains("[Fotos: 0 | Censo 10", Tras(salida, "cancel"));
        string archivo = Assert.Single(Directory.GetFiles(telefono.Imagenes, "*_11_*"));
        // Only one file exists for item 11, since the second photo was declined; it is named
        // I_<digits>_<IDMedio>_<IDCenso>_<14 digits>_0.jpg, here medio 7 and censo 11, and keeps
        // foto.jpg's bytes.
        Assert.Matches($@"I_\d+_7_11_\d{{14}}_0\.jpg$", archivo);
        Assert.Equal("jpeg", File.ReadAllText(archivo));
        // A photographed item's line gets BkColor #684F00 and its photo count; the untouched item
        // keeps Transparent and 0.
        Assert.Contains("7;11;MALL UNO;Pantalla LED;PANTALLA;#684F00;1", File.ReadAllLines(telefono.Csv));
        Assert.Contains("7;10;MALL UNO;Valla entrada;VALLA;Transparent;0", File.ReadAllLines(telefono.Csv));
        // Una descripción con ';' y comillas va entre comillas en el csv, como la escribe la carga del censo.
        Assert.Contains("[Fotos: 1 | Censo 5 | Banner; \"doble\" | BANNER]", Tras(salida, "answer " + foto));
        // Item 5 is written back under IDMedio 8 (7 + 1), with its description quoted again.
        Assert.Contains("8;5;OTRO MALL;\"Banner; \"\"doble\"\"\";BANNER;#684F00;1", File.ReadAllLines(telefono.Csv));
    }

    [Fact]
    public void Monitorear_SinCsv_PideCargarCenso()
    {
        var (usuario, clave) = NuevoUsuario();
        string salida = new Telefono().ConCarpeta().Correr([.. Ingresar(usuario, clave), "tap Monitorear"]);
        Assert.Contains("Datos censo requeridos. Ingrese a configuración", Tras(salida, "tap Monitorear"));
    }

    [Fact]
    public void AgregarCenso_SinMallYConMall()
    {
        var (usuario, clave) = NuevoUsuario();
        var telefono = ConCsv("MALL UNO", 7, 10, 11);
        string foto = Path.Combine(telefono.Datos, "foto.jpg");
        // Adding without a mall selected only shows a message; with MALL UNO selected, the app
        // asks for the new item's TipoPublicidad first, then its description, then a photo.
        string salida = telefono.Correr([.. Ingresar(usuario, clave), "tap Monitorear", "tap btnAgregarCenso", "tap Salir",
            "pick cmbMedio MALL UNO", "tap btnAgregarCenso", "tap Si", "answer  caseta ", "answer valla; nueva", "answer " + foto]);
        EnOrden(salida, "Para agregar censo nuevo debe seleccional mall", "¿Agregar censo nuevo?", "Asignar TipoPublicidad", "Asignar Descripción", "CAMARA");
        // The device trims the whole line and splits it at the first space, so the answer "
        // caseta" keeps a leading space; the stored line shows it trimmed and upper-cased, the
        // description upper-cased and quoted for its semicolon, and a negative IDCenso.
        string ultima = File.ReadAllLines(telefono.Csv).Last();
        Assert.Matches(@"^7;-\d+;MALL UNO;""VALLA; NUEVA"";CASETA;#684F00;1$", ultima);
        // The new id is read back from the CSV to find the item's list entry and photo.
        string id = ultima.Split(';')[1];
        Assert.Contains($"[Fotos: 1 | Censo {id} | VALLA; NUEVA | CASETA]", Tras(salida, "answer " + foto));
        // MALL UNO now lists 3 items.
        Assert.Contains(" / Items 3", Tras(salida, "answer " + foto));
        // The new item's photo is the only image, and its name carries the negative id.
        Assert.Matches($@"I_\d+_7_{id}_\d{{14}}_0\.jpg$", Assert.Single(Directory.GetFiles(telefono.Imagenes)));
    }
}
