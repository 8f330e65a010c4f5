/*
 * Named list of int ids; TierIds is null until assigned.
 */
using System.Collections.Generic;

namespace Brilavia.Data
{
	public class Arbeitsplan
	{ 
		public string Name { get; set; }
		public List<int> TierIds { get; set; }
	}
}
