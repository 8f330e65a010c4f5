/*
 * Record with int Id, Id_Betr and Id_Ka; MilchMenge and the three Pro values are nullable
 * decimals, while Zellen, Harnstoff, Nr, MelkTg and KaNr are nullable ints.
 */
using System;

namespace Brilavia.Data
{
	public class TierMLP
	{ 
		public int Id { get; set; }
		public int Id_Betr { get; set; }
		public int Id_Ka { get; set; }
		public DateTime? Datum { get; set; }
		public decimal? MilchMenge { get; set; }
		public decimal? FettPro { get; set; }
		public decimal? EiwPro { get; set; }
		public decimal? LaktosePro{ get; set; }
		public int? Zellen { get; set; }
		public int? Harnstoff { get; set; }
		public int? Nr { get; set; }
		public int? MelkTg { get; set; }
		public int? KaNr { get; set; }

	}
}
