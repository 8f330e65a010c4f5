/*
 * Six prefixes, M and V and their two-letter combinations MM, MV, VM and VV, each carry a _Lom
 * string and a _Name string; all start null.
 */
namespace Brilavia.Data
{
	public class TierAbstammung
	{ 
		public string M_Lom { get; set; }
		public string M_Name { get; set; }
		public string V_Lom { get; set; }
		public string V_Name { get; set; }
		public string MM_Lom { get; set; }
		public string MM_Name { get; set; }
		public string MV_Lom { get; set; }
		public string MV_Name { get; set; }
		public string VM_Lom { get; set; }
		public string VM_Name { get; set; }
		public string VV_Lom { get; set; }
		public string VV_Name { get; set; }
	}
}
