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
	public abstract class MLAbstractTaskMaterialsViewModel: XViewModel
	{
		/// <summary>
		/// The stack mark constant.
        /// </summary>
		public static readonly string StackMark = "TaskMaterials.html";
	}
}
