/*
 * Keeps animal documentations that were created but not yet sent as bookings that can be saved.
 * RindOffeneBuchung is the object Json.NET serializes, and it reads and writes its content through
 * the base's BaseData as a RindBuchungsData. RindBuchungsData stores the wrapped documentation in
 * one of fourteen typed properties, chosen by its runtime type. From whichever property is set, it
 * derives the display name, a one-line summary built from DataRetriever lookups, and the matching
 * edit form. The booking passes itself to that form, so the form edits this same booking.
 */
using AppCore;
using Newtonsoft.Json;
using System;

namespace Brilavia
{
    /// <summary>
    /// Modelliert Tierdokumentationen, die erstellt, aber noch nicht verschickt wurden.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)] // Nur die JsonPropertys werden serialisiert.
    public class RindOffeneBuchung : ManagementBase.BuchungsState
    {

        /// <summary>
        /// Json.NET uses this constructor when loading. It fills data and id from the JSON values
        /// whose names match the parameter names.
        /// </summary>
        [JsonConstructor]
        public RindOffeneBuchung(RindBuchungsData data, string id) : base(data, id) {  }

        /// <summary>
        /// Wraps a single documentation in a new RindBuchungsData, so its type must be one that
        /// constructor handles, or NotImplementedException is thrown.
        /// </summary>
        public RindOffeneBuchung(ManagementBase.Data.TierDokumentationBase data, string id)
            : base(new RindBuchungsData(data), id) {  }

        /// <summary>
        /// For a new booking: each call gets a fresh GUID string as its id.
        /// </summary>
        public RindOffeneBuchung(ManagementBase.Data.TierDokumentationBase data)
            : this(data, Guid.NewGuid().ToString()) {  }

        /// <summary>
        /// Under OptIn this is the only member written to JSON. The getter's cast throws
        /// InvalidCastException if BaseData holds anything other than a RindBuchungsData.
        /// </summary>
        [JsonProperty]
        public RindBuchungsData Data
        {
            get => (RindBuchungsData)base.BaseData;
            set => base.BaseData = value;
        }

        public override string Name
        {
            get => Data.Name;
        }
        public override string Summary
        {
            get => Data.Summary;
        }
        /// <summary>
        /// Always reports intact; nothing in the booking is checked.
        /// </summary>
        public override bool IsIntact => true;


        /// <summary>
        /// Passes this booking along so the chosen form can fill its fields from it; for example, a
        /// booking with Sender set yields a SenderDokumentationForm.
        /// </summary>
        public override ManagementBase.DokumentationsForm CreateEditForm()
        {
            return Data.CreateEditForm(this);
        }

    }

    /// <summary>
    /// Datenobjekt, das die zu speichernde Information für ein Rind-Buchungsobjekt hält.
    /// </summary>
    public class RindBuchungsData : ManagementBase.Data.DokumentationBase
    {


        /// <summary>
        /// The converting constructor sets exactly one of these and leaves the rest null. They have
        /// public setters, so default Json.NET serialization writes them and restores whichever one
        /// was saved.
        /// </summary>
        public Data.TierAbgangDokumentation Abgang { get; set; }
        public Data.TierAbsetzDokumentation Absetzen { get; set; }
        public Data.TierBsDokumentation Besamung { get; set; }
        public Data.TierGewDokumentation Gewicht { get; set; }
        public Data.TierKaDokumentation Kalbung { get; set; }
        public Data.TierMedDokumentation Medikation { get; set; }
        public Data.TierTroDokumentation Trocken { get; set; }
        public Data.TierTuDokumentation Trächtigkeit { get; set; }
        public Data.TierZugangDokumentation Zugang { get; set; }
        public Data.TierBrDokumentation Brunst { get; set; }
        public Data.TierKomDokumentation Kommentar { get; set; }
        public Data.TierUmsetzDokumentation Umsetzung { get; set; }
        public Data.TierSenderDokumentation Sender { get; set; }
        public Data.TierOMBestellungDokumentation OhrmarkenBestellung { get; set; }

