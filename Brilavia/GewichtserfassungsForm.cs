/*
 * Form for recording an animal's weight and an optional score, on top of the shared date, animal,
 * technician and comment items. The second constructor fills these items from an open booking's
 * weight record. CreateDokumentation turns the inputs into a TierGewDokumentation, and sending
 * requires an animal and a mass.
 */
using AppCore.InputForm;
using Brilavia.Data;

namespace Brilavia
{
	public class GewichtserfassungsForm : DokumentationsForm
	{
		private DoubleEntryItem masse;
		private DoubleEntryItem bonitur;

		public const string Name = "Gewichtserfassung";

		public GewichtserfassungsForm(Parameters parameters)
			: base(Name, parameters)
		{
			AddDefaultItems();

			Add(masse = new DoubleEntryItem("Masse (kg)"));
			AddSpacing();
			Add(bonitur = new DoubleEntryItem("Bonitur"));

			AddTechnikerAndKommentar();

			AddDeleteAction();
		}

		public GewichtserfassungsForm(Parameters parameters, RindOffeneBuchung buchung)
			: this(parameters)
        {
			var gew = buchung.Data.Gewicht;
			gew.Zeitpunkt = gew.WiegeDatum;
			SetOffeneBuchung(buchung);

			// A stored mass of 0 leaves the field empty, so sending is blocked until a mass is
			// entered again.
			if (gew.Massekg != 0)
				masse.Value = gew.Massekg;

			if(gew.Bonitur != null)
            {
				bonitur.Value = gew.Bonitur.Value;
            }

			if(gew.Id_Bez_Tech != null)
            {
				SetBezeichner(techniker, gew.Id_Bez_Tech.Value);
            }
			if (gew.Id_Bez_Kom != null)
			{
				SetBezeichner(kommentar, gew.Id_Bez_Kom.Value);
			}
		}

        protected override ManagementBase.Data.TierDokumentationBase CreateDokumentation()
        {
			var doku = new TierGewDokumentation();

			SetBaseDataValidated(doku);

			// Replaces the DateTime.Now that SetBaseDataValidated wrote with the date chosen in
			// the form.
			doku.WiegeDatum = doku.Zeitpunkt = datum.Value;
			if (masse.HasValue)
				doku.Massekg = masse.Value;
			if (bonitur.HasValue)
				doku.Bonitur = bonitur.Value;


			doku.Id_Bez_Tech = TechnikerId;
			doku.Id_Bez_Kom = KommentarId;

			return doku;
        }

        /// <summary>
        /// The animal check runs first. ShowError returns false, so a missing mass both alerts and
        /// blocks sending.
        /// </summary>
        protected override bool ValidateForSending() => ValidateBaseData() && (masse.HasValue || ShowError("Keine Masse angegeben"));
	}
}
