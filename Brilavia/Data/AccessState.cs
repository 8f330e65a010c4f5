/*
 * Carries one settable string, Dokumentationstyp; a new instance leaves it null.
 */
namespace Brilavia.Data
{
	public class AccessState
	{ 
		public string Dokumentationstyp { get; set; }
	}
}
