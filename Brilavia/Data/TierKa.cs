/*
 * Entry of Tier.Kalbungen: int Id_Ka and KaNr, nullable date, counts and Id_Bez_ references, plus
 * four nested lists that each start null.
 */
using System;
using System.Collections.Generic;

namespace Brilavia.Data
{
	public class TierKa
	{ 
		public int Id_Ka { get; set; }
		public DateTime? KaDatum { get; set; }
		public int KaNr { get; set; }
		public int? Id_Bez_KaTech { get; set; }
		public int? ZwischenkalbeZeitTg { get; set; }
		public int? RastZeitTg { get; set; }
		public int? GuestZeitTg { get; set; }
		public int? AzLeb { get; set; }
		public int? AzTot { get; set; }
		public int? Id_Bez_Verlauf { get; set; }
		public int? Id_Bez_Verbleib { get; set; }
		public int? Id_Bez_Gslc { get; set; }
		public DateTime? TroDatum { get; set; }
		public int? Id_Bez_TroTech { get; set; }

		/// <summary>
		/// Brunstdaten and Besamungen hang under this record; TierBr and TierBs share the Id_Bs key
		/// name.
		/// </summary>
		public List<TierBr> Brunstdaten { get; set; }
		public List<TierBs> Besamungen { get; set; }
		public List<TierTu> Traechtigkeitsuntersuchungen { get; set; }
		public List<TierKaKalb> Kaelber { get; set; }
	}
}
