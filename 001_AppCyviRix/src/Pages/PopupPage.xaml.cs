/*
 * Shows the message held in cVariables as a full-width popup, either as a one-button alert or as a
 * yes/no question. Closing returns true only from the yes button, so callers can read that result
 * as the answer.
 */
namespace App_CyviRix.Pages;

public partial class PopupPage : CommunityToolkit.Maui.Views.Popup
{
    public PopupPage()
    {
        InitializeComponent();

        // DeviceDisplay reports Width in physical pixels, while WidthRequest takes
        // device-independent units, so the width is divided by the density.
        divMain.WidthRequest  = Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo.Width / Microsoft.Maui.Devices.DeviceDisplay.Current.MainDisplayInfo.Density;

        // Both settings in cVariables are read only once, here in the constructor, so callers must
        // set them before creating the popup.
        if (cVariables.alertIsSimple)
        {
            btnNo.IsVisible = false;
            btnSi.IsVisible = false;
            dgvAlert.HeightRequest = 250;
        }
        else
        {
            btnSalir.IsVisible = false;
            dgvAlert.HeightRequest = 300;
        }

        lblMensaje.Text = cVariables.alertMsgDisplay;
    }

    private async void btnSalir_Clicked(object sender, EventArgs e)
    {
        await CloseAsync(false);
    }

    private async void btnSi_Clicked(object sender, EventArgs e)
    {
        await CloseAsync(true);
    }

    /// <summary>
    /// Returns the same false as dismissing a simple alert.
    /// </summary>
    private async void btnNo_Clicked(object sender, EventArgs e)
    {
        await CloseAsync(false);
    }
}
