/*
 * Builds the settings form. For test users it adds three buttons: one throws from its tap handler,
 * one emits two warnings (one with an exception) and one schedules a notification, so error
 * reporting and notifications can be checked by hand. Subclasses call the protected helpers to add
 * the active backend's pairing group and an about group. The about group shows the version and
 * imprint, plus terms and privacy forms in one app variant.
 */
using System;
using System.Xml.Serialization;
using AppCore;
using AppCore.Diagnostics;
using AppCore.InputForm;
using PerpetualEngine.Storage;

namespace ManagementBase
{
	public class EinstellungsForm : Form
	{
		public EinstellungsForm() : base(Translate.Einstellungen)
		{
			if (SharedManagementApp.Instance.IsTestUser())
			{
				var crashButton = new ButtonItem("Crash auslösen (Error Report Testen)");
				// The exception escapes the tap handler, so the app's crash path runs rather than
				// a caught error.
				crashButton.Tapped += () => { throw new NullReferenceException("Dies ist eine manuell ausgelöste 'NullReferenceException'"); };
				this.Add(crashButton);

				var warningButton = new ButtonItem("Warnings auslösen (Report.Warning testen)");
				warningButton.Tapped += () =>
				{
					Report.Warning("Dies ist eine manuell ausgelöste Warning");
					Report.Warning("Dies ist eine manuell ausgelöste Warning mit Exeption", new Exception("WarningExeption"));
				};
				this.Add(warningButton);

				var notificationButton = new ButtonItem("Notification anzeigen");
				notificationButton.Tapped += () =>
				{
					Notification.Schedule("Test Notification", true, null);
				};
				this.Add(notificationButton);
			}
		}

		protected void AddKopplungsGroup()
		{
			// ActiveBackend is dereferenced directly, so this needs a backend to be active when
			// called.
			this.Add(SharedManagementApp.Instance.DataCenter.ActiveBackend.KopplungsGroup);
		}

		protected void AddAboutThisApp()
		{
			var aboutGroup = new GroupItem(Translate.UeberDieseApp);

			var version = new LabelItem(Translate.Version)
			{
				Summary = SharedApp.Version
			};
			aboutGroup.Add(version);

			var impressum = new ImpressumForm(Translate.Impressum);
			aboutGroup.Add(impressum);

			// The privacy and terms-of-use forms appear only in the ZALDETOR variant.
			if (AppVariant.ZALDETOR)
			{
				var datenschutz = new DatenschutzerklaerungForm(Translate.Datenschutzerklaerung);
				var nutzungsbedingungen = new NutzungsbedingungenForm(Translate.Nutzungsbedingungen);
				// Terms of use are added before privacy, so they appear in that order even though
				// privacy is created first.
				aboutGroup.Add(nutzungsbedingungen);
				aboutGroup.Add(datenschutz);
			}

			this.Add(aboutGroup);
		}

		protected void AddFinishedDocumentationLimit()
		{
		}
	}
}
