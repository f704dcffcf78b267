/*
 * Plain data holders: Usuario receives the rows from Dal.Get_Usuario, and ArchivosImgs keeps a
 * file's id, path, name, date and size.
 */
namespace App_CyviRix.Models;

public class Usuario
{
    public string usuario {  get; set; }
    public string email {  get; set; }
    public string clave {  get; set; }
}
public class ArchivosImgs
{
    public int idfile { get; set; }
    public string fullpath { get; set; }
    public string file { get; set; }
    public string fecfile { get; set; }
    public string sizefile { get; set; }
}
