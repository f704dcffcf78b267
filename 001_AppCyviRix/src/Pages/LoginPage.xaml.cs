/*
 * Handles sign-in. The Ingresar button checks connectivity and that both fields are filled, then
 * shows a loading indicator. Login asks Dal for users matching the entered password and accepts
 * the login only if the first result's usuario equals the entered user. Success stores that user's
 * email in shared cVariables and opens MainPage. Each failure goes through show_Popup, which hides
 * the indicator.
 */
using App_CyviRix.Data;
using CommunityToolkit.Maui.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace App_CyviRix.Pages;

public partial class LoginPage : ContentPage
{
	public LoginPage()
	{
		InitializeComponent();
		btnIngresar.Clicked += BtnIngresar_Clicked;
    }

    protected override void OnAppearing()
    {
        limpia_Ctrls(true); // Limpiamos las cajas de texto.
    }

    protected override bool OnBackButtonPressed()
    {
        // Pressing back on this page closes the app; returning true marks the press as handled.
        Application.Current.Quit();
        return true;
    }

    async void BtnIngresar_Clicked(Object sender, EventArgs e) //ingresar
    {
        if (!cVariables.valida_Conexion())
        {
            show_Popup("Sin conexión a internet!!");
            return;
        }

        if (string.IsNullOrEmpty(txtUsuario.Text) || string.IsNullOrEmpty(txtClave.Text))
        {
            show_Popup("Debe asignar Usuario y Clave!!");
            return;
        }

        aiLoading.IsVisible = true;
        lblValidando.IsVisible = true;

        // Awaiting a short background sleep returns control to the UI loop, so the indicators
        // shown above can be drawn before Login runs.
        await Task.Run(async () =>
        {
            System.Threading.Thread.Sleep(100);
        });

        await Login();
    }

    async Task Login() // Validar usuario.
    {
        try
        {

            Dal obj_dal = new Dal();
            // The lookup uses the password text; the user name is only compared afterwards,
            // against the first row.
            List<Models.Usuario> lista = obj_dal.Get_Usuario(txtClave.Text);

            if (lista.Count > 0)
            {
                Models.Usuario obj_User = lista.First();
                if (obj_User.usuario == txtUsuario.Text)
                {
                    cVariables.user_email = obj_User.email;
                    await Navigation.PushAsync(new MainPage(), true);
                }
                else
                    show_Popup("Clave Incorrecta!!");
            }
            else
                show_Popup("Usuario Inválido!!");

        }
        catch (Exception ex)
        {
            show_Popup(ex.Message);
        }

    }

    async void show_Popup(string msg)
    {
        // Passing false keeps the typed text and only hides the loading indicator and label.
        limpia_Ctrls(false);
        // The alert message goes through shared cVariables state, not to PopupPage directly.
        cVariables.param_AlertPopup(true, msg);
        var popup = new PopupPage();
        await this.ShowPopupAsync(popup);
    }

    void limpia_Ctrls(bool limpiaTxt)
    {
        if (limpiaTxt)
        {
            txtUsuario.Text = "";
            txtClave.Text = "";
        }
        aiLoading.IsVisible = false;
        lblValidando.IsVisible = false;
    }
}
