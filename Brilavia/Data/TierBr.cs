/*
 * Holds Id_Bs, BrNr, a nullable BrDatum and a nullable Id_Bez_Tech.
 */
using System;

namespace Brilavia.Data
{
	public class TierBr
	{
		public int Id_Bs { get; set; }
		public int BrNr { get; set; }
		public DateTime? BrDatum { get; set; }
		public int? Id_Bez_Tech { get; set; }
	}
}
