/*
 * Base for legal text forms on Android. The constructor adds one HTML item built from Source,
 * which by default wraps the subclass Body between a fixed styled header and footer. LoadFromFile
 * reads localized HTML from app assets, falling back through languages and returning the first
 * non-empty file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppCore;
using AppCore.InputForm;
using ManagementBase;

namespace ManagementBase
{
	public abstract class LegalForm : Form
	{
		protected const string header = @"
        <html>
          <head>
            <meta content=""text/html; charset=UTF-8"">
            <meta name=""format-detection"" content=""telephone=no"">
            <style type=""text/css"">
              body { font-family: ""GothamRounded-Bold"", helvetica, san-serif; font-size: 14px; color: #222222;
              margin-top: 17px; margin-left: 10px; line-height: 20px;
              }
              p { margin: 0px 0px 10px 0px }
              h3 { font-weight: bold; font-size: 14px }
            </style>
          </head>
          <body>";

		protected const string footer = @"
          </body>
        </html>";

		protected abstract string Body{ get; }

		/// <summary>
		/// Any failure to open or read the asset is logged and yields null instead of throwing.
		/// </summary>
		public static string LoadFile(string filename)
		{
			try
			{
				using (var stream = new StreamReader(SharedApp.Context.Assets.Open(filename)))
				{
					return stream.ReadToEnd();
				}
			}
			catch (Exception e)
			{
				Report.UIFlow("LegalForm.LoadFile", $"{filename}: {e.Message}");
			}
			return null;
		}

		protected virtual string Source
		{
			get
			{
				return string.Format("{0}{1}{2}", header, Body, footer);
			}
		}

		public LegalForm(string name)
			: base(name)
		{
			// Runs inside the base constructor, so Body, Source and AddHtmlItem overrides execute
			// before a subclass constructor body has set its own fields.
			AddHtmlItem();
		}

		protected virtual void AddHtmlItem()
		{
			this.Add(new HtmlItem(Source, false));
		}

		protected string LoadFromFile(string name)
		{
			// With language fr it tries name_fr.html, name_en.html, then name_de.html; with en it
			// tries only name_en.html and name_de.html.
			var languages = new List<string>();
			languages.Add(Translate.CurrentLanguageCode);
			if (Translate.CurrentLanguageCode != "en")
			{
				languages.Add("en");
			}
			if (Translate.CurrentLanguageCode != "de")
			{
				languages.Add("de");
			}
			foreach (var language in languages)
			{
				var filename = $"{name}_{language}.html";
				var txt = LoadFile(filename);
				if (!String.IsNullOrEmpty(txt))
				{
					return txt;
				}
			}
			return null;
		}
	}
}
