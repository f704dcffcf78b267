/*
 * Shows a gallery of the .jpg files in one folder. On first appearance a background task builds a
 * list of entries, each with a running number, path, name, creation date text and size text, and
 * the list is then bound to the collection view. Tapping a frame finds the entry whose number is
 * in the frame's AutomationId and opens a modal page bound to it.
 */
using App_CyviRix.Models;

namespace App_CyviRix.Pages;

public partial class GalleryFilesPage : ContentPage
{
	bool isAppearing = false;
	List<ArchivosImgs> lstArchivos = [];
	DirectoryInfo dir = new DirectoryInfo(cVariables.pathImgs);

	public GalleryFilesPage()
	{
		InitializeComponent();
		lblItems.IsVisible = false;
		aiLoading.IsVisible = true;
	}

    protected override async void OnAppearing()
    {
        // The flag limits the scan to the first appearance, so coming back from the modal page
        // does not append the files to the list a second time.
        if (!isAppearing)
		{
			await Task.Run(() =>
			{
				Thread.Sleep(500);
				llena_ListaArchivos();
			});

			lblItems.Text = $"{lstArchivos.Count} imágenes";
			cvGallery.ItemsSource = lstArchivos;
			lblItems.IsVisible = true;
			aiLoading.IsVisible = false;
			isAppearing = true;
		}
    }

	async void frame_Selection(object sender, EventArgs e)
	{
		var vFrm = (Frame)sender;
		// A null AutomationId converts to 0, which matches no entry because numbering starts at 1.
		var idfile = Convert.ToInt32(vFrm.AutomationId);

        var item = lstArchivos.Where(x=> x.idfile == idfile).FirstOrDefault();

		if (item != null)
		{
            await Navigation.PushModalAsync(new GalleryShowPage
            {
                BindingContext = item
            }, true);
        }
    }

	void llena_ListaArchivos()
	{
		int cont = 1;
		foreach( var file in dir.GetFiles("*.jpg"))
		{
			var fSize = file_Size(file);
			var item = new ArchivosImgs{
				idfile = cont,
				fullpath = file.FullName,
				file = file.Name,
				fecfile = file.CreationTime.ToString("dd MMM yyyy HH:mm"),
				sizefile = fSize
			};
			lstArchivos.Add(item);
			cont++;
        }
    }

	string file_Size(FileInfo file)
	{
		string size = string.Empty;
		float length = file.Length;
		// Each unit's value is rounded up, e.g. 2,500,000 bytes is above 1.024e6, and 2.44 becomes
		// "3 MB".
		if (length > 1.024e+09f) {
			size = $"{Math.Ceiling(length / 1.024e+09f)} GB";
		}
		else if (length > 1.024e+06f)
		{
			size = $"{Math.Ceiling(length / 1.024e+06f)} MB";
		}
		else if (length > 1024f)
		{
			size = $"{Math.Ceiling(length / 1024f)} KB";
		}
		else
		{
			size = $"{length} B";
		}

		return size;
    }
}
