/*
 * Dialog contract with an optional network id and a yes/no material check.
 */
using System.Threading.Tasks;

namespace MOT.ViewModel.Task.Report.Metareport.Dialog
{
    public interface IMaterialDialog
    {
        int? NetworkId { get; set; }
        bool HasMaterial();
    }
}
