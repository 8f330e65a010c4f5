namespace Brilavia.Data
{
	/// <summary>
	/// Farm record with its registration numbers, all held as strings.
	/// </summary>
	public class Betrieb
	{ 
		public int Id { get; set; }
		public string Name { get; set; }
		public string Kuerzel { get; set; }
		public string EuNr { get; set; }
		public string ALFNr { get; set; }
		public string LKVNr { get; set; }
		public string AE { get; set; }
	}
}
