using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
   public class MVerifyMinMotVersionResult :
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
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MVerifyMinMotVersionResult";
			}

			#endregion


			#region Attributes

			private string _MotDownloadUrl;
			public string MotDownloadUrl
			{
            get => _MotDownloadUrl;
            set => SetProperty(ref _MotDownloadUrl, value);
			}


			private string _MotVersion;
			public string MotVersion
			{
            get => _MotVersion;
            set => SetProperty(ref _MotVersion, value);
			}

			#endregion


		}
	}
