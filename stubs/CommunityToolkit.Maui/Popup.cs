// Stand-in for CommunityToolkit.Maui's Popup: ShowPopupAsync shows the popup inside a modal page
// and returns the value later given to CloseAsync, which closes that page.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui.Views
{
    public class Popup : ContentView
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

        internal TaskCompletionSource<object> resultado = new TaskCompletionSource<object>();
        internal ContentPage pagina;

        public async Task CloseAsync(object result = null)
        {
            if (pagina != null && pagina.Navigation.ModalStack.Contains(pagina))
            {
                await pagina.Navigation.PopModalAsync(false);
            }
            resultado.TrySetResult(result);
        }
    }

    public static class PopupExtensions
    {
        public static async Task<object> ShowPopupAsync(this Page page, Popup popup)
        {
            popup.pagina = new ContentPage { Content = popup, BackgroundColor = popup.Color };
            await page.Navigation.PushModalAsync(popup.pagina, false);
            return await popup.resultado.Task;
        }
    }
}
