/*
 * Fetches the "ManagementData" content. It deserializes with the app's deserializer on a
 * background task and stores the result in ManagementDataStash, tracking failures in ImportError.
 */
using System;
using System.Threading.Tasks;
using ManagementBase.Data;

namespace ManagementBase
{
  public class DataFetcherManagementData : DataFetcher
  {
    public DataFetcherManagementData() : base("ManagementData")
    {
    }

    public async override Task<object> Deserialize(string data)
    {
      try
      {
        return await Task.Run(() => SharedManagementApp.Instance.ManagementDataDeserializer(
          data));
      }
      catch (Exception)
      {
        // Marks the failure before rethrowing, so DataFetcher.Update reports an import error.
        ManagementDataStash.ImportError = true;
        throw;
      }
    }

    public override void Import(object obj)
    {
      var stammdaten = obj as ManagementDataBase;
      // An object of another type leaves the stash and ImportError unchanged.
      if (stammdaten == null) return;

      ManagementDataStash.Data = stammdaten;
      ManagementDataStash.ImportError = false;
    }
  }
}
