/*
 * Flat address record: an int Id plus string fields only, so on a new instance every text field is
 * null and Id is 0.
 */
namespace Brilavia.Data
{
	public class Adresse
	{ 
		public int Id { get; set; }
		public string Name { get; set; }
		public string Vorname { get; set; }
		public string Kuerzel { get; set; }
		public string Strasse { get; set; }
		public string Ort { get; set; }
		public string Plz { get; set; }
		public string Land { get; set; }
		public string Telefon { get; set; }
		public string Fax { get; set; }
		public string Modem { get; set; }
		public string MailBox { get; set; }
		public string Notiz { get; set; }
		public string Zusatz { get; set; }
		public string Hausnr { get; set; }
		/// <summary>
		/// Telefon_2, Mobil and Mobil_2 are separate single-value fields rather than a list of
		/// numbers.
		/// </summary>
		public string Telefon_2 { get; set; }
		public string Mobil { get; set; }
		public string Mobil_2 { get; set; }

	}
}
