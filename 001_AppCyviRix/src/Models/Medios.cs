/*
 * Builds the list of media from the census CSV by reading columns 0 and 2 through Censo.CamposCsv.
 * DistinctBy keeps the first row for each medio name, along with that row's idmedio.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace App_CyviRix.Models;

public class Medios
{
    public int idmedio {  get; set; }
    public string medio {  get; set; }

    public static List<Medios> GetCsv_Medios(string archivo)
    {
        return File.ReadAllLines(archivo, Encoding.UTF8).Skip(1)
            .Select(GpoMedios).DistinctBy(m => m.medio)
            .ToList();
    }
    public static Medios GpoMedios(string row)
    {
        string[] details = Censo.CamposCsv(row);
        return new Medios
        {
            idmedio = Convert.ToInt32(details[0]),
            medio = details[2],
        };
    }
}
