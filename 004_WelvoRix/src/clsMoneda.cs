/*
 * Supplies a fixed catalogue of eight currencies as a new list on every call, so callers may
 * change the returned list without affecting later calls. Its codes are the same eight values used
 * by the country list in clsPais.
 */
using System.Collections.Generic;

namespace WelvoRix
{
    public class clsMoneda
    {
        public int CodigoMoneda { get; set; }
        public string NombreMoneda { get; set; }

        public static List<clsMoneda> GetMonedas()
        {
            var lst = new List<clsMoneda>() {
                new clsMoneda() { CodigoMoneda = 1, NombreMoneda = "DOLLAR" }, new clsMoneda() { CodigoMoneda = 52, NombreMoneda = "PESO MX" },
                new clsMoneda() { CodigoMoneda = 502, NombreMoneda = "QUETZAL" }, new clsMoneda() { CodigoMoneda = 503, NombreMoneda = "COLON SV" },
                new clsMoneda() { CodigoMoneda = 504, NombreMoneda = "LEMPIRA" }, new clsMoneda() { CodigoMoneda = 505, NombreMoneda = "CORDOBA" },
                new clsMoneda() { CodigoMoneda = 506, NombreMoneda = "COLON" }, new clsMoneda() { CodigoMoneda = 507, NombreMoneda = "BALBOA" } };
            return lst;
        }
    }
}
