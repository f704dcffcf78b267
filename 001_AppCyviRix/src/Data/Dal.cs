/*
 * Runs two queries against "db_exteriores" through clsDBMySQL. Get_Usuario finds an active user by
 * key and turns the rows into Usuario objects by serializing them to JSON and reading them back.
 * Get_CensoCsv returns census rows joined with medium names as a DataTable.
 */
using System;
using System.Collections.Generic;
using LibDBAzure;
using Newtonsoft.Json;
using System.Data;
using App_CyviRix.Models;

namespace App_CyviRix.Data;
class Dal
{
    public MyDocContext ctx { get; set; }
    public Dal()
    {
        ctx = new MyDocContext("3", "db_exteriores");
    }

    public List<Usuario> Get_Usuario(string claveHit)
    {
        // BINARY makes the key comparison case-sensitive, and only rows with status 'A' match; the
        // key is inserted after EscaparSql.
        string Get = "Select Usuario, eMail, Clave From acc_usuariosOma Where BINARY Clave = '" + EscaparSql(claveHit) + "' And Status = 'A'";
        string data = JsonConvert.SerializeObject(clsDBMySQL.GetData("3", "db_exteriores", Get, "json").data);
        return JsonConvert.DeserializeObject<List<Usuario>>(data);
    }
    public DataTable Get_CensoCsv()
    {
        // The constant BkColor and Fotos columns complete the seven fields, in the order that
        // Censo.RutaCenso reads them.
        string Get = "Select c.IDMedio, c.IDCenso, m.Medio, c.Descripcion, c.TipoPublicidad, 'Transparent' As BkColor, 0 As Fotos ";
        Get += "From in_Censo c Left Join in_Medios m On c.IDMedio = m.IDMedio Order By m.Medio, c.IDCenso";
        return clsDBMySQL.GetData("3", "db_exteriores", Get, "json").data;
    }

    private static string EscaparSql(string valor)
    {
        return (valor ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''");
    }
}
