/*
 * Main menu page: the constructor fixes the current cycle and its CSV path in cVariables, and each
 * appearance re-checks that CSV and makes sure an images folder is set up, asking the user to pick
 * one if not. The monitoring tile opens only when the CSV exists; the config and gallery tiles
 * always open, as modal pages.
 */
using CommunityToolkit.Maui.Views;

namespace App_CyviRix.Pages;

public partial class MainPage : ContentPage
{
    /// <summary>
    /// accesar records whether folder setup succeeded and gates valida_CarpetasImgs; monitorear
    /// records whether the cycle CSV exists and gates frame_Monitorear.
    /// </summary>
    private bool accesar, monitorear;

    public MainPage()
    {
        InitializeComponent();

        // Runs once, so cVariables.fileCsv is already set when OnAppearing calls status_Data.
        valida_Ciclo();
    }
    protected override async void OnAppearing()
    {
        // Repeats on every appearance, so coming back from the config page refreshes the CSV
        // status.
        status_Data();
        await valida_Paths();
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true marks the back press as handled after asking the app to quit.
        Application.Current.Quit();

        return true;
    }
    async void frame_Config(object sender, TappedEventArgs e)
    {
        await Navigation.PushModalAsync(new ConfigPage(), true);
    }

    async void frame_Galeria(object sender, TappedEventArgs e)
    {
        await Navigation.PushModalAsync(new GalleryFilesPage(), true);
    }

    async void frame_Monitorear(object sender, TappedEventArgs e)
    {
        // Holds the value from the most recent status_Data call.
        if (monitorear)
        {
            await Navigation.PushAsync(new MonitoreoPage(), true);
        }
        else
        {
            cVariables.param_AlertPopup(true, "Datos censo requeridos. Ingrese a configuración");
            await this.ShowPopupAsync(new PopupPage());
        }
    }

    void valida_Ciclo()
    {
        // Uses UTC shifted back a fixed six hours, with no daylight-saving adjustment.
        int ciclo = cVariables.calcula_Ciclo(DateTime.UtcNow.AddHours(-6));

        cVariables.ciclo = ciclo;
        // For example, cycle 12 gives pathCsv/12.csv.
        cVariables.fileCsv = Path.Combine(cVariables.pathCsv, $"{ciclo}.csv");
    }

    void status_Data()
    {
        monitorear = File.Exists(cVariables.fileCsv);

        if (monitorear)
        {
            lblStatus.IsVisible = false;
        }
        else
        {
            lblStatus.IsVisible = true;
        }
    }

    async Task valida_Paths()
    {
        bool existeIni = cVariables.valida_ArchIni();
        bool continuar = true;
        string auxPath = string.Empty;

        if (existeIni && Directory.Exists(cVariables.pathImgs))
        {
            accesar = true;
        }
        else
        {
            cVariables.param_AlertPopup(false, "Se requiere asignación de carpeta " + Environment.NewLine + " ¿Asignar Carpeta?");

            // seleccionar carpeta
            if (!(bool)await this.ShowPopupAsync(new PopupPage()))
            {
                // Declining the prompt shows a closing message and pops to the root page.
                accesar = false;
                cVariables.param_AlertPopup(true, "Sesión Cerrada!!");
                await this.ShowPopupAsync(new PopupPage());
                await Navigation.PopToRootAsync(true);
            }
            else
            {
                // Repeats until a folder is accepted or the user declines to choose again.
                while (continuar)
                {
                    auxPath = await cVariables.seleccion_Carpeta();

                    // For example, "/storage/1234-ABCD/Lorvolix" splits into "", "storage",
                    // "1234-ABCD", "Lorvolix" and passes the check below.
                    string[] datoStrings = auxPath.Split('/');

                    // Accepted only when a folder was chosen, it is not under emulated/0 (internal
                    // storage) and its last segment is "lorvolix" in any case.
                    if (datoStrings[0].ToLower() != "vacio" && datoStrings[2].ToLower() != "emulated" && datoStrings[3] != "0" && datoStrings.Last().ToLower() == "lorvolix")
                    {
                        // The ini file is written only after acceptance, so a later visit takes
                        // the first branch if pathImgs also exists.
                        cVariables.crea_ArchIni();
                        accesar = true;
                        continuar = false;
                    }
                    else
                    {
                        cVariables.param_AlertPopup(false, "Carpeta debe ser Lorvolix en SDCARD " + Environment.NewLine + " ¿Desea Seleccionarla?");

                        // A true answer keeps the loop going for another selection.
                        continuar = (bool)await this.ShowPopupAsync(new PopupPage());

                        if (!continuar)
                        {
                            await Navigation.PopToRootAsync(true);
                        }
                    }
                }

            }
        }

        if (accesar)
        {
            cVariables.valida_CarpetasImgs();
        }
    }
}
