// Stand-in for the phone's services: the UI thread's dispatcher, the app's storage, the network,
// the display, the camera, named font sizes and the window and application handlers.
using System.Reflection;
using HarmonyLib;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Device;

class Despachador : IDispatcher, IDispatcherProvider
{
    /// <summary>
    /// Dispatch runs the action at once on the calling thread and never reports dispatch as
    /// required, unlike MAUI, which queues it to the UI thread.
    /// </summary>
    public bool IsDispatchRequired => false;
    public IDispatcher GetForCurrentThread() => this;

    public bool Dispatch(Action action)
    {
        action();
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => action());
        return true;
    }

    /// <summary>
    /// Throws where MAUI returns a dispatcher timer.
    /// </summary>
    public IDispatcherTimer CreateTimer() => throw new NotSupportedException("El teléfono no tiene temporizadores");
}

class SistemaArchivos : IFileSystem
{
    public SistemaArchivos(string carpeta)
    {
        AppDataDirectory = carpeta;
        CacheDirectory = Path.Combine(carpeta, "cache");
        Directory.CreateDirectory(CacheDirectory);
    }

    public string CacheDirectory { get; }
    public string AppDataDirectory { get; }
    /// <summary>
    /// Every app package file counts as missing here, unlike MAUI, which opens files bundled with
    /// the app.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new FileNotFoundException(filename);
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(false);
}

class Red : IConnectivity
{
    public NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    public IEnumerable<ConnectionProfile> ConnectionProfiles => NetworkAccess == NetworkAccess.None ? [] : [ConnectionProfile.WiFi];
    /// <summary>
    /// Offline and online never raise ConnectivityChanged here, unlike MAUI, which raises it when
    /// access changes.
    /// </summary>
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
}

class Pantalla : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }
    /// <summary>
    /// A fixed portrait screen, unlike MAUI, which reports the real display.
    /// </summary>
    public DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
}

class Camara : IMediaPicker
{
    public bool IsCaptureSupported => true;

    // La cámara pregunta la ruta de la foto que "toma"; cancel no toma ninguna.
    public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
    {
        var resultado = new TaskCompletionSource<FileResult>();
        Telefono.Preguntar("CAMARA: ruta de la foto", ruta => resultado.SetResult(ruta == null ? null : new FileResult(ruta)));
        return resultado.Task;
    }

    public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => throw new NotSupportedException();
    public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => throw new NotSupportedException();
    public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => throw new NotSupportedException();
    public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => throw new NotSupportedException();
    public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => throw new NotSupportedException();
}

class TamanosFuente : IFontNamedSizeService
{
    /// <summary>
    /// Fixed sizes for every platform and element type, ignoring useOldSizes.
    /// </summary>
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small or NamedSize.Caption => 12,
        NamedSize.Medium or NamedSize.Body => 16,
        NamedSize.Large or NamedSize.Subtitle => 20,
        NamedSize.Header or NamedSize.Title => 24,
        _ => 14,
    };
}

class ManejadorVentana : ElementHandler<IWindow, object>
{
    public ManejadorVentana() : base(new PropertyMapper<IWindow, ManejadorVentana>()) { }
    protected override object CreatePlatformElement() => new object();
}

class ManejadorApp : ElementHandler<IApplication, object>
{
    static CommandMapper<IApplication, ManejadorApp> comandos = new() { ["Terminate"] = (h, v, a) => Telefono.Salir() };
    public ManejadorApp() : base(new PropertyMapper<IApplication, ManejadorApp>(), comandos) { }
    protected override object CreatePlatformElement() => new object();
}

// Recibe los DisplayPromptAsync de la ventana (AlertManager._subscription).
public class Avisos : DispatchProxy
{
    /// <summary>
    /// Only prompts are forwarded; other alert requests are dropped, so DisplayAlert and action
    /// sheets never show or get an answer, unlike MAUI.
    /// </summary>
    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        if (targetMethod.Name == "OnPromptRequested")
        {
            var prompt = (PromptArguments)args[1];
            Telefono.Preguntar($"PROMPT {prompt.Title}: {prompt.Message}", prompt.SetResult);
        }
        return null;
    }
}

static class Servicios
{
    static void Fijar(Type tipo, string metodo, object servicio) =>
        tipo.GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, [servicio]);

    public static Red red = new Red();

    public static void Instalar(string carpeta)
    {
        DispatcherProvider.SetCurrent(new Despachador());
        Fijar(typeof(FileSystem), "SetCurrent", new SistemaArchivos(carpeta));
        Fijar(typeof(Connectivity), "SetCurrent", red);
        Fijar(typeof(DeviceDisplay), "SetCurrent", new Pantalla());
        Fijar(typeof(MediaPicker), "SetDefault", new Camara());
        DependencyService.Register<IFontNamedSizeService, TamanosFuente>();
        new Harmony("cyvirix.device").Patch(AccessTools.Method(typeof(FileBase), "PlatformOpenReadAsync"),
            prefix: new HarmonyMethod(typeof(Servicios), nameof(AbrirArchivo)));
    }

    // El teléfono abre el archivo de la foto por su ruta.
    static bool AbrirArchivo(FileBase __instance, ref Task<Stream> __result)
    {
        __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
        return false;
    }

    public static Window CrearVentana(MauiApp mauiApp, Application app)
    {
        var contexto = new MauiContext(mauiApp.Services);
        var manejadorApp = new ManejadorApp();
        manejadorApp.SetMauiContext(contexto);
        app.Handler = manejadorApp;

        var ventana = (Window)((IApplication)app).CreateWindow(null);
        var manejador = new ManejadorVentana();
        manejador.SetMauiContext(contexto);
        ventana.Handler = manejador;
        // Lo que haría el manejador de Shell en el teléfono: crear la página de la primera ruta.
        if (ventana.Page is Shell shell)
            ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();
        ((IWindow)ventana).Created();
        ((IWindow)ventana).Activated();

        object alertas = typeof(Window).GetProperty("AlertManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ventana);
        Type suscripcion = typeof(Window).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManagerSubscription");
        alertas.GetType().GetField("_subscription", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(alertas, DispatchProxy.Create(suscripcion, typeof(Avisos)));
        return ventana;
    }
}