        /// <summary>
        /// Parameterless constructor for deserialization; Json.NET then sets the saved property
        /// through its setter.
        /// </summary>
        public RindBuchungsData() { }

        /// <summary>
        /// Tests the types in a fixed order and stores the argument in the first property whose
        /// type matches. Any other subtype throws NotImplementedException naming its type.
        /// </summary>
        public RindBuchungsData(ManagementBase.Data.TierDokumentationBase data)
        {
            if (data is Data.TierAbgangDokumentation) Abgang = data as Data.TierAbgangDokumentation;
            else if (data is Data.TierAbsetzDokumentation) Absetzen = data as Data.TierAbsetzDokumentation;
            else if (data is Data.TierBsDokumentation) Besamung = data as Data.TierBsDokumentation;
            else if (data is Data.TierGewDokumentation) Gewicht = data as Data.TierGewDokumentation;
            else if (data is Data.TierKaDokumentation) Kalbung = data as Data.TierKaDokumentation;
            else if (data is Data.TierMedDokumentation) Medikation = data as Data.TierMedDokumentation;
            else if (data is Data.TierTroDokumentation) Trocken = data as Data.TierTroDokumentation;
            else if (data is Data.TierTuDokumentation) Trächtigkeit = data as Data.TierTuDokumentation;
            else if (data is Data.TierZugangDokumentation) Zugang = data as Data.TierZugangDokumentation;
            else if (data is Data.TierBrDokumentation) Brunst = data as Data.TierBrDokumentation;
            else if (data is Data.TierKomDokumentation) Kommentar = data as Data.TierKomDokumentation;
            else if (data is Data.TierUmsetzDokumentation) Umsetzung = data as Data.TierUmsetzDokumentation;
            else if (data is Data.TierSenderDokumentation) Sender = data as Data.TierSenderDokumentation;
            else if (data is Data.TierOMBestellungDokumentation) OhrmarkenBestellung = data as Data.TierOMBestellungDokumentation;
            else throw new NotImplementedException($"{data.GetType()} nicht implementiert");

            // Copies the documentation's time into the container's own Zeitpunkt, so both carry
            // the same value.
            base.Zeitpunkt = data.Zeitpunkt;
        }

        /// <summary>
        /// Returns whichever property is set, as the base type, or null if none is set. The cast on
        /// every other operand is needed because ?? requires its two sides to share a type; each
        /// cast gives its pair TierDokumentationBase as the common type. JsonIgnore keeps this
        /// mirror of the typed properties out of the JSON.
        /// </summary>
        [JsonIgnore]
        public ManagementBase.Data.TierDokumentationBase Dokumentation 
        { 
            get => (ManagementBase.Data.TierDokumentationBase)Abgang ?? 
                Absetzen ?? (ManagementBase.Data.TierDokumentationBase)Besamung ?? 
                Gewicht ?? (ManagementBase.Data.TierDokumentationBase)Kalbung ?? 
                Medikation ?? (ManagementBase.Data.TierDokumentationBase)Trocken ?? 
                Trächtigkeit ?? (ManagementBase.Data.TierDokumentationBase)Zugang ?? 
                Brunst ?? (ManagementBase.Data.TierDokumentationBase)Kommentar ?? 
                Umsetzung ?? (ManagementBase.Data.TierDokumentationBase)Sender ?? OhrmarkenBestellung; }

        /// <summary>
        /// Display label for the set property, checked in declaration order; returns "?" when none
        /// is set. Some labels differ from the property names, e.g. Medikation shows as Behandlung
        /// and Sender as Tiererkennung.
        /// </summary>
        [JsonIgnore]
        public string Name
        {
            get
            {
                if (Abgang != null) return "Abgang";
                if (Absetzen != null) return "Absetzen";
                if (Besamung != null) return "Besamung";
                if (Gewicht != null) return "Gewichtserfassung";
                if (Kalbung != null) return "Kalbung";
                if (Medikation != null) return "Behandlung";
                if (Trocken != null) return "Trockenstellung";
                if (Trächtigkeit != null) return "Trächtigkeitsuntersuchung";
                if (Zugang != null) return "Zugang";
                if (Brunst != null) return "Brunst";
                if (Kommentar != null) return "Kommentar";
                if (Umsetzung != null) return "Umsetzung";
                if (Sender != null) return "Tiererkennung";
                if (OhrmarkenBestellung != null) return "Ohrmarkenbestellung";
                return "?";
            }
        }

