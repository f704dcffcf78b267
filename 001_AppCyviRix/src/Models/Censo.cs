using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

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
        return File.ReadAllLines(archivo, Encoding.UTF8).Skip(1)
            .Select(RutaCenso)
            .Where(m => m.idmedio == medio)
            .OrderBy(id => id.idcenso)
            .ToList();
    }
    public static Censo RutaCenso(string row)
    {
        string[] details = row.Split(';');
        return new Censo
        {
            idmedio = Convert.ToInt32(details[0]),
            idcenso = Convert.ToInt32(details[1]),
            medio = details[2],
            descripcion = details[3],
            tipopublicidad = details[4],
            bkcolor = details[5].ToString() == "Transparent" ? Microsoft.Maui.Graphics.Colors.Transparent : Microsoft.Maui.Graphics.Color.FromArgb(details[5]),
            fotos = Convert.ToInt32(details[6])
        };
    }
}
