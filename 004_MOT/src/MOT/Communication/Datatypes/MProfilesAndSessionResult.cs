using System.Collections.Generic;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
   public class MProfilesAndSessionResult :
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
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MProfilesAndSessionResult";
			}

			#endregion


			#region Attributes

			private List<string> _Profiles;
			public List<string> Profiles
			{
            get => _Profiles;
            set => SetProperty(ref _Profiles, value);
			}


			private MSessionInfo _SessionInfo;
			public MSessionInfo SessionInfo
			{
            get => _SessionInfo;
            set => SetProperty(ref _SessionInfo, value);
			}

			#endregion


		}
}
