/*
 * Pairs an int Id with a MedCode string; both are plain settable values.
 */
namespace Brilavia.Data
{
	public class BehStdMed
	{ 
		public int Id { get; set; }
		public string MedCode { get; set; }
	}
}
