/*
 * Supplies the documentation overview with its selection dialog: a new ChooseDokumentationForm,
 * whatever id is passed.
 */
using ManagementBase;
using AppCore;
using AppCore.InputForm;

namespace Brilavia
{
    public class BrilaviaDokumentationsOverview : DokumentationsOverviewForm
    {
        public override Form CreateDokumentationAuswahlForm(string id)
        {
            return new Brilavia.ChooseDokumentationForm();
        }
    }
}
