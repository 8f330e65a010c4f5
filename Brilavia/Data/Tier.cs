/*
 * Combines a TierIdent and TierAbstammung with lists of sender, Kalbungen, Behandlungen, MLP,
 * weight and Anpaar records; each list is null until assigned, so callers must check before
 * iterating.
 */
using System.Collections.Generic;

namespace Brilavia.Data
{
	public class Tier
	{ 
		public TierIdent Ident { get; set; }
		public TierAbstammung Abstammung { get; set; }
		public List<TierSender> Sender { get; set; }
		public List<TierKa> Kalbungen { get; set; }
		public List<TierBeh> Behandlungen { get; set; }
		public List<TierMLP> MLPKontrollen { get; set; }
		public List<TierGew> Gewichte { get; set; }
		public List<TierAnpaarVorschlag> AnpaarVorschlaege { get; set; }
	}
}
