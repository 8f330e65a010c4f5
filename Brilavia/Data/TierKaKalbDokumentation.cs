/*
 * Like TierKaKalb but without ids and with a non-nullable Id_Bez_Gsl.
 */
namespace Brilavia.Data
{
	public class TierKaKalbDokumentation
	{ 
		public string Ohrmarke { get; set; }
		public int Id_Bez_Gsl { get; set; }
		public bool TotGeb { get; set; }
		public double? GebGew { get; set; }

	}
}
