/*
 * Holds a pending management data set and an import error flag. Apply moves pending data into
 * DataRetriever.ManagementData and clears it. HasUpdate is true when either data is pending or an
 * import failed.
 */
namespace ManagementBase
{
	public class ManagementDataStash
	{
		public static Data.ManagementDataBase Data
		{
			get
			{
				return stammdaten;
			}
			set
			{
				stammdaten = value;
			}
		}

		public static void Apply()
		{
			if (Data != null)
			{
				DataRetriever.ManagementData = Data;
				Data = null;
			}
		}

		public static bool HasUpdate
		{
			get
			{
				return Data != null || ImportError;
			}
		}

		public static void Reset()
		{
			Data = null;
			ImportError = false;
		}

		private static Data.ManagementDataBase stammdaten = null;

		public static bool ImportError = false;

		public static NewStammdatenCache NewStammdatenCache = new NewStammdatenCache();
	}
}
