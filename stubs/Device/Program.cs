// Stand-in for the phone: starts the app through MauiProgram.CreateMauiApp(), as the Android head
// does, shows the current page as text and takes typed touches, one command a line:
//   tap TEXT | type NAME TEXT | pick NAME ITEM | answer TEXT | cancel | back | offline | online | quit
// Usage: dotnet run --project stubs/Device -- APP_DATA_FOLDER
using System.Reflection;
using System.Text;
using App_CyviRix;
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Networking;

namespace Device;

static class Telefono
{
    static Window ventana;
    static readonly object candado = new object();
    static string pregunta;
    static Action<string> responder;
    static Dictionary<CollectionView, (object fuente, List<View> vistas)> listas = new();

    static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        string carpeta = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "cyvirix_telefono"));
        Directory.CreateDirectory(carpeta);
        Servicios.Instalar(carpeta);

        MauiApp mauiApp = MauiProgram.CreateMauiApp();
        var app = (Application)mauiApp.Services.GetRequiredService<IApplication>();
        ventana = Servicios.CrearVentana(mauiApp, app);
        Mostrar();

        string linea;
        while ((linea = Console.ReadLine()) != null)
        {
            if (string.IsNullOrWhiteSpace(linea)) continue;
            Console.WriteLine("> " + linea);
            try
            {
                Ejecutar(linea.Trim());
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR: " + ex.Message);
            }
            Mostrar();
        }
        Salir();
    }

    public static void Salir()
    {
        Console.WriteLine("== FIN ==");
        Console.Out.Flush();
        Environment.Exit(0);
    }

    public static void Preguntar(string texto, Action<string> respuesta)
    {
        lock (candado)
        {
            pregunta = texto;
            responder = respuesta;
        }
    }

    static void Responder(string texto)
    {
        Action<string> accion;
        lock (candado)
        {
            accion = responder ?? throw new Exception("No hay pregunta pendiente");
            pregunta = null;
            responder = null;
        }
        accion(texto);
    }

    static void Ejecutar(string linea)
    {
        string[] partes = linea.Split(' ', 2);
        string resto = partes.Length > 1 ? partes[1] : "";
        switch (partes[0])
        {
            case "tap": Tocar(resto); break;
            case "type":
                {
                    string[] p = resto.Split(' ', 2);
                    Buscar<Entry>(Pantalla(), e => Nombre(e) == p[0]).Text = p.Length > 1 ? p[1] : "";
                    break;
                }
            case "pick":
                {
                    string[] p = resto.Split(' ', 2);
                    var picker = Buscar<Picker>(Pantalla(), e => Nombre(e) == p[0]);
                    int indice = picker.Items.IndexOf(p.Length > 1 ? p[1] : "");
                    if (indice < 0) throw new Exception("No existe " + resto);
                    picker.SelectedIndex = indice;
                    break;
                }
            case "answer": Responder(resto); break;
            case "cancel": Responder(null); break;
            case "back":
                {
                    if (Pantalla() is Page pagina && !pagina.SendBackButtonPressed())
                    {
                        if (ventana.Page.Navigation.ModalStack.Count > 0)
                            ventana.Page.Navigation.PopModalAsync();
                        else
                            ventana.Page.Navigation.PopAsync();
                    }
                    break;
                }
            case "offline": Servicios.red.NetworkAccess = NetworkAccess.None; break;
            case "online": Servicios.red.NetworkAccess = NetworkAccess.Internet; break;
            case "quit": Salir(); break;
            default: throw new Exception("Comando desconocido: " + partes[0]);
        }
    }

    static void Tocar(string texto)
    {
        View vista = Buscar<View>(Pantalla(), v =>
            (v is Button b && (b.Text == texto || Nombre(v) == texto)) ||
            (v is ImageButton && Nombre(v) == texto) ||
            (Tocable(v) != null && Textos(v).Contains(texto)));
        if (!Habilitado(vista))
        {
            Console.WriteLine("(deshabilitado)");
            return;
        }
        if (vista is Button boton) boton.SendClicked();
        else if (vista is ImageButton imagen) imagen.SendClicked();
        else typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(Tocable(vista), [vista, null]);
    }

    // Lo que se ve encima: el último popup abierto, si no la página.
    static Element Pantalla()
    {
        lock (PopupExtensions.Abiertos)
        {
            if (PopupExtensions.Abiertos.Count > 0) return PopupExtensions.Abiertos[^1];
        }
        return PaginaActual();
    }

    static Page PaginaActual()
    {
        var modales = ventana.Page.Navigation.ModalStack;
        if (modales.Count > 0) return modales[modales.Count - 1];
        return ventana.Page is Shell shell ? shell.CurrentPage : ventana.Page;
    }

    // Lo que hace el manejador de cada página en el teléfono: con IsPlatformEnabled la página
    // muestra sus DisplayPromptAsync pendientes.
    static void Habilitar()
    {
        var navegacion = ventana.Page.Navigation;
        foreach (Page p in new[] { ventana.Page, PaginaActual() }.Concat(navegacion.ModalStack).ToList())
        {
            if (p != null && !p.IsPlatformEnabled)
                typeof(VisualElement).GetProperty("IsPlatformEnabled").SetValue(p, true);
        }
    }

    static string Nombre(Element e)
    {
        if (!string.IsNullOrEmpty(e.StyleId)) return e.StyleId;
        for (Element padre = e.Parent; padre != null; padre = padre.Parent)
        {
            foreach (var campo in padre.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                if (ReferenceEquals(campo.GetValue(padre), e)) return campo.Name;
        }
        return "";
    }

    static TapGestureRecognizer Tocable(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

    static bool Habilitado(Element e)
    {
        for (; e != null; e = e.Parent)
            if (e is VisualElement ve && !ve.IsEnabled) return false;
        return true;
    }

    static List<string> Textos(Element e)
    {
        var textos = new List<string>();
        foreach (Element hijo in Hijos(e))
        {
            if (hijo is VisualElement ve && !ve.IsVisible) continue;
            if (hijo is Label l) textos.Add(TextoLabel(l));
            textos.AddRange(Textos(hijo));
        }
        return textos;
    }

    static string TextoLabel(Label l) => l.Text ?? l.FormattedText?.ToString() ?? "";

    // Los hijos visibles a la vista; una CollectionView crea sus elementos desde ItemTemplate.
    static IEnumerable<Element> Hijos(Element e)
    {
        if (e is CollectionView lista)
        {
            // Unlike a real CollectionView, which realizes only the items in view and updates on
            // collection-change events, this stub builds a view for every item at once and
            // rebuilds them only when ItemsSource is replaced by another object, so items added to
            // or removed from the same collection are not seen.
            if (!listas.TryGetValue(lista, out var hechas) || !ReferenceEquals(hechas.fuente, lista.ItemsSource))
            {
                var vistas = new List<View>();
                foreach (object item in lista.ItemsSource ?? Array.Empty<object>())
                {
                    var vista = (View)lista.ItemTemplate.CreateContent();
                    vista.BindingContext = item;
                    vistas.Add(vista);
                }
                hechas = (lista.ItemsSource, vistas);
                listas[lista] = hechas;
            }
            return hechas.vistas;
        }
        if (e is Page p && Shell.GetTitleView(p) is View titulo)
            return new Element[] { titulo }.Concat(((IVisualTreeElement)p).GetVisualChildren().OfType<Element>().Where(h => h != titulo));
        return ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>();
    }

    static T Buscar<T>(Element raiz, Func<T, bool> condicion) where T : Element =>
        BuscarEn(raiz, condicion) ?? throw new Exception("No está en pantalla");

    static T BuscarEn<T>(Element raiz, Func<T, bool> condicion) where T : Element
    {
        foreach (Element hijo in Hijos(raiz))
        {
            if (hijo is VisualElement ve && !ve.IsVisible) continue;
            if (hijo is T t && condicion(t)) return t;
            T encontrado = BuscarEn(hijo, condicion);
            if (encontrado != null) return encontrado;
        }
        return null;
    }

    static void Describir(Element e, StringBuilder sb)
    {
        foreach (Element hijo in Hijos(e))
        {
            if (hijo is VisualElement ve && !ve.IsVisible) continue;
            string estado = Habilitado(hijo) ? "" : " (deshabilitado)";
            if (hijo is View v && Tocable(v) != null)
            {
                sb.AppendLine("[" + string.Join(" | ", Textos(v).Where(t => t != "")) + "]" + estado);
                continue;
            }
            switch (hijo)
            {
                case Label l: if (TextoLabel(l) != "") sb.AppendLine(TextoLabel(l)); break;
                case Entry en: sb.AppendLine($"Entry {Nombre(en)}: {en.Text}"); break;
                case Button b: sb.AppendLine($"Button {b.Text}{estado}"); break;
                case ImageButton ib: sb.AppendLine($"ImageButton {Nombre(ib)}{estado}"); break;
                case Picker pk: sb.AppendLine($"Picker {Nombre(pk)}: {string.Join(", ", pk.Items)} (elegido: {(pk.SelectedIndex < 0 ? "" : pk.Items[pk.SelectedIndex])})"); break;
                case Switch sw: sb.AppendLine($"Switch {Nombre(sw)}: {(sw.IsToggled ? "si" : "no")}{estado}"); break;
            }
            Describir(hijo, sb);
        }
    }

    // Espera a que la app quede quieta: ningún hilo del pool trabajando ni en cola.
    static void EsperarCalma()
    {
        int quietas = 0;
        var limite = DateTime.Now.AddSeconds(60);
        while (quietas < 4 && DateTime.Now < limite)
        {
            Thread.Sleep(50);
            Habilitar();
            ThreadPool.GetAvailableThreads(out int libres, out _);
            ThreadPool.GetMaxThreads(out int maximo, out _);
            quietas = maximo - libres == 0 && ThreadPool.PendingWorkItemCount == 0 ? quietas + 1 : 0;
        }
    }

    static void Mostrar()
    {
        EsperarCalma();
        Element pagina = Pantalla();
        var sb = new StringBuilder();
        sb.AppendLine($"== {pagina.GetType().Name} {(pagina as Page)?.Title} ==");
        Describir(pagina, sb);
        lock (candado)
        {
            if (pregunta != null) sb.AppendLine(pregunta);
        }
        Console.Write(sb.ToString());
        Console.Out.Flush();
    }
}
