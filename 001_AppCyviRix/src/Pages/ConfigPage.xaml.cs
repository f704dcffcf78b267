/*
 * Runs the settings screen. A switch sets the shared monitoring value. One tap loads census data
 * after a user key is found through the data layer. Three other taps delete the ini file, the
 * census files or the video files. Each delete asks for confirmation, then for a key through
 * get_Clave, and shows its own activity indicator while a background task waits one second and
 * removes the files. Messages reach PopupPage through cVariables.param_AlertPopup, which is called
 * just before each popup opens.
 */
using App_CyviRix.Data;
using CommunityToolkit.Maui.Views;

namespace App_CyviRix.Pages;
public partial class ConfigPage : ContentPage
{
    public ConfigPage()
	{
		InitializeComponent();
        swMonitoreo.Toggled += swMonitoreo_OnToggled;
        // All four indicators start hidden, and each is shown only while its own operation runs.
        aiUsuario.IsVisible = false;
        aiCenso.IsVisible = false;
        aiArchIni.IsVisible = false;
        aiVideos.IsVisible = false;
    }

    private void swMonitoreo_OnToggled(object sender, ToggledEventArgs e)
    {
        // On writes 1 and off writes 2; this handler writes no other value.
        if (e.Value)
            cVariables.perMon = 1;
        else
            cVariables.perMon = 2;
    }

    private async void frame_CargaCenso(object sender, TappedEventArgs e)
    {
        // Loading is only offered while the census CSV file is absent; if it exists, an alert says
        // the data is already there.
        if (File.Exists(cVariables.fileCsv) == false)
        {
            string cve = await DisplayPromptAsync("Usuario CyviRix", "Asignar Clave de Usuario");
            // A null or empty key ends the handler with no message.
            if (!string.IsNullOrEmpty(cve))
            {
                aiUsuario.IsVisible = true;
                await Task.Run(() =>
                {
                    Thread.Sleep(1000);
                });
                Dal dal = new Dal();
                var result = dal.Get_Usuario(cve);
                aiUsuario.IsVisible = false;
                // Any returned row counts as a valid user; an empty list shows the invalid-user
                // alert instead.
                if (result.Count > 0)
                {
                    await Navigation.PushModalAsync(new CargaCensoPage());
                }
                else
                {
                    cVariables.param_AlertPopup(true, "Usuario Inválido!!");
                    await this.ShowPopupAsync(new PopupPage());
                }
            }
        }
        else
        {
            cVariables.param_AlertPopup(true, "Datos censo requerido ya existe!!");
            await this.ShowPopupAsync(new PopupPage());
        }
    }

    private void frame_EliminaIni(object sender, TappedEventArgs e)
    {
        Dispatcher.Dispatch(async () =>
        {
            // Confirmations pass false and cast the popup result to bool as the yes or no answer,
            // while plain alerts pass true and ignore the result.
            cVariables.param_AlertPopup(false, "¿Seguro que desea eliminar archivo ini?");
            if ((bool)await this.ShowPopupAsync(new PopupPage()))
            {
                if (await get_Clave()) 
                {
                    aiArchIni.IsVisible = true;
                    await Task.Run(() =>
                    {
                        // Both the delay and the delete run off the UI thread, so the indicator
                        // stays visible for at least one second.
                        Thread.Sleep(1000);
                        File.Delete(cVariables.pathIni);
                    });
                    aiArchIni.IsVisible = false;
                } 
            }
        });
    }

    private async void frame_EliminaCsv(object sender, TappedEventArgs e)
    {
        Dispatcher.Dispatch(async () =>
        {
            cVariables.param_AlertPopup(false, "¿Seguro que desea eliminar los datos de censo?");
            if ((bool)await this.ShowPopupAsync(new PopupPage()))
            {
                if (await get_Clave())
                {
                    aiCenso.IsVisible = true;
                    await Task.Run(() =>
                    {
                        Thread.Sleep(1000);
                        // Only files directly inside the census folder are deleted, and subfolders
                        // are left in place.
                        foreach (string archivo in Directory.GetFiles(cVariables.pathCsv))
                        {
                            File.Delete(archivo);
                        }
                    });
                    aiCenso.IsVisible = false;
                }
            }
        });
    }

    private async void frame_EliminaImgs(object sender, TappedEventArgs e)
    {
        Dispatcher.Dispatch(async () =>
        {
            cVariables.param_AlertPopup(false, "¿Seguro que desea eliminar los videos?");
            if ((bool)await this.ShowPopupAsync(new PopupPage()))
            {
                if (await get_Clave())
                {
                    aiVideos.IsVisible = true;
                    await Task.Run(() =>
                    {
                        Thread.Sleep(1000);
                        // As with the census data, only files directly inside the videos folder
                        // are removed.
                        foreach (string archivo in Directory.GetFiles(cVariables.pathImgs))
                        {
                            File.Delete(archivo);
                        }
                    });
                    aiVideos.IsVisible = false;
                }
            }
        });
    }

    /// <summary>
    /// Returns true only when the key popup returns a value whose text equals the fixed key. A
    /// wrong key shows an alert and returns false, and a null result returns false with no alert.
    /// </summary>
    private async Task<bool> get_Clave()
    {
        var result = await this.ShowPopupAsync(new PopupClavePage());
        if (result != null)
        {
            if (result.ToString() == "ADMIN_KEY_PLACEHOLDER")
                return true;

            cVariables.param_AlertPopup(true, "Clave Incorrecta!!");
            await this.ShowPopupAsync(new PopupPage());
            return false;
        }
        return false;
    }
}
