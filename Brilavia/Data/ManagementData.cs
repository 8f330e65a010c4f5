/*
 * Bundles lists of Betrieb, Tier and the other records plus the settings on top of
 * ManagementDataBase; each member starts null.
 */
using System.Collections.Generic;
using ManagementBase.Data;

namespace Brilavia.Data
{
	public class ManagementData : ManagementDataBase
	{
		/// <summary>
		/// Betrieb here resolves to Brilavia.Data.Betrieb, not the imported one, because the
		/// enclosing namespace is searched before the using directive.
		/// </summary>
		public List<Betrieb> Betriebe { get; set; }
		public List<Adresse> Adressen { get; set; }
		public List<Rasse> Rassen { get; set; }
		public List<Bez> Bezeichner { get; set; }
		public List<Med> Medikamente { get; set; }
		public List<Beh> Behandlungen { get; set; }
		public List<Bulle> Bullen { get; set; }
		public List<Tier> Tiere { get; set; }
		public List<string> Dokumentationstypen { get; set; }
		public Einstellungen Einstellungen { get; set; }
		public List<Arbeitsplan> Arbeitsplaene { get; set; }

	}
}
