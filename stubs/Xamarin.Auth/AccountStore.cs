// Stand-in for Xamarin.Auth (Account, AccountStore): accounts per service, kept in one JSON file under the app's files folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Newtonsoft.Json;

namespace Xamarin.Auth
{
	public class Account
	{
		public Account(string username, Dictionary<string, string> properties)
		{
			Username = username;
			Properties = properties;
		}

		public string Username { get; set; }
		public Dictionary<string, string> Properties { get; set; }
	}

	public class AccountStore
	{
		static readonly object sync = new object();
		readonly string path;

		AccountStore(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// Accounts are written as plain JSON in this stub, unlike Xamarin.Auth on Android, which
		/// keeps them in an encrypted key store.
		/// </summary>
		public static AccountStore Create(Context context) => new AccountStore(Path.Combine(context.FilesDir.AbsolutePath, "AccountStore.json"));

		Dictionary<string, List<Account>> Read() => File.Exists(path)
			? JsonConvert.DeserializeObject<Dictionary<string, List<Account>>>(File.ReadAllText(path))
			: new Dictionary<string, List<Account>>();

		void Write(Dictionary<string, List<Account>> services)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, JsonConvert.SerializeObject(services));
		}

		/// <summary>Replaces an account of the same user name.</summary>
		public void Save(Account account, string serviceId)
		{
			lock (sync) {
				var services = Read();
				if (!services.TryGetValue(serviceId, out var accounts))
					services[serviceId] = accounts = new List<Account>();
				accounts.RemoveAll(a => a.Username == account.Username);
				accounts.Add(account);
				Write(services);
			}
		}

		public IEnumerable<Account> FindAccountsForService(string serviceId)
		{
			lock (sync)
				return Read().TryGetValue(serviceId, out var accounts) ? accounts : Enumerable.Empty<Account>();
		}

		public void Delete(Account account, string serviceId)
		{
			lock (sync) {
				var services = Read();
				if (services.TryGetValue(serviceId, out var accounts) && accounts.RemoveAll(a => a.Username == account.Username) > 0)
					Write(services);
			}
		}
	}
}
