using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
   public class MPrintDevice :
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
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MPrintDevice";
			}

			#endregion


			#region Attributes

			private string _DefaultPrintLocationName;
			public string DefaultPrintLocationName
			{
            get => _DefaultPrintLocationName;
            set => SetProperty(ref _DefaultPrintLocationName, value);
			}


			private string _Desc;
			public string Desc
			{
            get => _Desc;
            set => SetProperty(ref _Desc, value);
			}


			private int _Id;
			public int Id
			{
            get => _Id;
            set => SetProperty(ref _Id, value);
			}


			private string _Name;
			public string Name
			{
            get => _Name;
            set => SetProperty(ref _Name, value);
			}

			#endregion


		}
	}
