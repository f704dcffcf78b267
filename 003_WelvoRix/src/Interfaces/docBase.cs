/*
 * A class with two read-write string properties, id and TipoClase.
 */
namespace WelvoRix.Interfaces
{
    public class docBase
    {
        public string id { get; set; }
        public string TipoClase { get; set; }
    }
}
