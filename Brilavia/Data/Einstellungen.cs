/*
 * Settings holder whose constructor creates the nested NummernKreis, so Nummernkreis is non-null
 * on a fresh instance, while Id_Bez_ProzessComputer_Def stays null until set.
 */
namespace Brilavia.Data
{
	public class Einstellungen
	{
		public class NummernKreis
		{
			public bool Om_NachGsl { get; set; }
			public string Om { get; set; }
			public string Om_m { get; set; }
			public string Om_w { get; set; }
		}
		public NummernKreis Nummernkreis { get; set; }
		public Einstellungen()
		{
			Nummernkreis = new NummernKreis();
		}
		public int? Id_Bez_ProzessComputer_Def { get; set; }
	}
}
