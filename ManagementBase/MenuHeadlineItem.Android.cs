/*
 * Renders the menu logo as HTML with a symbol and a lettering image kept on one line. The
 * constructor fills height {0} with 40 and lettering width {1} with 160. On Android the body
 * margin reads 10px, elsewhere 0px.
 */
using AppCore;
using AppCore.InputForm;

namespace ManagementBase
{
	public class MenuHeadlineItem : HtmlItem
	{
		protected static string logoHtml = @"<html><head></head><body style=""margin:" +
			                               (SharedApp.Platform == TargetPlatform.Android ? "1" : "")
			                               + @"0px;padding:0px;margin-top:10px;"">" +
			                               @"<div style=""white-space: nowrap;"">" +
			                               @"<img src=""menu_symbol.svg"" height=""{0}"" />" +
			                               @"&nbsp;&nbsp;<img src=""menu_schriftzug.svg"" width=""{1}"" height=""{0}"" /></div></body></html>";

		public MenuHeadlineItem() : base (string.Format(logoHtml, 40, 160), false)
		{
		}
	}
}
