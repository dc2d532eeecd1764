using System;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes {
   public class MOTAttachment :
#if WinFormsOrWPF || UnoNET || __Android__ || __Android__XAML__ || __iOS__
      BindableBaseWithStatus,
#else
      BindableBase,
#endif
      IBean {
      #region CLASSID
      public const int CLASSID_TASK = 10007;
      #endregion

      public const string TYPE_GENERIC = "generic";
      public const string TYPE_TASKREPORT = "task report";
      public const string TYPE_METAREPORT = "metareport";
      public const string TYPE_APPROVAL_DOCUMENT = "approval document";
      public const string TYPE_TASK = "task";

      public const int ATTACHMENT_STATUS_NEW = 0;
      public const int ATTACHMENT_STATUS_REJECTED = 10;
      public const int ATTACHMENT_STATUS_REVISION = 20;
      public const int ATTACHMENT_STATUS_APPROVED = 30;

      public const int ATTACHMENT_STATUS_NOT_VALID = 40;

      public const int ATTACHMENT_STATUS_SUBMITTED = 50;
      public const int ATTACHMENT_STATUS_ANSWERED = 60;


      #region Java class name

      /// <summary>
      /// Method to override in derived classes for returning the respective Java class name
      /// </summary>
      /// <returns>Java class name</returns>
      public virtual string getJavaEntityClassName() {
         return "ch.evvirel.mlogistics.monomot.comm.datatypes.MOTAttachment";
      }

      #endregion


      #region Attributes

      private int _AttachmentType;

      public int AttachmentType {
         get => _AttachmentType;
         set => SetProperty(ref _AttachmentType, value);
      }


      private string _AttachmentTypeName;

      public string AttachmentTypeName {
         get => _AttachmentTypeName;
         set => SetProperty(ref _AttachmentTypeName, value);
      }


      private int _ClientQueryStreamCid;

      public int ClientQueryStreamCid {
         get => _ClientQueryStreamCid;
         set => SetProperty(ref _ClientQueryStreamCid, value);
      }


      private string _ClientQueryStreamHID;

      public string ClientQueryStreamHID {
         get => _ClientQueryStreamHID;
         set => SetProperty(ref _ClientQueryStreamHID, value);
      }


      private string _Comments;

      public string Comments {
         get => _Comments;
         set => SetProperty(ref _Comments, value);
      }


      private DateTime? _CreateDate;

      public DateTime? CreateDate {
         get => _CreateDate;
         set => SetProperty(ref _CreateDate, value);
      }


      private string _CreateUser;

      public string CreateUser {
         get => _CreateUser;
         set => SetProperty(ref _CreateUser, value);
      }


      private string _Description;

      public string Description {
         get => _Description;
         set => SetProperty(ref _Description, value);
      }


      private string _ExternalId;

      public string ExternalId {
         get => _ExternalId;
         set => SetProperty(ref _ExternalId, value);
      }


      private string _ExternalReference;

      public string ExternalReference {
         get => _ExternalReference;
         set => SetProperty(ref _ExternalReference, value);
      }


      private string _FileExtension;

      public string FileExtension {
         get => _FileExtension;
         set => SetProperty(ref _FileExtension, value);
      }


      private string _Filename;

      public string Filename {
         get => _Filename;
         set => SetProperty(ref _Filename, value);
      }


      private int _Id;

      public int Id {
         get => _Id;
         set => SetProperty(ref _Id, value);
      }


      private double? _Latitude;

      public double? Latitude {
         get => _Latitude;
         set => SetProperty(ref _Latitude, value);
      }


      private double? _Longitude;

      public double? Longitude {
         get => _Longitude;
         set => SetProperty(ref _Longitude, value);
      }


      private string _Name;

      public string Name {
         get => _Name;
         set => SetProperty(ref _Name, value);
      }


      private int _OwnerCid;

      public int OwnerCid {
         get => _OwnerCid;
         set => SetProperty(ref _OwnerCid, value);
      }


      private int _OwnerId;

      public int OwnerId {
         get => _OwnerId;
         set => SetProperty(ref _OwnerId, value);
      }


      private string _PathURL;

      public string PathURL {
         get => _PathURL;
         set => SetProperty(ref _PathURL, value);
      }


      private bool _Printable;

      public bool Printable {
         get => _Printable;
         set => SetProperty(ref _Printable, value);
      }


      private string _Reference;

      public string Reference {
         get => _Reference;
         set => SetProperty(ref _Reference, value);
      }


      private int _Size;

      public int Size {
         get => _Size;
         set => SetProperty(ref _Size, value);
      }


      private int _Status;

      public int Status {
         get => _Status;
         set => SetProperty(ref _Status, value);
      }


      private int? _TempAttachClientId;

      public int? TempAttachClientId {
         get => _TempAttachClientId;
         set => SetProperty(ref _TempAttachClientId, value);
      }


      private int _VersionNr;

      public int VersionNr {
         get => _VersionNr;
         set => SetProperty(ref _VersionNr, value);
      }

      #endregion


   }
}
