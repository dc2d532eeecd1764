using System.Collections.Generic;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
   public class MPrintDeviceResponse :
#if WinFormsOrWPF || UnoNET || __Android__ || __Android__XAML__ || __iOS__
      BindableBaseWithStatus,
#else
        BindableBase,
#endif
        IBean
	{
		#region Java class name

		/// <summary>
		/// Method to override in derived classes for returning the respective Java class name
		/// </summary>
		/// <returns>Java class name</returns>
		public virtual string getJavaEntityClassName()
		{
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MPrintDeviceResponse";
			}

			#endregion


			#region Attributes

			private int _DiffCount;
			public int DiffCount
			{
            get => _DiffCount;
            set => SetProperty(ref _DiffCount, value);
			}


			private List<MPrintDevice> _List;
			public List<MPrintDevice> List
			{
            get => _List;
            set => SetProperty(ref _List, value);
			}

			#endregion


		}
}
