/*
 * Declares Modelos, an internal class in the models namespace that has no members.
 */
namespace App_CyviRix.Models;

class Modelos
{
}
