using System;
using System.Linq;
using System.Text;
using System.Web;
using AppCore.InputForm;

namespace ManagementBase {
	/// <summary>
	/// Builds an HTML document with one table; call Init to start over, Html to close and read it.
	/// </summary>
	public class HtmTable { /// struktur um einfache Tabellen in HTML zu "proggen"
		private bool header;
		private bool finished;
		private bool[] leftAlign;
		private int noColStyle;
		public String tdMaxWidth = "5em";
		private StringBuilder html = new StringBuilder (512);

		public HtmTable() {                                  // constructor
			this.Init ();
		}

		public void SetAlign(bool[] a) {
			this.leftAlign = a;                                // default wenn nicht anders gesetzt
		}

		public void Init(string[] colStyle = null) { // Initialisierung, optional mit CSS artigen angaben für die Spalten
			this.header = false;
			this.finished = false;
			// Alignment and column styles are reset, so a second Init numbers its col classes from
			// 1 again.
			this.leftAlign = null;
			this.noColStyle = 0;
			this.html.Clear ();
			this.html.Append ("<html>\n" +
				"<head>\n" +
				"<style type=\"text/css\">\n\n" +
				"body {\n" +
				"    font-family: \"GothamRounded-Bold\", helvetica, san-serif;\n" +
				"    color: #222222;\n" +
				"}\n" + 
				"td { white-space: nowrap; max-width: " + tdMaxWidth + "; }\n" +
				"td { font-size: 95%;  margin-right: 0.5em; }\n" +
				"td.head { font-size: 85%; text-align: right; border-bottom-width: 1px; border-bottom-color: #d7d7d7; border-bottom-style: solid; }\n" +
				"td.left { text-align: left; overflow: hidden; text-overflow: ellipsis; }\n" +
				"td.right { text-align: right; padding-left: 0.3em; }\n" +
				"td.header { text-align: left; font-size: 110%; padding-top: 0.8em; padding-bottom: 0.4em; }\n" +
				"table { width: 100%; border-collapse: collapse; max-width: 100%; }\n");
			if (colStyle != null) {
				foreach (var i in colStyle) {
					// Style classes are numbered from 1: the first entry becomes td.col1.
					this.noColStyle++;
					this.html.Append ("td.col" + noColStyle + " { " + i + "}\n");
				}
			}
			this.html.Append ("</style>\n</head>\n<body>\n<table>\n");
		}

		public void AppendHeaderRow(params object[] cells) { // baut eine neue Headerzeile auf
			this.header = true;
			this.AppendRow (cells);
		}

		public void AppendRow(params object[] cells) {   // hängt eine weitere Zeile an
			if (this.leftAlign == null) {
				// An empty array means the type of each cell decides the alignment.
				this.leftAlign = new bool[0];
			}
			this.html.Append ("<tr>");
			var col = 0;
			foreach (var i in cells) {
				object c = i;
				bool alignL = false;
				string txt = "";
				string col_style = "";
				string class_extra = "";
				if (this.header) {
					class_extra += " head";
				}

				// Only the first noColStyle cells get a colN class.
				if (col < this.noColStyle) {
					class_extra += " col" + (col+1);
				}
				this.html.Append ("<td");
				if (c != null && c is HtmlCell) {
					var htmlCell = c as HtmlCell;
					if (htmlCell.Color != null) {
						col_style = "color: ";
						// An int colour is written as six hex digits, e.g. 0xFF0000 gives #ff0000.
						if (htmlCell.Color is int) {
							int color = ((int)htmlCell.Color);
							col_style += "#" + color.ToString("x6");
						} else {
							col_style += htmlCell.ToString();
						}
						col_style += ";";
					}
					c = htmlCell.Value;
				}
				if (c == null) {
					txt += "&nbsp;";
				} else if (c is string) {
					// Strings, dates and unknown types go left; int, short and double go right
					// unless leftAlign says otherwise.
					alignL = true;
					txt = HttpUtility.HtmlEncode(((string)c));
				} else if (c is DateTime) {
					txt = ((DateTime)c).ToString ("dd.MM.yy");
					alignL = true;
				} else if (c is int || c is short) {
					txt = "" + c;
				} else if (c is double) {
					txt = ((double)c).ToString ("F2");
				} else {
					txt = c.ToString ();
					alignL = true;
				}
				// An entry in leftAlign overrides the type-based choice; true means left-aligned.
				if (this.leftAlign.Length > col) {
					alignL = this.leftAlign [col];
				}
				class_extra += (alignL) ? " left" : " right";
				if (!String.IsNullOrEmpty (col_style)) {
					this.html.Append (" style=\"" + col_style + "\"");
				}
				if (!String.IsNullOrEmpty (class_extra)) {
					this.html.Append (" class=\"" + class_extra + "\"");
				}
				this.html.Append(">");
				this.html.Append (txt + "</td>");
				col++;
			}
			this.html.Append ("</tr>\n");
			// The header flag only applies to the row added by AppendHeaderRow.
			this.header = false;
		}

		public string Html() {                             // retourniert zu bearbeitenden HTML Text
			// Closing tags are added only once, so calling Html repeatedly returns the same text.
			if (!this.finished) {
				this.html.Append ("</table>\n</body>\n</html>\n");
				this.finished = true;
			}
			return this.html.ToString ();
		}

		public void AppendHeader(string text, int colspan = 0) { // erzeuge eine Überschrift, per default über die gesamte Tabelle
			// Without a colspan the header spans as many columns as leftAlign has entries,
			// falling back to 2.
			if (colspan <= 0 && this.leftAlign != null) {
				colspan = this.leftAlign.Length;
			}
			if (colspan <= 0) {
				colspan = 2;
			}
			this.html.Append ("<tr class=\"header\"><td colspan=" + colspan + " class=\"header\">" + HttpUtility.HtmlEncode(text) + "</td></tr>\n");
		}
		public HtmlItem HtmlItem() {
			return new HtmlItem(this.Html());
		}
	}

	/// <summary>
	/// Wraps a cell value with an optional text colour as an RGB int.
	/// </summary>
	public class HtmlCell {
		private object value;

		public object Value {
			get { return value; }
		}
		public int? Color { get; set;  }

		public HtmlCell(object v) {
			this.value = v;
		}
	}
}
