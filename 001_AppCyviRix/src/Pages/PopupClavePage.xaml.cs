/*
 * Popup sized to the screen width that closes with no result on cancel, or with the text typed
 * into txtClave on accept.
 */
using CommunityToolkit.Maui.Views;

namespace App_CyviRix.Pages;

public partial class PopupClavePage : Popup
{
    public PopupClavePage()
    {
        InitializeComponent();

        // Pixel width divided by density gives device-independent units, e.g. 1080 px at density 3
        // becomes 360.
        divMain.WidthRequest = DeviceDisplay.Current.MainDisplayInfo.Width / DeviceDisplay.Current.MainDisplayInfo.Density;
    }

    async void btnSalir_Clicked(object sender, EventArgs e)
    {
        await CloseAsync();
    }

    async void btnAceptar_Clicked(object sender, EventArgs e)
    {
        await CloseAsync(txtClave.Text);
    }
}
