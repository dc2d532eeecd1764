/*
 * Holds one user notification as bindable fields: sender id and name, recipient id, category,
 * message, status, a login flag, an optional timestamp and an optional entity reference made of an
 * int and a type string. Every setter passes through SetProperty with a literal property name, and
 * nothing checks or links the fields.
 */
using System;
using System.ComponentModel;
using EvviRel.AppBase.Model;
using EvviRel.AppBase.Db;
using EvviRel.AppBase.Xml;

namespace MOT.Communication.Datatypes.Resource
{
	public class MUserNotification : BindableBase, IBean
	{
		#region IBean Member

		/// <summary>
		/// Returns a fixed class name string; it does not change if this C# class is renamed.
		/// </summary>
		public virtual string getJavaEntityClassName()
		{
			return "ch.evvirel.mlogistics.monomot.comm.datatypes.resource.MUserNotification";
		}
		#endregion IBean Member

		#region Public properties

		private string _Category;
		public string Category
		{
			get
			{
				return _Category;
			}
			set
			{
				SetProperty(ref _Category, value, "Category");
			}
		}
		
		/// <summary>
		/// Entity is a nullable int paired with the string EntityType; the two are set
		/// independently, so one can be filled while the other is null.
		/// </summary>
		private int? _Entity;
		public int? Entity
		{
			get
			{
				return _Entity;
			}
			set
			{
				SetProperty(ref _Entity, value, "Entity");
			}
		}
		
		private string _EntityType;
		public string EntityType
		{
			get
			{
				return _EntityType;
			}
			set
			{
				SetProperty(ref _EntityType, value, "EntityType");
			}
		}
		
		private string _FromName;
		public string FromName
		{
			get
			{
				return _FromName;
			}
			set
			{
				SetProperty(ref _FromName, value, "FromName");
			}
		}
		
		private int _FromUserId;
		public int FromUserId
		{
			get
			{
				return _FromUserId;
			}
			set
			{
				SetProperty(ref _FromUserId, value, "FromUserId");
			}
		}
		
		private int _Id;
		public int Id
		{
			get
			{
				return _Id;
			}
			set
			{
				SetProperty(ref _Id, value, "Id");
			}
		}
		
		private string _Message;
		public string Message
		{
			get
			{
				return _Message;
			}
			set
			{
				SetProperty(ref _Message, value, "Message");
			}
		}
		
		private bool _ShowAtLogin;
		public bool ShowAtLogin
		{
			get
			{
				return _ShowAtLogin;
			}
			set
			{
				SetProperty(ref _ShowAtLogin, value, "ShowAtLogin");
			}
		}
		
		private int _Status;
		public int Status
		{
			get
			{
				return _Status;
			}
			set
			{
				SetProperty(ref _Status, value, "Status");
			}
		}
		
		/// <summary>
		/// Timestamp is nullable, while the int fields FromUserId, Id, Status and UserId read 0
		/// until assigned.
		/// </summary>
		private DateTime? _Timestamp;
		public DateTime? Timestamp
		{
			get
			{
				return _Timestamp;
			}
			set
			{
				SetProperty(ref _Timestamp, value, "Timestamp");
			}
		}
		
		private int _UserId;
		public int UserId
		{
			get
			{
				return _UserId;
			}
			set
			{
				SetProperty(ref _UserId, value, "UserId");
			}
		}
		#endregion Public Properties
	}
}
