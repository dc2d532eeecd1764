using System;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
   public class MTimeInterval :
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
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MTimeInterval";
			}

			#endregion


			#region Attributes

			private DateTime? _EndTime;
			public DateTime? EndTime
			{
            get => _EndTime;
            set => SetProperty(ref _EndTime, value);
			}


			private DateTime? _StartTime;
			public DateTime? StartTime
			{
            get => _StartTime;
            set => SetProperty(ref _StartTime, value);
			}

			#endregion


		}
	}
