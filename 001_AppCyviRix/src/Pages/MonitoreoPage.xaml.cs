/*
 * A MAUI page that records photos against census rows kept in one CSV file. Loading the medio list
 * fills the picker, and choosing one loads its census rows off the UI thread into the collection
 * view. Tapping a row's frame, whose AutomationId holds the census id, captures a photo, saves it
 * under the image folder, raises the row's photo count, rewrites that CSV line and updates the
 * frame's label. Adding a census prompts for type and description, captures a photo, appends a new
 * CSV row and reloads. The handlers share nMedioSel, nCenSel and frameSelected, which must be set
 * before the photo methods run.
 */
using App_CyviRix.Models;

using CommunityToolkit.Maui.Views;


namespace App_CyviRix.Pages;

public partial class MonitoreoPage : ContentPage
{
	/// <summary>
	/// Set by frame_Selection just before Take_Photo, and read afterwards by actualiza_ArchivoCsv
	/// and asigna_FotosTomadas.
	/// </summary>
	Frame frameSelected;
	List<Medios> lstMedios;
	List<Censo> lstCenso;

	/// <summary>
	/// nMedioSel stays 0 until a medio is picked, which is what btnAgregarCenso_Clicked tests.
	/// </summary>
	int nMedioSel, nItemsMedio;
	int nCenSel;
	/// <summary>
	/// Painted on frames that gained a photo and written as the color field of the CSV row.
	/// </summary>
	Color clrBorder = Color.FromArgb("#684F00");

	public MonitoreoPage()
	{
		InitializeComponent();
		
		cmbMedio.SelectedIndexChanged += cmbMedio_SelectedIndexChanged;

		lblTitulo.Text = $"Ciclo {cVariables.ciclo}";
		aiLoading.IsVisible = false;
		carga_Medios();
	}
	private void cmbMedio_SelectedIndexChanged(object sender, EventArgs e)
	{
        Medios mSelObj = (Medios)cmbMedio.SelectedItem;
        nMedioSel = mSelObj.idmedio;
		carga_CensoMall();
    }
	private async void btnAgregarCenso_Clicked(object sender, EventArgs e)
	{
		// Without a selected medio, only an informational popup is shown.
		if (nMedioSel > 0)
		{
            cVariables.param_AlertPopup(false,"¿Agregar censo nuevo?");
            if ((bool)await this.ShowPopupAsync(new PopupPage()))
            {
                string Tipo = await DisplayPromptAsync("Nuevo Censo", "Asignar TipoPublicidad", "OK", "Cancel");
				if (!string.IsNullOrEmpty(Tipo))
				{
					string descrip = await DisplayPromptAsync("Nuevo Censo", "Asignar Descripción", "OK", "Cancel");
					if (!string.IsNullOrEmpty(descrip))
					{
						// Type and description are stored trimmed and upper-cased, and only when
						// both prompts returned text.
						Take_PhotoCenNuevo(Tipo.Trim().ToUpper(), descrip.Trim().ToUpper());
					}
				}

            }

        }
        else
		{
            cVariables.param_AlertPopup(true,"Para agregar censo nuevo debe seleccional mall");
            await this.ShowPopupAsync(new PopupPage());
        }
    }
    async void frame_Selection(object sender, EventArgs e)
    {
		Frame frmObj = (Frame)sender;
        cVariables.frame_TouchEffect(frmObj);

        // The frame's AutomationId carries the census id used to find the row in lstCenso.
        nCenSel = Convert.ToInt32(frmObj.AutomationId);

        Censo listObj = lstCenso.Where(c => c.idcenso == nCenSel).FirstOrDefault();
        if (listObj != null)
        {
            bool bShowMsg = true;
            // A census with no photos goes straight to the camera; one that already has photos
            // first asks for confirmation.
            if (listObj.fotos > 0)
            {
                cVariables.param_AlertPopup(false, $"¿Agregar foto a censo {nCenSel}?");
                bShowMsg = (bool)await this.ShowPopupAsync(new PopupPage());
            }

            if (bShowMsg)
            {
                frameSelected = frmObj;
                Take_Photo();

            }

        }


    }
    void carga_Medios()
	{
		lstMedios = Medios.GetCsv_Medios(cVariables.fileCsv);
		cmbMedio.ItemsSource = lstMedios;
		cmbMedio.ItemDisplayBinding = new Binding("medio");
	}
	async void carga_CensoMall()
	{
        // Selection and the old list are cleared before the reload, so the view is empty while the
        // file is read.
        nCenSel = 0;
        lstCenso = null;
        cvCenso.ItemsSource = null;

        lblTitulo.Text = $"Ciclo {cVariables.ciclo}";
        aiLoading.IsVisible = true;
        lblEmptyView.Text = "Cargando censo...";

        // The CSV is read on a worker thread; the assignments after the await run back on the
        // page's context.
        await Task.Run(() =>
        {
            //Aqui carga al los valores de la seleccion que haya porque se puede agregar despues fotos en la misma sesion
            lstCenso = Censo.GetCsv_CensoMedio(cVariables.fileCsv, nMedioSel);
        });

        aiLoading.IsVisible = false;
        lblEmptyView.IsVisible = false;
        cvCenso.ItemsSource = lstCenso;

        nItemsMedio = lstCenso.Count();
        lblTitulo.Text = $"Ciclo {cVariables.ciclo} / Items {nItemsMedio}";
    }


