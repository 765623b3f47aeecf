/*
 * Juristic schools for the calculation; Shafii is the zero value.
 */
namespace Mecca.Models
{
	public enum JuristicMethod
	{
		Shafii, // Shafii
		Hanafi
	}
}
