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

		/// <summary>
		/// Restores the base booking data, then the action, technician and comment.
		/// </summary>
		public KommentarForm(Parameters parameters, RindOffeneBuchung buchung) : this(parameters)
		{
			var k = buchung.Data.Kommentar;

			SetOffeneBuchung(buchung);
			SetBezeichner(bezug, k.Id_Bez_Aktion);
			if (k.Id_Bez_Tech != null) SetBezeichner(techniker, k.Id_Bez_Tech.Value);
			SetBezeichner(kommentar, k.Id_Bez_Kom);
		}

		protected override ManagementBase.Data.TierDokumentationBase CreateDokumentation()
		{
			TierKomDokumentation k = new TierKomDokumentation();
			SetBaseDataValidated(k);

			// No action chosen is stored as 0.
			k.Id_Bez_Aktion = BezeichnerIdOrDefault(bezug).GetValueOrDefault();

			if (TechnikerId.HasValue) {
				k.Id_Bez_Tech = TechnikerId.Value;
			}
			if (KommentarId.HasValue) {
				k.Id_Bez_Kom = KommentarId.Value;
			}
			return k;
		}

		protected override bool ValidateForSending()
		{
			return (ValidateBaseData() && ValidateBezeichner(kommentar, "Kein Kommentar gewählt"));
		}
	}
}
