using System;
using System.Xml.Schema;
using System.Collections.Generic;
using System.ComponentModel;

using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;



using EvviRel.AppBase.Db;
using MOT.Communication.Datatypes.Resource;
using MOT.Communication.Datatypes.Task;

namespace MOT.Communication.Datatypes
{
   /// <summary>
   /// Definition of the business object class MUser.
   /// </summary>
   public class MUser :
#if WinFormsOrWPF || UnoNET || __Android__ || __Android__XAML__ || __iOS__
      BindableBaseWithStatus,
#else
        BindableBase,
#endif
        IBean
	{
      [Transient]
      public string FullName => GetFullName();

      public string GetFullName()
      {
         string fullname = "";

         if (!string.IsNullOrEmpty(LastName))
            fullname += LastName;

         if (!string.IsNullOrEmpty(fullname))
            fullname += " ";

         if (!string.IsNullOrEmpty(FirstName))
            fullname += FirstName;

         return fullname.Trim();
      }

      #region Java class name

      /// <summary>
      /// Method to override in derived classes for returning the respective Java class name
      /// </summary>
      /// <returns>Java class name</returns>
      public virtual string getJavaEntityClassName()
		{
				return "ch.evvirel.mlogistics.monomot.comm.datatypes.MUser";
			}

			#endregion


			#region Attributes

			private bool _ClearCacheRequest;
			public bool ClearCacheRequest
			{
            get => _ClearCacheRequest;
            set => SetProperty(ref _ClearCacheRequest, value);
			}


			private string _Company;
			public string Company
			{
            get => _Company;
            set => SetProperty(ref _Company, value);
			}


			private MContactInformation _ContactInformation;
			public MContactInformation ContactInformation
			{
            get => _ContactInformation;
            set => SetProperty(ref _ContactInformation, value);
			}


			private int? _DefaultBuId;
			public int? DefaultBuId
			{
            get => _DefaultBuId;
            set => SetProperty(ref _DefaultBuId, value);
			}


			private string _DepartmentName;
			public string DepartmentName
			{
            get => _DepartmentName;
            set => SetProperty(ref _DepartmentName, value);
			}


			private string _Description;
			public string Description
			{
            get => _Description;
            set => SetProperty(ref _Description, value);
			}


			private string _FirstName;
			public string FirstName
			{
            get => _FirstName;
            set => SetProperty(ref _FirstName, value);
			}


			private string _LastName;
			public string LastName
			{
            get => _LastName;
            set => SetProperty(ref _LastName, value);
			}


			private string _OrganizationExternalId;
			public string OrganizationExternalId
			{
            get => _OrganizationExternalId;
            set => SetProperty(ref _OrganizationExternalId, value);
			}


			private int _OrganizationId;
			public int OrganizationId
			{
            get => _OrganizationId;
            set => SetProperty(ref _OrganizationId, value);
			}


			private string _PartnerCompanyName;
			public string PartnerCompanyName
			{
            get => _PartnerCompanyName;
            set => SetProperty(ref _PartnerCompanyName, value);
			}


			private string _PartnerSupplierId;
			public string PartnerSupplierId
			{
            get => _PartnerSupplierId;
            set => SetProperty(ref _PartnerSupplierId, value);
			}


			private string _PersonalNumber;
			public string PersonalNumber
			{
            get => _PersonalNumber;
            set => SetProperty(ref _PersonalNumber, value);
			}


			private string _PrivateMobileNumber;
			public string PrivateMobileNumber
			{
            get => _PrivateMobileNumber;
            set => SetProperty(ref _PrivateMobileNumber, value);
			}


			private string _PrivatePhone;
			public string PrivatePhone
			{
            get => _PrivatePhone;
            set => SetProperty(ref _PrivatePhone, value);
			}


			private MResource _Resource;
			public MResource Resource
			{
            get => _Resource;
            set => SetProperty(ref _Resource, value);
			}


			private int _UserId;
			public int UserId
			{
            get => _UserId;
            set => SetProperty(ref _UserId, value);
			}


			private Dictionary<string, MUserProperty> _UserProperty;
			public Dictionary<string, MUserProperty> UserProperty
			{
            get => _UserProperty;
            set => SetProperty(ref _UserProperty, value);
			}


			private string _Username;
			public string Username
			{
            get => _Username;
            set => SetProperty(ref _Username, value);
			}

			#endregion


		}
	}
