/*
 * A legend row's colour and name; Name reads as an empty string, never null.
 */
namespace AppCore.Map
{
	public class ColoredLegendEntry
	{
		private string name;
		public int Color;

		public string Name
		{
			get
			{
				if (name == null)
				{
					name = "";
				}

				return name;
			}
			set
			{
				name = value;
			}
		}
	}
}
