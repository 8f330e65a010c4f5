/*
 * Code-set entry: Code with Kurz and Lang texts, an int Id_Bez and an int Archiv.
 */
namespace Brilavia.Data
{
	public class BezCodeset
	{ 
		public string Code { get; set; }
		public string Kurz { get; set; }
		public string Lang { get; set; }
		public int Id_Bez { get; set; }
		public int Archiv { get; set; }
	}
}
