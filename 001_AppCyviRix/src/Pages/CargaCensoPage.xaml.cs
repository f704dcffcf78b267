/*
 * Loads census data on a button tap and saves it as a semicolon-separated CSV file at
 * cVariables.fileCsv. It first checks the connection, then queries Dal on a background thread
 * while a loading indicator shows. It closes the modal page once the file exists, and shows an
 * alert popup if there is no connection or an error occurs.
 */
using App_CyviRix.Data;
using CommunityToolkit.Maui.Views;
using CsvHelper;
using CsvHelper.Configuration;
using System.Data;
using System.Globalization;
using System.IO;

namespace App_CyviRix.Pages;

public partial class CargaCensoPage : ContentPage
{
	Dal dal = new Dal();
    public CargaCensoPage()
    {
        InitializeComponent();
        btnCargarDatos.Clicked += this.BtnCargarDatos_Clicked;
        lblCiclo.Text = cVariables.ciclo.ToString();

        aiLoading.IsVisible = false;
        lblCargando.IsVisible = false;
    }

    private async void BtnCargarDatos_Clicked(object sender, EventArgs e)
    {
        if (cVariables.valida_Conexion())
        {
            try
            {
                aiLoading.IsVisible = true;
                lblCargando.IsVisible = true;

                // The query and file write run off the UI thread, and the await resumes here so
                // the indicators can be hidden.
                await Task.Run(() => Genera_CsvCenso());

                aiLoading.IsVisible = false;
                lblCargando.IsVisible = false;

                // The modal closes only when a CSV file exists at the path; otherwise the page
                // stays open.
                if (File.Exists(cVariables.fileCsv))
                {
                    await Navigation.PopModalAsync();
                }
            }
			catch (Exception ex)
            {
                aiLoading.IsVisible = false;
                lblCargando.IsVisible = false;

                cVariables.param_AlertPopup(true, "Hubo un problema " + ex.Message);
                await this.ShowPopupAsync(new PopupPage());
            }
        }
        else
        {
            cVariables.param_AlertPopup(true, "Sin conexión a internet!!");
            await this.ShowPopupAsync(new PopupPage());
        }
    }

    private void Genera_CsvCenso()
    {
	    DataTable dataTable = dal.Get_CensoCsv();

		// With zero rows nothing is written, and any existing file is left untouched.
		if (dataTable.Rows.Count > 0)
		{
			var config = new CsvConfiguration(CultureInfo.InvariantCulture)
			{
				Delimiter = ";",
			};

			// CreateText overwrites an existing file, and disposing both writers at block end
			// flushes the output.
			using (var writer = File.CreateText(cVariables.fileCsv))
			using (var csv = new CsvWriter(writer, config, false))
			{
				// Escribe los encabezados de columna
				foreach (DataColumn column in dataTable.Columns)
				{
					csv.WriteField(column.ColumnName);
				}
				csv.NextRecord();

				// Escribe los datos
				for (int i = 0; i < dataTable.Rows.Count; i++)
				{
					for (int j = 0; j < dataTable.Columns.Count; j++)
					{
						// Cells go through ToString, so a DBNull value becomes an empty field.
						csv.WriteField(dataTable.Rows[i][j].ToString());
					}
					csv.NextRecord();
				}
			}
		}
	}
}
