/*
 * Record with Id_Tro, Id_Tier and Id_Ka keys, a nullable Datum and a nullable Id_Bez_Tech.
 */
using System;

namespace Brilavia.Data
{
	public class TierTro
	{ 
		public int Id_Tro { get; set; }
		public int Id_Tier { get; set; }
		public int Id_Ka { get; set; }
		public DateTime? Datum { get; set; }
		public int? Id_Bez_Tech { get; set; }
	}
}
