// Stand-in for CommunityToolkit.Maui's FolderPicker: it asks for the folder's path on the window's
// current page and succeeds only for a folder that exists.
using Microsoft.Maui.Controls;

namespace CommunityToolkit.Maui.Storage
{
    public class Folder
    {
        public string Path { get; set; }
    }

    public class FolderPickerResult
    {
        public Folder Folder { get; set; }
        public bool IsSuccessful { get; set; }
    }

    public static class FolderPicker
    {
        public static async Task<FolderPickerResult> PickAsync(CancellationToken cancellationToken)
        {
            var pagina = Application.Current.Windows[0].Page;
            string ruta = await pagina.DisplayPromptAsync("Seleccionar carpeta", "Ruta de la carpeta");
            if (string.IsNullOrEmpty(ruta) || !Directory.Exists(ruta))
            {
                return new FolderPickerResult { IsSuccessful = false };
            }
            return new FolderPickerResult { IsSuccessful = true, Folder = new Folder { Path = ruta } };
        }
    }
}
