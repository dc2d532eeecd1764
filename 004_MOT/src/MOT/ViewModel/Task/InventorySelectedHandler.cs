/*
 * Callback type that receives one integer id and returns nothing.
 */
using System.Threading.Tasks;

namespace MOT.ViewModel.Task
{
    public delegate void InventorySelectedHandler(int id);
}
