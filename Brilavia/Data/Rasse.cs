/*
 * Catalog entry with int Id_Ras, Code, Term, Kurz and an int Archiv.
 */
namespace Brilavia.Data
{
	public class Rasse
	{
		public int Id_Ras { get; set; }
		public string Code { get; set; }
		public string Term { get; set; }
		public string Kurz { get; set; }
		public int Archiv { get; set; }
	}
}
