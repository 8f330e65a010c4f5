/*
 * A named form whose only addition is showing the active documentation drawable as its logo.
 */
using AppCore.InputForm;

namespace ManagementBase
{
    public class DokumentationAuswahlForm : Form
    {
        public override int? GetLogoResourceId()
        {
            return Droid.Resource.Drawable.dokumentation_aktiv;
        }

        public DokumentationAuswahlForm(string name) : base(name)
        {
        }
    }
}
