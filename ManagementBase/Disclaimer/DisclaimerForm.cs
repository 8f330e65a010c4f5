/*
 * Disclaimer form the user has to accept. It has a consent check item, two links that open the
 * terms and privacy forms in an Android activity, and a continue button. Tapping continue with the
 * check selected stores the current version and raises UserAccepted. AcceptanceRequired compares
 * the stored version with CurrentDisclaimerVersion, so raising that constant asks every user
 * again.
 */
using AppCore;
using AppCore.InputForm;
using PerpetualEngine.Storage;
using System;

namespace ManagementBase.Disclaimer
{
	public partial class DisclaimerForm : Form
	{
        Form allgemeineGeschäftsbedingungen;
        Form datenschutzerklärung;

        void ShowLegalForm(Form form)
        {
            // The form reaches the activity through the static FormActivity.Form, so it has to be
            // set before the activity starts.
            AppCore.Droid.FormActivity.Form = form;
            var intent = new Android.Content.Intent (Context, typeof (ManagementBase.Droid.LegalActivity));
            // NewTask lets StartActivity work even when Context is not an Activity. Context must
            // be assigned before a link is tapped.
            intent.AddFlags (Android.Content.ActivityFlags.NewTask);
            Context.StartActivity (intent);
        }

        static SimpleStorage storage = "Disclaimer";

        static readonly string DisclaimerVersionKey = "DisclaimerVersion";
        /// <summary>
        /// With no stored value, -1 never equals 2, so a fresh install always requires acceptance.
        /// </summary>
        static readonly int DefaultDisclaimerVersion = -1;
        static readonly int CurrentDisclaimerVersion = 2;

        static int AcceptedDisclaimerVersion {
            get {
                return storage.Get (DisclaimerVersionKey, DefaultDisclaimerVersion);
            }
            set {
                storage.Put (DisclaimerVersionKey, value);
            }
        }

        public static bool AcceptanceRequired {
            get {
                // On Android a stored 1 is upgraded to 2, so those users are not asked again. On
                // other platforms 1 != 2, so acceptance is still required.
                if (We.Are.Android && AcceptedDisclaimerVersion == 1)
                {
                    // Update user that accepted disclaimer v1
                    AcceptedDisclaimerVersion = 2;
                }
                return AcceptedDisclaimerVersion != CurrentDisclaimerVersion;
            }
        }

        public event Action UserAccepted = () => { };

        public Android.Content.Context Context;

        public DisclaimerForm() : base(SharedApp.AppName)
        {
            PlatformSpecificConstructor();
            allgemeineGeschäftsbedingungen = new NutzungsbedingungenForm(Translate.Nutzungsbedingungen);
            datenschutzerklärung = new DatenschutzerklaerungForm(Translate.Datenschutzerklaerung);

            var erklaerung = new SelectableItem(Translate.Einverständniserklärung, SelectableItem.SelectionStyle.Check)
            {
                Summary = Translate.EinverständniserklärungSummary,
                LongSummary = true
            };

            Add(erklaerung);

            Add(new ActionItem(Translate.Nutzungsbedingungen, () => ShowLegalForm(allgemeineGeschäftsbedingungen), false));
            Add(new ActionItem(Translate.Datenschutzerklaerung, () => ShowLegalForm(datenschutzerklärung), false));

            var button = new ButtonItem(Translate.Weiter);
            Add(button);
            button.Tapped += () =>
            {
                // When the consent item is not selected, the tap does nothing and no version is
                // stored.
                if (erklaerung.Selected)
                {
                    AcceptedDisclaimerVersion = CurrentDisclaimerVersion;
                    UserAccepted();
                }
            };
        }

	}

}
