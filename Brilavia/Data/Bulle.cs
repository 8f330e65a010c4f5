/*
 * Wraps a TierIdent, the same identity shape a Tier uses; Ident is null until set.
 */
namespace Brilavia.Data
{
	public class Bulle
	{ 
		public TierIdent Ident { get; set; }
	}
}
