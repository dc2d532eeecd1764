using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
   public class MUserProperty :
#if WinFormsOrWPF || UnoNET || __Android__ || __Android__XAML__ || __iOS__
      BindableBaseWithStatus,
#else
      BindableBase,
#endif
      IBean
	{
      #region predefinedKeys
      public const string MOT_GPS_TRACKING_DISABLED = "MOT_GPS_TRACKING_DISABLED";

      #endregion

      #region Java class name

      /// <summary>
      /// Method to override in derived classes for returning the respective Java class name
      /// </summary>
      /// <returns>Java class name</returns>
      public virtual string getJavaEntityClassName()
		{
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MUserProperty";
			}

			#endregion


			#region Attributes

			private string _Name;
			public string Name
			{
            get => _Name;
            set => SetProperty(ref _Name, value);
			}


			private string _Value;
			public string Value
			{
            get => _Value;
            set => SetProperty(ref _Value, value);
			}

			#endregion


		}
	}
