using System.Collections.Generic;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
   public class MSendReportResultList : 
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
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MSendReportResultList";
			}

			#endregion


			#region Attributes

			private List<long?> _ReportIds;
			public List<long?> ReportIds
			{
            get => _ReportIds;
            set => SetProperty(ref _ReportIds, value);
			}

			#endregion


		}
	}
