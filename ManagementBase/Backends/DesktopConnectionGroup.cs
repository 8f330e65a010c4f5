/*
 * Pairing form with a TAN field and a start button. A tap picks the dispatcher target, parses the
 * TAN and asks the backend's PairingController to pair. On success it calls Authorized on the
 * backend; otherwise it shows an error in the header. The staging checkbox exists only after
 * ToggleTestServers has been called.
 */
using System;
using AppCore.InputForm;
using ManagementBase;

namespace ManagementBase.Backends
{
    public class DesktopConnectionGroup : ConnectionGroup
    {
        private NumberEntryItem tanEntry;
        private DesktopBackend backend;
        /// <summary>
        /// Stays null until ToggleTestServers adds the checkbox; while null, pairing uses the
        /// default dispatcher type.
        /// </summary>
        SelectableItem drehscheiben = null;

        public DesktopConnectionGroup(DesktopBackend backend, string kopplungsAnleitung) : base(Translate.KopplungMitDesktop)
        {
            this.backend = backend;

            tanEntry = new NumberEntryItem(Translate.TAN);

            var loginButton = new ButtonItem(Translate.KopplungStarten)
            {
                Icon = AppCore.AppIcon.check_dark,
            };
            loginButton.Tapped += KopplungTapped;
            AddAll(tanEntry, loginButton);
            Header = kopplungsAnleitung;
        }

        private async void KopplungTapped()
        {
            if (drehscheiben != null)
            {
                // Checked box selects staging, unchecked selects productive.
                DispatcherURL.DispatcherType = drehscheiben.Selected ? DispatcherURL.Option.staging : DispatcherURL.Option.productive;
            }
            else
            {
                DispatcherURL.DispatcherType = DispatcherURL.DefaultDispatcherType;
            }

            HeaderShowsError = false;
            int tan;
            try
            {
                // Text that is not a valid integer, for example "12a", lands in the catch and
                // shows the bad-TAN header without contacting the pairing controller.
                tan = Convert.ToInt32(tanEntry.Value);
            }
            catch (Exception)
            {
                HeaderShowsError = true;
                Header = Translate.FehlerhafteTANBitteErneutEingeben;
                return;
            }
            Header = Translate.KopplungLäuft;
            if (await backend.PairingController.SetupPairing(tan))
            {
                backend.Authorized();
            }
            else
            {
                HeaderShowsError = true;
                Header = Translate.KopplungFehlgeschlagenBitteDieTANÜberprüfen;
            }
        }

        public override void ToggleTestServers()
        {
            // The null check keeps repeated toggles from adding a second checkbox; it goes to the
            // top and starts checked when the default target is not productive.
            if (drehscheiben == null)
            {
                drehscheiben = new SelectableItem("Testdrehscheibe", SelectableItem.SelectionStyle.Check);
                drehscheiben.Selected = DispatcherURL.DefaultDispatcherType != DispatcherURL.Option.productive;
                Insert(0, drehscheiben);
            }
        }
    }
}