        /// <summary>
        /// Returns the Lang text of the first entry in code group gruppe whose Id_Bez equals id
        /// (for example group TECH with a technician id), or "?" when no entry matches.
        /// </summary>
        string GetBezeichner(string gruppe, int id)
        {
            var bez = DataRetriever.GetBezeichnerCodesets(gruppe).Find(cs => cs.Id_Bez == id);
            return bez != null ? bez.Lang : "?";
        }

        /// <summary>
        /// Builds the one-line description. With a known animal, it starts with the cow's Rufkennz
        /// and adds a detail only for the first matching branch: Besamung, Gewicht, Kalbung,
        /// Medikation, Trächtigkeit or Trocken. Without an animal, it describes Zugang, Brunst,
        /// Kommentar, Umsetzung, Sender or OhrmarkenBestellung instead.
        /// </summary>
        [JsonIgnore]
        public string Summary
        {
            get
            {
                var dok = Dokumentation;

                string identify = null;

                // Only a positive TierId counts as a chosen animal. An id that is not found among
                // the animals leaves identify null, which leads to the fallback text below.
                if (dok.TierId > 0)
                {
                    var tier = DataRetriever.GetTiere().Find(t => t.Ident.Id_Tier == dok.TierId);
                    if (tier != null)
                    {
                        // Each later detail is appended with a leading comma, so the cow part
                        // always comes first.
                        identify = "Kuh: " + tier.Ident.Rufkennz;

                        if (Besamung != null)
                        {
                            // A bull id of 0 means no bull. An id missing from the bull list adds
                            // nothing.
                            if (Besamung.Id_Bulle != 0)
                            {
                                var bulle = DataRetriever.GetBullen().Find(b => b.Ident.Id_Tier == Besamung.Id_Bulle);
                                if (bulle != null) identify += ", Bulle: " + bulle.Ident.Rufkennz;

                            }
                            if (Besamung.Id_Bez_Tech != null)
                            {
                                identify += ", Techniker: " + GetBezeichner("TECH", Besamung.Id_Bez_Tech.Value);
                            }
                        }
                        else if (Gewicht != null)
                        {
                            // Example: 450 kg for a cow with Rufkennz 12 gives "Kuh: 12, 450 kg".
                            // A weight of 0 adds nothing.
                            if(Gewicht.Massekg != 0)
                            {
                                identify += $", {Gewicht.Massekg} kg";
                            }
                        }
                        else if (Kalbung != null && Kalbung.Kaelber != null)
                        {
                            // A Kalbung whose calf list is null adds nothing.
                            identify += $", Kälber: {Kalbung.Kaelber.Count}";
                        }
                        else if (Medikation != null)
                        {
                            // A medication id of 0 means none, and a medication that is not found
                            // adds nothing.
                            if (Medikation.Id_Bez_Med != 0)
                            {
                                var med = DataRetriever.GetMedikament(Medikation.Id_Bez_Med);
                                if (med != null) identify += $", {med.Term}";
                            }
                        }
                        else if (Trächtigkeit != null)
                        {
                            if (Trächtigkeit.Id_Bez_TuErg != 0)
                            {
                                identify += ", Ergebnis: " + GetBezeichner("TU", Trächtigkeit.Id_Bez_TuErg);
                            }
                        }
                        else if (Trocken != null)
                        {
                            if (Trocken.Id_Bez_Beh != null)
                            {
                                // Starts with a line break rather than a comma, so the treatment
                                // appears on a second line.
                                identify += $"\nBehandlung: {GetBezeichner("BEH", Trocken.Id_Bez_Beh.Value)}";
                            }
                        }
                    }
                }
                else
                {
                    // Falls kein Tier gewählt wurde, suche nach Spezifikatioen eines Zugangstieres.
                    if (Zugang != null)
                    {
                        // Without an ear tag, identify starts empty, so later parts begin with ",
                        // ", e.g. ", Rasse: X". If nothing follows, the empty string falls through
                        // to the fallback.
                        if(Zugang.Ohrmarke != null) identify = $"Ohrmarke: {Zugang.Ohrmarke}";
                        else identify = "";

                        if (Zugang.Id_Bez_Rasse != null)
                        {
                            // A breed id that is not in the list adds nothing.
                            var ras = DataRetriever.GetRassen().Find(r => r.Id_Ras == Zugang.Id_Bez_Rasse.Value);
                            if(ras != null) identify += $", Rasse: {ras.Term}";
                        }
                        if (Zugang.Id_Bez_Gsl != null)
                        {
                            identify += ", Geschlecht: " + GetBezeichner("GSL", Zugang.Id_Bez_Gsl.Value);
                        }
                    }
                    else if (Brunst != null)
                    {
                        if(Brunst.Id_Bez_Tech != null)
                        {
                            identify = "Techniker: " + GetBezeichner("TECH", Brunst.Id_Bez_Tech.Value);
                        }
                    }
                    else if (Kommentar != null)
                    {
                        if (Kommentar.Id_Bez_Kom != 0)
                        {
                            identify = "Kommentar " + GetBezeichner("KOM", Kommentar.Id_Bez_Kom);
                        }
                    }
                    else if (Umsetzung != null)
                    {
                        identify = "Umsetzung";
                    }
                    else if (Sender != null){
                        // The coupling text stays empty when Id_Bez_ProzessComputer is 0.
                        identify = $"Sender: {Sender.Sender}, Kopplung: ";
                        if(Sender.Id_Bez_ProzessComputer != 0)
                        {
                            identify += GetBezeichner("KOP", Sender.Id_Bez_ProzessComputer);
                        }
                    }
                    else if (OhrmarkenBestellung != null)
                    {
                        // Example: Anzahl 5 gives "Ohrmarkenbestellung 5 Stk".
                        identify = "Ohrmarkenbestellung " + OhrmarkenBestellung.Anzahl + " Stk";
                    }
                }

                // Covers every case that produced no text: an unknown animal, a type with no
                // detail here (such as Abgang without an animal), or an empty Zugang.
                if (String.IsNullOrEmpty(identify)) identify = "Kein Tier gewählt";

                return identify;
            }
        }

