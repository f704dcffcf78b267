/*
 * Provides a fixed two-entry gender list, rebuilt on each call, and a lookup that maps code 1 to
 * the first entry and every other number to the second.
 */
using System.Collections.Generic;

namespace WelvoRix
{
    public class clsGenero
    {
        public int CodigoGenero { get; set; }
        public string NombreGenero { get; set; }

        public static List<clsGenero> GetGeneros()
        {
            var lst = new List<clsGenero>() { new clsGenero() { CodigoGenero = 1,  NombreGenero = "MASCULINO" }, new clsGenero() {CodigoGenero = 2, NombreGenero = "FEMENINO" } };
            return lst;
        }

        public clsGenero GetGeneroByNumber(int NumeroGenero)
        {
            var lst = GetGeneros();

            // Any value other than 1, such as 0 or 3, returns FEMENINO.
            if (NumeroGenero == 1)
                return lst[0];
            else
                return lst[1];
        }
    }
}
