using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes {
   public class MParameter :
#if WinFormsOrWPF || UnoNET || __Android__ || __Android__XAML__ || __iOS__
      BindableBaseWithStatus,
#else
        BindableBase,
#endif
        IBean
	{
      #region Predefined Keys
      public const string MAP_LAYERS = "MAP_LAYERS";

      public const string UPLOADABLE_FILE_MAX_SIZE_MB = "UPLOADABLE_FILE_MAX_SIZE_MB";

      public const string CLOSED_TASK_LIST_DAYS = "CLOSED_TASK_LIST_DAYS";

      public const string MATERIALS_LIST_MAX_ELEM = "MATERIALS_LIST_MAX_ELEM";

      public const string RESOURCE_TIMEREPORT_TIME_RULE = "RESOURCE_TIMEREPORT_TIME_RULE";

      public const string INTERNALVERSION = "INTERNALVERSION";
      #endregion

      #region Java class name

      /// <summary>
      /// Method to override in derived classes for returning the respective Java class name
      /// </summary>
      /// <returns>Java class name</returns>
      public virtual string getJavaEntityClassName()
			{
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MParameter";
			}

			#endregion


			#region Attributes

			private string _Key;
			public string Key
			{
            get => _Key;
            set => SetProperty(ref _Key, value);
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
