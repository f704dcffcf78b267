// Stand-in for CommunityToolkit.Maui's Popup: ShowPopupAsync opens the popup over the page, as the
// toolkit does, without navigating (so the page gets no Appearing when it closes), and returns the
// value later given to CloseAsync, which closes it. The host (stubs/Device) shows the open popups.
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

        public Task CloseAsync(object result = null)
        {
            lock (PopupExtensions.Abiertos)
            {
                PopupExtensions.Abiertos.Remove(this);
            }
            resultado.TrySetResult(result);
            return Task.CompletedTask;
        }
    }

    public static class PopupExtensions
    {
        // Los popups abiertos, el último encima.
        public static readonly List<Popup> Abiertos = new List<Popup>();

        public static Task<object> ShowPopupAsync(this Page page, Popup popup)
        {
            lock (Abiertos)
            {
                Abiertos.Add(popup);
            }
            return popup.resultado.Task;
        }
    }
}