        /// <summary>
        /// Returns the form for the set property and passes the parent booking so the form can load
        /// and edit it. Parameters carries only the firm list from DataRetriever.
        /// </summary>
        public ManagementBase.DokumentationsForm CreateEditForm(RindOffeneBuchung buchung)
        {
            var dok = Dokumentation;
            DokumentationsForm.Parameters p = new DokumentationsForm.Parameters();
            p.Betriebe = DataRetriever.GetFirms();

            // Here Trächtigkeit is checked first, while Name and Dokumentation start with Abgang.
            // The order only matters if more than one property is set.
            if (Trächtigkeit != null) return new TrächtigkeitsUntersuchungsForm(p, buchung);
            if (Abgang != null) return new AbgangsForm(p, buchung);
            if (Absetzen != null) return new AbsetzenForm(p, buchung);
            if (Besamung != null) return new BesamungsForm(p, buchung);
            if (Gewicht != null) return new GewichtserfassungsForm(p, buchung);
            if (Kalbung != null) return new KalbungsForm(p, buchung);
            if (Medikation != null) return new MedikationForm(p, buchung);
            if (Trocken != null) return new TrockenstellungsForm(p, buchung);
            if (Zugang != null) return new ZugangsForm(p, buchung);
            if (Brunst != null) return new BrunstDokumentationForm(p, buchung);
            if (Kommentar != null) return new KommentarForm(p, buchung);
            if (Umsetzung != null) return new UmsetzenForm(p, buchung);
            if (Sender != null) return new SenderDokumentationForm(p, buchung);
            if (OhrmarkenBestellung != null) return new OhrmarkenBestellForm(p, buchung);
            // Reached only when no property is set.
            throw new NotImplementedException();
        }

    }
}
