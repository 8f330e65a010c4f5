/*
 * Stores pairing credentials as Xamarin.Auth accounts under a service name. The username holds the
 * InitiandId, and the properties hold the password and the InitiatorId. Reading returns the first
 * account where both values are non-empty, and deleting removes every account for that service.
 */
using System;
using BraroNia.Network;
using Xamarin.Auth;

namespace ManagementBase
{
  public class PasswordStore : PasswordStoreBase
  {
    public static void SavePairingCredentials(string accountname, Pairing pairing)
    {
      var properties = new System.Collections.Generic.Dictionary<string, string>();
      properties.Add("password", pairing.Password);
      properties.Add("InitiatorId", pairing.InitiatorId.ToString());

      var account = new Account(pairing.InitiandId.ToString(), properties);
      var store = CreateStore();
      store.Save(account, accountname);
    }

    public static Pairing GetPairingCredentials(string accountname)
    {
      var store = CreateStore();
      var accounts = store.FindAccountsForService(accountname);

      foreach (var item in accounts)
      {
        // Indexing Properties throws if an account lacks the key, rather than skipping that
        // account.
        string password = item.Properties["password"];
        string initiatorId = item.Properties["InitiatorId"];

        if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(initiatorId))
        {
          // Guid.Parse throws when the username or InitiatorId is not a valid Guid.
          return new Pairing
          {
            InitiandId = Guid.Parse(item.Username),
            Password = password,
            InitiatorId = Guid.Parse(initiatorId)
          };
        }
      }

      // Null means no account had both a password and an InitiatorId.
      return null;
    }

    public static void DeleteCredentials(string accountname)
    {
      var store = CreateStore();
      var accounts = store.FindAccountsForService(accountname);

      foreach (var acc in accounts)
      {
        store.Delete(acc, accountname);
      }
    }
  }
}
