/*
 * Keeps the pairing in the password store under an app-specific account name, migrating it from an
 * older key in simple storage. Restore prefers the password store. Otherwise it reads the old
 * JSON, copies it into the password store and deletes the old key. HasStoredPairing checks both
 * places, and Clear removes both.
 */
using System;
using BraroNia.Network;
using AppCore;
using PerpetualEngine.Storage;
using System.Linq;
using Newtonsoft.Json;

namespace ManagementBase
{
	public class PairingPersistence : IPairingPersistence
	{
		readonly string accountname = PasswordStoreBase.AppID + ".pairing";

		public PairingPersistence()
		{
		}

		public void Store(Pairing pairing)
		{
			PasswordStore.SavePairingCredentials(accountname, pairing);
		}

		public Pairing Restore()
		{
			var result = PasswordStore.GetPairingCredentials(accountname);
			if (result == null)
			{
				// Read legacy
				var simpleStorage = SimpleStorage.EditGroup("Kopplung");
				var savedPairing = simpleStorage.Get("pairing");
				if (savedPairing == null)
				{
					// Without a pairing in either place Restore throws, so callers must check
					// HasStoredPairing first.
					throw new ApplicationException("No stored pairing. Check with HasStoredPairing before restoring.");
				}
				result = JsonConvert.DeserializeObject<Pairing>(savedPairing);
				// Saving before deleting means a failed save leaves the old copy readable on the
				// next call.
				PasswordStore.SavePairingCredentials(accountname, result);

				// Remove old from old storage
				simpleStorage.Delete("pairing");
			}
			return result;
		}

		public bool HasStoredPairing
		{
			get
			{
				if(PasswordStore.GetPairingCredentials(accountname) != null)
				{
					return true;
				}
				// Read legacy
				return SimpleStorage.EditGroup("Kopplung").HasKey("pairing");
			}
		}

		public void Clear()
		{
			// Clear new
			PasswordStore.DeleteCredentials(accountname);
			// Clear legacy
			SimpleStorage.EditGroup("Kopplung").Delete("pairing");
		}


	}
}