    async void Take_PhotoCenNuevo(string tipo, string desc)
	{
        if (MediaPicker.Default.IsCaptureSupported)
        {
            FileResult photo = await MediaPicker.Default.CapturePhotoAsync();
            if (photo != null)
            {
                string sFecha = DateTime.UtcNow.AddHours(-6).ToString("yyyyMMddHHmmss");
                // The new census id is the time as HHmmss, negated; at 14:30:05 it is -143005, and
                // at 00:01:05 int.Parse drops the zeros, giving -105.
                int censoHora = -Math.Abs(int.Parse(DateTime.UtcNow.AddHours(-6).ToString("HHmmss")));

                // This id takes the place of the census id in the photo file name, which otherwise
                // follows the pattern in Take_Photo.
                photo.FileName = $"I_{cVariables.ciclo}_{nMedioSel}_{censoHora}_{sFecha}_0.jpg";

                string pathFoto = Path.Combine(cVariables.pathImgs, photo.FileName);

                using (Stream sourceStream = await photo.OpenReadAsync())
                using (FileStream localFileStream = File.OpenWrite(pathFoto))
                {
                    await sourceStream.CopyToAsync(localFileStream);

                    var mediosObj = (Medios)cmbMedio.SelectedItem;
                    string dataCsv = Censo.FilaCsv(nMedioSel, censoHora, mediosObj.medio, desc, tipo, clrBorder.ToArgbHex(false), 1);

                    // The new row is appended, and the reload then shows it together with its
                    // count of 1.
                    File.AppendAllLines(cVariables.fileCsv, new List<string>() { dataCsv });
                    carga_CensoMall();
                }
            }

            //Limpia seleccion
            frameSelected = null;
            // Selection is cleared even when the camera was cancelled, but only on devices that
            // support capture.
            cvCenso.SelectedItem = null;
            nCenSel = 0;
        }
    }

    async void Take_Photo()
    {
        if (MediaPicker.Default.IsCaptureSupported)
        {
            FileResult photo = await MediaPicker.Default.CapturePhotoAsync();
            if (photo != null)
            {
                string sFecha = DateTime.UtcNow.AddHours(-6).ToString("yyyyMMddHHmmss");
                // Name pattern: cycle, medio id, census id and timestamp, ending in _0.jpg.
                photo.FileName = $"I_{cVariables.ciclo}_{nMedioSel}_{nCenSel}_{sFecha}_0.jpg";
                string pathFoto = Path.Combine(cVariables.pathImgs, photo.FileName);
                
                using (Stream sourceStream = await photo.OpenReadAsync())
                using (FileStream localFileStream = File.OpenWrite(pathFoto))
                {
                    await sourceStream.CopyToAsync(localFileStream);
                    Censo listObj = lstCenso.Where(c => c.idcenso == nCenSel).FirstOrDefault();
                    if (listObj != null)
                    {
                        listObj.fotos++;
                        // The border is colored before the CSV update because actualiza_ArchivoCsv
                        // reads the color back from frameSelected.
                        frameSelected.BorderColor = clrBorder;
                        actualiza_ArchivoCsv(listObj.fotos);
                        asigna_FotosTomadas(listObj.fotos);
                    }
                }

            }

            //Limpia seleccion
            frameSelected = null;
            cvCenso.SelectedItem = null;
            nCenSel = 0;
        }

    }
	void actualiza_ArchivoCsv(int fotos)
	{
        var readcsv = File.ReadAllLines(cVariables.fileCsv, System.Text.Encoding.UTF8);
        // Starts at 1 to skip the header row; field 1 is matched against nCenSel, and fields 5 and
        // 6 take the color and photo count.
        for (int x = 1; x < readcsv.Length; x++)
        {
            string csvLinea = readcsv[x];

            string[] dataCsv = Censo.CamposCsv(csvLinea);
            if (int.Parse(dataCsv[1]) == nCenSel)
            {
                dataCsv[5] = frameSelected.BorderColor.ToArgbHex(false);
                dataCsv[6] = fotos.ToString();
                csvLinea = Censo.FilaCsv(dataCsv);
                readcsv[x] = csvLinea;

                break;
            }
        }

        // The whole file is rewritten, even when no line matched.
        File.WriteAllLines(cVariables.fileCsv, readcsv);

    }

	/// <summary>
	/// Finds the first label under the selected frame whose text starts with "fotos" in any case,
	/// and replaces its text with the new count.
	/// </summary>
	void asigna_FotosTomadas(int fotos)
	{
        List<IVisualTreeElement> nls = frameSelected.GetVisualTreeDescendants().ToList();
        for (int x = 0; x < nls.Count(); x++)
        {
            if ((nls[x] is Label) && ((Label)nls[x]).Text.Substring(0, 5).ToUpper() == "FOTOS")
            {
                ((Label)nls[x]).Text = $"Fotos: {fotos}";
                break;
            }
        }

    }
}
