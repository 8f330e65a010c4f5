/*
 * Form row with an optional icon character that raises IconChanged only on a real change. After
 * deserialization the handler list is reset to an empty delegate, so raising it never meets null.
 */
using System;

namespace AppCore.InputForm
{
	[Serializable]
	public abstract class IconItem:FormItem
	{
		[field: NonSerialized]
		public event Action IconChanged = delegate { };
		private Nullable<char> icon;
		public IconItem(string name):base(name)
		{

		}
		public Nullable<char> Icon {
			get {
				return icon;
			}
			set {
				if (icon != value) {
					icon = value;
					IconChanged ();
				}
			}
		}

		public override void OnDeserialization (object sender)
		{
			base.OnDeserialization (sender);
			this.IconChanged = delegate { };
		}
	}
}
