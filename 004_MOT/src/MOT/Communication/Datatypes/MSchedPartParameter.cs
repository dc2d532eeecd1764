using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
   public class MSchedPartParameter :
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
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MSchedPartParameter";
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
