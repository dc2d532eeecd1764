using EvviRel.AppBase;
using EvviRel.AppBase.X;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Gui;
using EvviRel.AppBase.Gui.Command;
using MOT.Communication.Datatypes.Warehousing;
using MOT.Storage;
using MOT.Storage.OM;
using MOT.ViewModel.Vanstock.New;

namespace MOT.ViewModel.Task
{
	/// <summary>
	/// ML abstract task materials view model.
	/// </summary>
	public abstract partial class MLAbstractTaskMaterialsViewModel: XViewModel
	{
		// The stack mark is declared once, in MLAbstractTaskMaterialsViewModel.cs ("TASK_MATERIALS");
		// the screens are pushed with it by MlViewFactory.
	}
}
