using System;
using System.Text;
using System.Xml.Schema;

using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;



using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes.Task;
using MOT.Converters;

namespace MOT.Communication.Datatypes
{
   /// <summary>
   /// Definition of the business object class MRegionContactInfo.
	/// </summary>
   public class MRegionContactInfo :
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
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MRegionContactInfo";
			}

			#endregion


			#region Attributes

			private MContactInformation _ContactInformation;
			public MContactInformation ContactInformation
			{
            get => _ContactInformation;
            set => SetProperty(ref _ContactInformation, value);
			}


			private int _ContactType;
			public int ContactType
			{
            get => _ContactType;
            set => SetProperty(ref _ContactType, value);
			}

			#endregion

         #region TRANSIENT PROPERTIES

         [Transient]
         public string ContactTypeString => new ContactTypeToStringConverter().Convert(this);
         #endregion


      }
	}
