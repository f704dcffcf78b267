/*
 * Turns semicolon-delimited CSV census rows into Censo objects and formats values back into such
 * rows. CamposCsv splits one line with CsvHelper, RutaCenso maps the seven fields by position, and
 * GetCsv_CensoMedio applies this to every data line of a file for one medium.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;

namespace App_CyviRix.Models;

public class Censo
{
    public int idmedio {  get; set; }
    public int idcenso {  get; set; }
    public string medio {  get; set; }
    public string descripcion {  get; set; }
    public string tipopublicidad {  get; set; }
    public Microsoft.Maui.Graphics.Color bkcolor {  get; set; }
    public int fotos {  get; set; } = 0;


    public static List<Censo> GetCsv_CensoMedio(string archivo, int medio)
    {
        // Skip(1) drops the header line, and rows are then filtered by idmedio and sorted by
        // idcenso, so medium 5 yields only its own entries.
        return File.ReadAllLines(archivo, Encoding.UTF8).Skip(1)
            .Select(RutaCenso)
            .Where(m => m.idmedio == medio)
            .OrderBy(id => id.idcenso)
            .ToList();
    }
    public static Censo RutaCenso(string row)
    {
        string[] details = CamposCsv(row);
        // A non-numeric id or fotos field makes Convert.ToInt32 throw, and any bkcolor other than
        // "Transparent" goes through Color.FromArgb.
        return new Censo
        {
            idmedio = Convert.ToInt32(details[0]),
            idcenso = Convert.ToInt32(details[1]),
            medio = details[2],
            descripcion = details[3],
            tipopublicidad = details[4],
            bkcolor = details[5] == "Transparent" ? Microsoft.Maui.Graphics.Colors.Transparent : Microsoft.Maui.Graphics.Color.FromArgb(details[5]),
            fotos = Convert.ToInt32(details[6])
        };
    }

    // Una fila del csv con las reglas con que CsvHelper la escribe en CargaCensoPage: un campo con
    // ';', comillas o espacios al inicio o al final va entre comillas.
    static readonly CsvConfiguration configCsv = new CsvConfiguration(CultureInfo.InvariantCulture) { Delimiter = ";" };

    public static string[] CamposCsv(string row)
    {
        using (var parser = new CsvParser(new StringReader(row), configCsv))
        {
            // An empty row gives an empty array, not null.
            return parser.Read() ? parser.Record : new string[0];
        }
    }

    public static string FilaCsv(params object[] campos)
    {
        using (var writer = new StringWriter())
        {
            // Disposing the inner CsvWriter flushes the fields before writer.ToString reads them;
            // NextRecord is never called, so no line break is added.
            using (var csv = new CsvWriter(writer, configCsv))
            {
                foreach (object campo in campos)
                {
                    csv.WriteField(campo.ToString());
                }
            }
            return writer.ToString();
        }
    }
}
