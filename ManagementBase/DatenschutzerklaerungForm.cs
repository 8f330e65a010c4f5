/*
 * Wraps HTML content in a fixed page template. It also defines two legal forms whose bodies come
 * from named files, with the app name filled in. The shared header and footer are built once, in
 * the static constructor.
 */
using AppCore;
using AppCore.InputForm;
using PerpetualEngine.Storage;

namespace ManagementBase
{
    public class StyledHtmlItem : HtmlItem
    {
        static string header;
        static string footer;

        static StyledHtmlItem ()
        {
            footer = "</div></body></html>";

            // The left body margin is 2em on Android and 1em on other platforms.
            string max2em = "margin-left: " + (We.Are.Android ? "2" : "1") + "em;";

            header = @"
            <!DOCTYPE html>
            <html>
            <head>
                <meta http-equiv=""content-type"" content=""text/html; charset=utf-8"">
                <meta name=""format-detection"" content=""telephone=no"">
                <style type=""text/css"">
                  body { font-family: ""GothamRounded-Bold"", helvetica, san-serif; font-size: 14px; color: #222222;
                      margin-right:2em;" + max2em + @"} h2 { font-size: 14px; font-weight:bold; margin-bottom:3px; }
                </style>
              </head>
            <body><div style='margin: auto;max-width:650px'>";
        }

        /// <summary>
        /// The header opens html, body and a centered div of at most 650px width. The footer closes
        /// all three, so content must not close them itself.
        /// </summary>
        public StyledHtmlItem (string content) : base (string.Format ("{0}{1}{2}", header, content, footer), false)
        {
        }
    }

    public class DatenschutzerklaerungForm : LegalForm
    {
        protected override string Body {
            get {
                var template = LoadFromFile ("DataPrivacyStatement");
                // The template goes through string.Format, so {0} receives the app name. Any
                // literal brace in the file must be doubled, or Format throws FormatException.
                return string.Format (template, SharedApp.AppName);
            }
        }

        public DatenschutzerklaerungForm (string name) : base (name)
        {
        }
    }

    
    public class NutzungsbedingungenForm : LegalForm
    {
        protected override string Body {
            get {
                var template = LoadFromFile ("TermsAndConditionsOfUse");
                return string.Format (template, SharedApp.AppName);
            }
        }

        public NutzungsbedingungenForm (string name) : base (name)
        {
        }
    }

}
