/*
 * Keeps the day as DateTime? and the time of day as TimeSpan?; adding WiegeUhrzeit to
 * WiegeDatum.Date gives one timestamp.
 */
using System;

namespace Brilavia.Data
{
	public class TierGew
	{ 
		public int Id_Gew { get; set; }
		public DateTime? WiegeDatum { get; set; }
		public TimeSpan? WiegeUhrzeit { get; set; }
		public double? Masse { get; set; }
		public double? Bonitur { get; set; }
		public double? Zunahme { get; set; }
		public int? Id_Bez_Tech { get; set; }
	}
}
