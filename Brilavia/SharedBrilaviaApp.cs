/*
 * Sets up the Rind variant of the shared management app. It gives the base class the channel, the
 * JSON data type and the store for open bookings. On Enter it sets German translations, adds a
 * menu headline, registers three screens and switches to screen index 0.
 */
using System;
using AppCore.InputForm;
using Brilavia;
using ManagementBase;
using ManagementBase.Data;
using AppCore;
using AppCore.IssueReporting;
using Brilavia.Data;
using Newtonsoft.Json;

namespace Brilavia
{

    public class SharedBrilaviaApp : SharedManagementApp
    {

        public SharedBrilaviaApp(IssueTracking issueTracking)
            : base(issueTracking)
        {
            // New Stammdaten are cast with as, so data that is not a ManagementData reaches
            // OhrmarkenStore.Set as null.
            MessageBus.OnNewStammdaten += dataBase => OhrmarkenStore.Set(dataBase as ManagementData);
        }

    
        #region implement SharedManagement
    
        protected override string Channel { get { return "Rind"; } } 

        /// <summary>
        /// The method group for ManagementData converts to a Func returning ManagementDataBase
        /// because Func is covariant in its result type.
        /// </summary>
        public override Func<string, ManagementDataBase> ManagementDataDeserializer{ get { return JsonConvert.DeserializeObject<ManagementData> ; } }

        protected override void SetupOpenDocumentations(out IBuchungsStore openDocumentations)
        {
            openDocumentations = new BuchungsStore<RindOffeneBuchung>("OffeneBuchungen");
        }

        #endregion
    
        public override void Enter()
        {
            // Base setup runs first. Both translation layers are then set to German before any
            // screen or menu item is created.
            base.Enter();
            AppCore.Translate.Initialize("de");
            ManagementBase.Translate.Initialize ("de");

            Screen.Menu.Add(new MenuHeadlineItem ());

            Screen.Replace(null, new BrilaviaDokumentationsOverview { Icon = AppIcon.documentations_dark });
            Screen.Replace(null, new KarteikarteForm { Icon = AppIcon.icon_brilavia });
            Screen.Replace(null, new BrilaviaEinstellungsForm { Icon = AppIcon.icon_einstellungen});

            Screen.SwitchTo(0, false);
        }

        protected override string KopplungsAnleitung
        {
            get
            {
                return "Zur Kopplung der App mit Brilavia, in der Software auf Optionen und \"RIND mobile edition ...\" klicken, dann \"Gerät / Nutzer:\" \"Mobilgerät hinzufügen ...\" wählen. Die generierte TAN Nummer dann in das untenstehende Feld eingeben";
            }
        }
    }
}
