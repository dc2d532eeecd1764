using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using AppBase.Communication.Datatypes;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Utils;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes
{
   public class MRpcMessage :
#if WinFormsOrWPF || UnoNET || __Android__ || __Android__XAML__ || __iOS__
         BindableBaseWithStatus,
#else
         BindableBase,
#endif
         IBean,
      IRpc
   {
      #region Java class name

      /// <summary>
      /// Method to override in derived classes for returning the respective Java class name
      /// </summary>
      /// <returns>Java class name</returns>
      public virtual string getJavaEntityClassName() {
         return "ch.evvirel.mlogistics.monomot.comm.datatypes.MRpcMessage";
      }

      #endregion


      #region Constructors

      public MRpcMessage() {
         IsPropertyChangedDisabled = true;
      }


      #region Attributes

      private DateTime? _CreationDate;

      public DateTime? CreationDate {
         get => _CreationDate;
         set => SetProperty(ref _CreationDate, value);
      }


      private int _Guid;

      public int Guid {
         get => _Guid;
         set => SetProperty(ref _Guid, value);
      }


      private string _MethodName;

      public string MethodName {
         get => _MethodName;
         set => SetProperty(ref _MethodName, value);
      }


      private int _MsgCounter;

      public int MsgCounter {
         get => _MsgCounter;
         set => SetProperty(ref _MsgCounter, value);
      }


      private List<object> _ParamList;

      public List<object> ParamList {
         get => _ParamList;
         set => SetProperty(ref _ParamList, value);
      }


      private DateTime? _SendDate;

      public DateTime? SendDate {
         get => _SendDate;
         set => SetProperty(ref _SendDate, value);
      }


      private MUserInfo _Ui;

      public MUserInfo Ui {
         get => _Ui;
         set => SetProperty(ref _Ui, value);
      }

      #endregion

      #region TRANSIENT PROPERTIES
      public override string ToString() {
         return MethodName + " #" + MsgCounter + " " + GetParamsString();
      }

      private string GetParamsString() {
         string s = "(";
         try {
            Func<object, string> prv = GetParamValues;
            if (this.censoredLog.Contains(MethodName))
               prv = (o) => "*********";
            if (ParamList != null)
               s += String.Join(",", ParamList.Select(prv));
         }
         catch { }
         s += ")";
         return s;
      }
      private readonly string[] censoredLog = new[] { "changePassword","refreshToken" };
      private readonly string[] censoredProperties = new[] { "Password", "SecondFactor", "SessionToken", "RefreshToken" };
      private string GetParamValues(object param) {
         string s = "";
         try {
            Type t = param?.GetType();
            if (param == null || t.IsPrimitive || t.IsValueType || t == typeof(string)) {
               string val = param != null ? param.ToString() : "null";
               if (val.Length > 32)
                  val = val.Substring(0, 32) + " .... ";
               s = val;
            } else if (param is IEnumerable coll) {
               s = string.Join("|", coll.Cast<Object>().Take(32).Select(GetParamValues));
               var typename = t.FullName.Split(',')[0].Split('.');
               s = s + typename[typename.Length - 1] + ">";
            } else {
               var typename = t.FullName.Split(',')[0].Split('.');
               s = s + typename[typename.Length - 1] + ":";
               s = "{";
               foreach (var pr in t.GetProperties()) {
                  if (pr.GetCustomAttributesCommon(typeof(TransientAttribute), true).Cast<TransientAttribute>().Where(x => x.CommTransient).Any())
                     continue;
                  var v = pr.GetValue(param, null);
                  string name = pr.Name;
                  if (name != nameof(this.IsPropertyChangedDisabled) && name != nameof(this.PropertyChangedPostponed))
                     s += name + ":" + (censoredProperties.Contains(name) ? "*********" : GetParamValues(v)) + "  ";
               }
               s += "}";
            }
         }
         catch { }
         return s;
      }
      [Transient]
      public CancellationToken? Cancellationtoken {
         get;
         set;
      }
      #endregion

      #endregion

   }
}
