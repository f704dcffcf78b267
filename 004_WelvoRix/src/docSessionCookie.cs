/*
 * Defines two document types deriving from docBase, each tagging itself in its constructor with a
 * fixed TipoClase value. docSessionCookie also assigns its id from Helpers.GetRecordLocatorFecha.
 */
using WelvoRix.Interfaces;
using System;

namespace WelvoRix
{
    public class docSessionCookie : docBase
    {
        public docSessionCookie()
        {
            this.id = Helpers.GetRecordLocatorFecha();
            this.TipoClase = TipoClaseCosmos;
        }

        public static readonly string TipoClaseCosmos = "docSessionToken";

        public DateTime ExpirationDate { get; set; }
        public string UsuarioID { get; set; }
        public string AppID { get; set; }
        public string IP { get; set; }
    }

    public class docToken : docBase
    {
        public string Token { get; set; }
        public DateTime ExpirationDate { get; set; }

        public docToken()
        {
            TipoClase = TipoClaseCosmos;
        }

        /// <summary>
        /// Unlike the readonly value in docSessionCookie, this field can be reassigned, which
        /// changes the tag given to instances created afterwards.
        /// </summary>
        public static string TipoClaseCosmos = "docToken";
    }
}
