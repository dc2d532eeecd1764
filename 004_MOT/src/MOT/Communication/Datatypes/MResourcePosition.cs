using System;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
   public class MResourcePosition :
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
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MResourcePosition";
			}

			#endregion


			#region Attributes

			private double _Accuracy;
			public double Accuracy
			{
            get => _Accuracy;
            set => SetProperty(ref _Accuracy, value);
			}


			private int? _AzimuthNorth;
			public int? AzimuthNorth
			{
            get => _AzimuthNorth;
            set => SetProperty(ref _AzimuthNorth, value);
			}


			private MLocation _Location;
			public MLocation Location
			{
            get => _Location;
            set => SetProperty(ref _Location, value);
			}


			private DateTime? _PositionTime;
			public DateTime? PositionTime
			{
            get => _PositionTime;
            set => SetProperty(ref _PositionTime, value);
			}


			private int? _Speed;
			public int? Speed
			{
            get => _Speed;
            set => SetProperty(ref _Speed, value);
			}

			#endregion


		}
	}
