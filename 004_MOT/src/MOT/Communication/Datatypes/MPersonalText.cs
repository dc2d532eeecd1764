using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
   public class MPersonalText :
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
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MPersonalText";
			}

			#endregion


			#region Attributes

			private int _Cid;
			public int Cid
			{
            get => _Cid;
            set => SetProperty(ref _Cid, value);
			}


			private string _GroupName;
			public string GroupName
			{
            get => _GroupName;
            set => SetProperty(ref _GroupName, value);
			}


			private int _Id;
			public int Id
			{
            get => _Id;
            set => SetProperty(ref _Id, value);
			}


			private int _MotId;
			public int MotId
			{
            get => _MotId;
            set => SetProperty(ref _MotId, value);
			}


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
