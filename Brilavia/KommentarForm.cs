/*
 * Builds a comment documentation from the default items, an action selection and the technician
 * and comment fields. The second constructor refills these fields from a pending booking, and
 * CreateDokumentation reads them back into a TierKomDokumentation.
 */
using PerpetualEngine.Storage;
using AppCore.InputForm;
using ManagementBase;
using Brilavia.Data;
using ManagementBase.Data;

namespace Brilavia
{
	/// <summary>
	/// Free comment form; only a chosen comment is required, the action is optional.
	/// </summary>
	public class KommentarForm : DokumentationsForm
	{
		public const string Name = "Kommentar";
		private SingleSelectionItem bezug;

		public KommentarForm(Parameters parameters): base("Kommentar", parameters)
		{
			AddDefaultItems();

			Add(bezug = CreateBezeichnerSelection("Aktion", "AKTION"));

			AddTechnikerAndKommentar();

			AddDeleteAction();
		}

		public KommentarForm(Parameters parameters, RindOffeneBuchung buchung) : this(parameters)
		{
			var k = buchung.Data.Kommentar;

			SetOffeneBuchung(buchung);
			// An id of 0 means not chosen and leaves the selection as the first constructor built
			// it.
			if (k.Id_Bez_Aktion != 0) SetBezeichner(bezug, k.Id_Bez_Aktion);
			if (k.Id_Bez_Tech.HasValue) SetBezeichner(techniker, k.Id_Bez_Tech.Value);
			if (k.Id_Bez_Kom != 0) SetBezeichner(kommentar, k.Id_Bez_Kom);
		}

		protected override ManagementBase.Data.TierDokumentationBase CreateDokumentation()
		{
			TierKomDokumentation k = new TierKomDokumentation();
			SetBaseDataValidated(k);
			k.KomDatum = k.Zeitpunkt = datum.Value;

			// No action chosen is stored as 0.
			k.Id_Bez_Aktion = BezeichnerIdOrDefault(bezug).GetValueOrDefault();

			if (TechnikerId.HasValue) {
				k.Id_Bez_Tech = TechnikerId.Value;
			}
			// Without a chosen technician or comment, the record keeps its defaults for those
			// fields.
			if (KommentarId.HasValue) {
				k.Id_Bez_Kom = KommentarId.Value;
			}
			return k;
		}

		protected override bool ValidateForSending()
		{
			// The && stops at the first failed check, so the comment error shows only after the
			// base data passes.
			return (ValidateBaseData() && ValidateBezeichner(kommentar, "Kein Kommentar gewählt"));
		}
	}
}
