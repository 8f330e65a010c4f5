/*
 * Keeps one process-wide management data set. Assigning a different instance runs these steps in
 * order: it tells each extension, applies the pending cache, stores the value, and then, for
 * non-null values, runs RewriteIds, DeleteNotExistingRessources and UpdateBuchungen and broadcasts
 * the value on the message bus.
 */
using System.Collections.Generic;
using PerpetualEngine.Storage;

namespace ManagementBase
{
	public abstract class DataRetriever
	{
		private static Data.ManagementDataBase managementData;

		public static Data.ManagementDataBase ManagementData
		{
			get
			{
				return managementData;

			}
			set
			{
				// Assigning the same instance again returns at once, so extensions and the bus are
				// not notified twice.
				if (managementData == value)
				{
					return;
				}

				Extensions.ForEach(e => e.OnNewStammdaten(value));

				ManagementDataStash.NewStammdatenCache.Apply(value);

				managementData = value;
				if (value != null)
				{
					ManagementDataStash.NewStammdatenCache.RewriteIds();
					ManagementDataStash.NewStammdatenCache.DeleteNotExistingRessources(managementData);
					ManagementDataStash.NewStammdatenCache.UpdateBuchungen();
				}

				if (value != null)
				{
					MessageBus.NewStammdaten(value);
				}
			}
		}

		public static List<StammdatenExtension> Extensions = new List<StammdatenExtension>();

        protected DataRetriever()
		{
		}
	}
}
