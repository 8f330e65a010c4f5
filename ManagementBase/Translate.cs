/*
 * Holds the app's user-visible texts as static string properties, one per text, and picks their
 * language once from the culture of the running thread. The static constructor passes the current
 * culture's language code to Initialize before any property can be read from outside, so callers
 * never run a setup step themselves. Every property has a private setter, so callers can only read
 * the texts. One set of values is shared by all code in the application domain that uses
 * Translate.
 */
using System.Globalization;

namespace ManagementBase
{
    public static partial class Translate
    {
        /// <summary>
        /// The runtime runs this once, on the first access to any member of Translate, and makes
        /// concurrent first accesses wait until it finishes. If Initialize throws here, that access
        /// and every later one fail with a TypeInitializationException, so the class stays unusable
        /// for the rest of the run.
        /// </summary>
        static Translate()
        {
            // CurrentCulture is read at the moment of first access, so a culture set after that
            // point does not change the language. For de-DE the code passed is "de", for en-US it
            // is "en", and for the invariant culture it is "iv". Where a language has no
            // two-letter code, .NET returns its three-letter code instead, so Initialize can
            // receive codes of two or three letters.
            Initialize(CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
        }
        
        /// <summary>
        /// Reading this property from outside the class, like reading any text below, first
        /// triggers the static constructor, so the read never happens before Initialize has run.
        /// Its value is whatever code inside Translate assigned, and it stays null if nothing did.
        /// </summary>
        public static string CurrentLanguageCode { get; private set; }
        /// <summary>
        /// Each text property starts as null, the default for a static string, and keeps that value
        /// unless code inside Translate assigns it. A caller that shows a text that was never
        /// assigned gets null, not an empty string or the property's name.
        /// </summary>
        public static string Abmelden { get; private set; }
        public static string AbmeldenUndLokaleDatenLöschen { get; private set; }
        public static string AktualisierungErfolgreich { get; private set; }
        public static string AktualisierungFehlgeschlagen { get; private set; }
        public static string Anmelden { get; private set; }
        public static string Anmeldung365FarmNet { get; private set; }
        public static string AnmeldungStarten { get; private set; }
        public static string AnzahlLetzterBuchungen { get; private set; }
        public static string ArbeitstagBeenden { get; private set; }
        public static string ArbeitstagBeendenMessage { get; private set; }
        public static string WeiterePausenMöglich { get; private set; }
        public static string aufKarteAnzeigen { get; private set; }
        public static string BackendAuswaehlen { get; private set; }
        public static string BackNavigation { get; private set; }
        public static string BeendetDemoModus { get; private set; }
        public static string Beginn { get; private set; }
        public static string Betrieb { get; private set; }
        public static string Betriebe { get; private set; }
        public static string Bruttoarbeitszeit { get; private set; }
        public static string BruttoBisher { get; private set; }
        public static string BuchungVerwerfen { get; private set; }
        /// <summary>
        /// Callers bind to these names at compile time, so renaming a property means updating every
        /// reference to it, while its value can change freely inside Translate without touching
        /// callers.
        /// </summary>
        public static string DataFetcherUpdatesRunning { get; private set; }
        public static string Datasource { get; private set; }
        public static string Demo { get; private set; }
        public static string DemodatenWerdenGeladen { get; private set; }
        public static string DemodatenWurdenGeladen { get; private set; }
        public static string DemoStarten { get; private set; }
        public static string DerImportNeuHeruntergeladenerStammdatenIstFehlgeschlagen { get; private set; }
        public static string DocumentationCouldNotBeOpened { get; private set; }
        public static string Dokumentationen { get; private set; }
        public static string DownloadFehler { get; private set; }
        public static string DownloadFertiggestellt { get; private set; }
        public static string DownloadGestartet { get; private set; }
        public static string Einstellungen { get; private set; }
        public static string EmailErrorAlertTitle { get; private set; }
        public static string EmailErrorAlertMessage { get; private set; }
        public static string Ergänzung { get; private set; }
        public static string Ergänzungen { get; private set; }
        public static string ErgänzungenSenden { get; private set; }
        public static string EsSindNochKeineDokumentationenVorhandenÜberTapAufKannEineNeueDokumentationAngelegtWerden { get; private set; }
        public static string JetztDokumentieren { get; private set; }
        /// <summary>
        /// The FarmNetUpdater and ManagementDataFetcher texts are separate properties with no link
        /// between them. Assigning one leaves the others as they were, so each needs its own value.
        /// </summary>
        public static string FarmNetUpdaterErrorDownloading { get; private set; }
        public static string FarmNetUpdaterFinishedDownloading { get; private set; }
        public static string FarmNetUpdaterStartedDownloading { get; private set; }
        public static string FarmNetUpdaterImportError { get; private set; }
        public static string FarmNetUpdaterImportFinished { get; private set; }
        public static string FarmNetUpdaterImportStarted { get; private set; }
        public static string FarmNetUpdateSchedulerStartUpdate { get; private set; }
        public static string FarmNetUpdateSchedulerUpdateError { get; private set; }
        public static string FehlerBeimLogin { get; private set; }
        public static string FehlerhafteTANBitteErneutEingeben { get; private set; }
        public static string Frage { get; private set; }
        public static string gesendeteZusammenfassung { get; private set; }
        public static string ImportError { get; private set; }
        public static string ImportFertig { get; private set; }
        public static string ImportGestartet { get; private set; }
        public static string Importieren { get; private set; }
        public static string ImportWirdVorbereitet { get; private set; }
        public static string Impressum { get; private set; }
        public static string Impressum365 { get; private set; }
        public static string Datenschutzerklaerung { get; private set; }
        public static string Nutzungsbedingungen { get; private set; }
        public static string Ja { get; private set; }
        public static string keineErgänzungenVorhanden { get; private set; }
        public static string KeineNeuenDaten { get; private set; }
        public static string keineTagesnotizVorhanden { get; private set; }
        public static string KeineWeiterenPausenMöglich { get; private set; }
        public static string Kopplung { get; private set; }
        public static string KopplungFehlgeschlagenBitteDieTANÜberprüfen { get; private set; }
        public static string KopplungLäuft { get; private set; }
        public static string KopplungMitDesktop { get; private set; }
        public static string KopplungsAnleitungAGROCOMNET { get; private set; }
        public static string KopplungStarten { get; private set; }
        public static string LadeDemodaten { get; private set; }
        public static string LetzteBuchungen { get; private set; }
        public static string Login { get; private set; }
        public static string LöschtLokaleDatenUndAnmeldedaten { get; private set; }
        public static string LöschtLokaleDatenUndKopplung { get; private set; }
        /// <summary>
        /// Because each value is a plain string read at call time, a caller that stores the result
        /// keeps that exact text. Strings are immutable, so a later reassignment inside Translate
        /// does not reach copies already handed out.
        /// </summary>
        public static string ManagementDataFetcherEmptyDownloadQueue { get; private set; }
        public static string ManagementDataFetcherErrorDownload { get; private set; }
        public static string ManagementDataFetcherErrorImport { get; private set; }
        public static string ManagementDataFetcherFinishedDownload { get; private set; }
        public static string ManagementDataFetcherFinishedImport { get; private set; }
        public static string ManagementDataFetcherNewUpdatesLoaded { get; private set; }
        public static string ManagementDataFetcherNoUpdatesAvailable { get; private set; }
        public static string ManagementDataFetcherStartDownload { get; private set; }
        public static string ManagementDataFetcherStartedDownload { get; private set; }
        public static string ManagementDataFetcherUpdate { get; private set; }
        public static string NavigationZumSchlag { get; private set; }
        public static string Nein { get; private set; }
        public static string Nettoarbeitszeit { get; private set; }
        public static string NettoBisher { get; private set; }
        public static string Neu { get; private set; }
        public static string NeueAufträge { get; private set; }
        public static string NeuePlanbuchungEmpfangen { get; private set; }
        public static string NeueStammdatenGeladen { get; private set; }
        public static string NochKeinePauseBegonnen { get; private set; }
        public static string NochXPausen { get; private set; }
        public static string NummerAbgekürzt { get; private set; }
        public static string Nutzer { get; private set; }
        public static string OeffnenFehlgeschlagen { get; private set; }
        public static string OffeneAufträgeBuchung { get; private set; }
        public static string Passwort { get; private set; }
        public static string PauseBeenden { get; private set; }
        public static string Pausen { get; private set; }
        public static string PausenSummary { get; private set; }
        public static string PausenSummaryWithSeconds { get; private set; }
        public static string PreviewInfoOTM { get; private set; }
        public static string Registrieren { get; private set; }
        public static string Senden { get; private set; }
        public static string SendPNGDotDotDot { get; private set; }
        public static string SollDieKopplungBeendetWerden { get; private set; }
        public static string Stammdaten { get; private set; }
        public static string StammdatenKonntenNichtHeruntergeladenWerden { get; private set; }
        public static string StammdatenKonntenNichtImportiertWerden { get; private set; }
        public static string StammdatenNichtPassend { get; private set; }
        public static string StammdatenWerdenImportiert { get; private set; }
        public static string StammdatenWurdenHeruntergeladen { get; private set; }
        public static string StammdatenWurdenImportiert { get; private set; }
        public static string StammdatenKeineNeuenDatenVorhanden { get; private set; }
        public static string Start { get; private set; }
        public static string StartenSieDenDemoModusUmDieseAppOhneKopplungZuTesten { get; private set; }
        public static string Tagesnotiz { get; private set; }
        public static string TAN { get; private set; }
        public static string Teilen { get; private set;}
        public static string ThreeSixtyFiveFarmNet { get; private set; }
        public static string Unbekannt { get; private set; }
        public static string URL { get; private set; }
        public static string Version { get; private set;}
        public static string Zeiterfassung { get; private set; }
        public static string ZeitStundenMinuten { get; private set; }
        public static string ZeitStundenMinutenSekunden { get; private set; }
        public static string ZuletztAktualisiertAm { get; private set; }
        public static string ZurAnmeldung { get; private set; }
        public static string ZurAuswahl { get; private set;}
        public static string Zurücksetzen { get; private set; }
        public static string ZurueckZurKopplungsseite { get; private set; }
        public static string UeberDieseApp { get; private set; }
        public static string synchronisieren { get; private set; }
        public static string SynchronisierungLäuft { get; private set; }
        public static string FehlerBeiDerSynchronisation { get; private set; }
        public static string DemoModus { get; private set; }
        public static string FarmNetHowTo { get; private set; }
        public static string OpenSourceLicenses { get; private set; }
        public static string GoogleMapsLicenses { get; private set; }
        public static string CouldNotLoadLicenses { get; private set; }
        /// <summary>
        /// Since every setter is private, switching the language after startup can only be done by
        /// code inside Translate, and that code would have to reassign each property. Texts it
        /// skips keep the language they were set to before.
        /// </summary>
        public static string BitmapCreationExceptionTitle { get; private set; }
        public static string BitmapCreationExceptionMsg { get; private set; }
        public static string ZugriffAufSpeicherTitle { get; private set; }
        public static string ZugriffAufSpeicherMsg { get; private set; }
        public static string ZugriffAufStandortTitle { get; private set; }
        public static string StandortRationale { get; private set; }
        public static string Einverständniserklärung { get; private set; }
        public static string EinverständniserklärungSummary { get; private set; }
        public static string Weiter { get; private set; }
        public static string NoData { get; private set; }
        public static string WrongPasswordPopupTitle { get; private set; }
        public static string WrongPasswordPopupText { get; private set; }
        /// <summary>
        /// A new text added here also needs an assignment inside Translate; otherwise it reads as
        /// null in every language, and nothing in the static constructor reports a property that
        /// was left unset.
        /// </summary>
        public static string StorageRationale { get; private set; }
    }
}
