/*
 * Holds a fixed catalogue of eight countries with full and short names, and looks one up by code.
 * GetPaises builds a fresh list on each call, so lookups never share a list instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace WelvoRix
{
    public class clsPais
    {
        public int CodigoPais { get; set; }
        public string NombrePais { get; set; }
        public string NombreSmall { get; set; }

        public static List<clsPais> GetPaises()
        {
            var lst = new List<clsPais>() {
                new clsPais() { CodigoPais = 1, NombrePais = "ESTADOS UNIDOS", NombreSmall = "USA" }, new clsPais() { CodigoPais = 52, NombrePais = "MEXICO", NombreSmall = "MX" },
                new clsPais() { CodigoPais = 502, NombrePais = "GUATEMALA", NombreSmall = "GT" }, new clsPais() { CodigoPais = 503, NombrePais = "EL SALVADOR", NombreSmall = "SV" },
                new clsPais() { CodigoPais = 504, NombrePais = "HONDURAS", NombreSmall = "HN" }, new clsPais() { CodigoPais = 505, NombrePais = "NICARAGUA", NombreSmall = "NI" },
                new clsPais() { CodigoPais = 506, NombrePais = "COSTA RICA", NombreSmall = "CR" }, new clsPais() { CodigoPais = 507, NombrePais = "PANAMA", NombreSmall = "PA" } };
            return lst;
        }

        public static clsPais GetPaisFromCodigoPais(int CodigoPais)
        {
            // Codes are unique in this list, so FirstOrDefault finds at most one match. An unknown
            // code such as 999 yields an empty clsPais with CodigoPais 0 and null names rather
            // than null.
            var obj = GetPaises().Where(o => o.CodigoPais == CodigoPais).FirstOrDefault();
            if (obj == null)
                return new clsPais();

            return obj;
        }
    }
}
