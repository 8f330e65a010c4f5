/*
 * Runs stepwise upgrades of stored finished documentations, from the recorded version up to
 * MaxVersion inclusive, and then records MaxVersion. For example, a stored 3 runs steps 3, 4 and
 * 5. A missing value defaults to 1, so every step runs. Step 5 has no case and does nothing, so a
 * stored 5 changes no data.
 */
using AppCore;
using AppCore.InputForm;
using ManagementBase.Data;
using PerpetualEngine.Storage;
using System.Collections.Generic;

namespace ManagementBase
{
    public class FinishedDocumentationCleaner
    {
        public readonly int MaxVersion = 5;

        public void Clean()
        {
            Report.UIFlow (this, "Clean");

            SimpleStorage storage = "persistenceVersion";

            for (int v = storage.Get ("finishedDocumentation", 1); v <= MaxVersion; v++)
            {
                HandleVersion (v);
            }

            storage.Put ("finishedDocumentation", MaxVersion);
        }

        protected virtual void HandleVersion(int version)
        {
            switch (version)
            {
            case 1:
                SimpleStorage oldStorage = "FinishedDocumentations";
                var oldIds = oldStorage.Get<List<string>>("ids") ?? new List<string>();
                // Each stored id is deleted as its own key in the old storage.
                oldIds.ForEach (oldStorage.Delete);
                break;

                case 2:
            {
                var persistentList = new PersistentList<PublishableForm> ("FinishedDocumentations");

                // Changed items are collected in a separate list and written back after the loop,
                // so the persistent list is not updated while it is being enumerated.
                var updatedList = new List<PublishableForm>();
                foreach (var item in persistentList)
                {
                    foreach (var formItem in item)
                    {
                        // Clears the icon of every IconItem in each stored form before it is
                        // written back.
                        if (formItem is IconItem)
                            (formItem as IconItem).Icon = null;
                    }
                    updatedList.Add (item);
                }
                foreach (var item in updatedList)
                    persistentList.Update (item);
            }
                break;

            case 3:
            case 4:
            {
                    var persistentList = new PersistentList<PublishableForm> ("FinishedDocumentations");
                    // Steps 3 and 4 change nothing. They only count unpublished forms and log the
                    // count when it is above zero.
                    var unsend = 0;
                    foreach (var item in persistentList)
                        if (!item.IsPublished)
                            unsend++;
                    if (unsend > 0)
                        Report.BusinessLogic (this, string.Format("we had {0} unsend documentations while upgrading", unsend));
                }
                break;
            }
        }
    }
}
