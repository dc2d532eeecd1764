using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Xml;
using EvviRel.AppBase.Db;

namespace MOT.Communication.Datatypes
{
   public class MUserInfo :
#if WinFormsOrWPF || UnoNET || __Android__ || __Android__XAML__ || __iOS__
      BindableBaseWithStatus,
#else
      BindableBase,
#endif
      IBean
   {

      #region TRANSIENT PROPERTIES

      [Transient]
      public bool StartupLogRequest { get; set; }

      [Transient(CommTransient = true)]
      public string OrigUser {
         get => _OrigUser;
         set => SetProperty(ref _OrigUser, value);
      }
      private string _OrigUser;
      #endregion

      public override string ToString() {
         return "MUserInfo: " + Username + " - " + Profile;
      }


      #region Java class name

      /// <summary>
      /// Method to override in derived classes for returning the respective Java class name
      /// </summary>
      /// <returns>Java class name</returns>
      public virtual string getJavaEntityClassName() {
         return "ch.evvirel.mlogistics.monomot.comm.datatypes.MUserInfo";
      }

      #endregion


      #region Attributes

      private int _ForceTwoFactorAuthType;
      public int ForceTwoFactorAuthType {
         get => _ForceTwoFactorAuthType;
         set => SetProperty(ref _ForceTwoFactorAuthType, value);
      }


      private string _Password;
      public string Password {
         get => _Password;
         set => SetProperty(ref _Password, value);
      }


      private string _Profile;
      public string Profile {
         get => _Profile;
         set => SetProperty(ref _Profile, value);
      }


      private string _SecondFactor;
      public string SecondFactor {
         get => _SecondFactor;
         set => SetProperty(ref _SecondFactor, value);
      }


      private string _SessionToken;
      public string SessionToken {
         get => _SessionToken;
         set => SetProperty(ref _SessionToken, value);
      }


      private string _Username;
      public string Username {
         get => _Username;
         set => SetProperty(ref _Username, value);
      }
      #endregion


   }
}
