using System;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
   public class MSessionInfo : 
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
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MSessionInfo";
			}

			#endregion


			#region Constructors

    
			#region Attributes

			private DateTime? _Expires;
			public DateTime? Expires
			{
            get => _Expires;
            set => SetProperty(ref _Expires, value);
			}


			private string _RefreshToken;
			public string RefreshToken
			{
            get => _RefreshToken;
            set => SetProperty(ref _RefreshToken, value);
			}


			private string _SessionToken;
			public string SessionToken
			{
            get => _SessionToken;
            set => SetProperty(ref _SessionToken, value);
			}


			private string _Username;
			public string Username
			{
            get => _Username;
            set => SetProperty(ref _Username, value);
			}

			#endregion

			#region Transient Properties

			public string SessionHeader { get; set; }

			public DateTime CreateDT { get; set; }

			public MSessionInfo() { }

			public MSessionInfo(string refreshToken, string sessionToken, DateTime? expires, DateTime createDT,
				string sessionHeader = null)
			{
				RefreshToken = refreshToken;
				SessionToken = sessionToken;
				Expires = expires;
				CreateDT = createDT;
				if (sessionHeader != null) SessionHeader = sessionHeader;
			}
			#endregion


			#endregion


		}
	}
