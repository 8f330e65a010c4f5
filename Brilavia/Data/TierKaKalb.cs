/*
 * Entry of TierKa.Kaelber; Id_Kalb, the Id_Bez_ fields and GebGew are nullable, and TotGeb
 * defaults to false.
 */
namespace Brilavia.Data
{
	public class TierKaKalb
	{ 
		public int Id_KaKalb { get; set; }
		public int KaNr { get; set; }
		public int? Id_Kalb { get; set; }
		public string Ohrmarke { get; set; }
		public int? Id_Bez_Gsl { get; set; }
		public int? Id_Bez_Mehrling { get; set; }
		public bool TotGeb { get; set; }
		public double? GebGew { get; set; }
	}
}
