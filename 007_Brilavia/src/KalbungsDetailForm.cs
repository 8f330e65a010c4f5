using ManagementBase;
using ManagementBase.Data;

using static Brilavia.Data.BezeichnerId;

namespace Brilavia
{
    using AppCore.InputForm;
    using Data;

    /// <summary>
    /// Empty form with no items of its own.
    /// </summary>
    public class KalbungsDetailForm : Form
    {

    }
}
