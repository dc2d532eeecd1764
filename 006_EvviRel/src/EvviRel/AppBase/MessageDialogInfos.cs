using LightInject;
using Newtonsoft.Json;
using System;
using System.Dynamic;
using System.Runtime;
using System.Net.Http;
using DryIoc;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace EvviRel.AppBase
{
	#region Dialog
	/// <summary>
	/// Describes one dialog. Defaults show Positive and Cancel with translated OK and Cancel text
	/// and hide Negative, so a caller only sets what differs. The button texts are translated when
	/// the object is built, so they follow the language active at that moment.
	/// </summary>
	public class MessageDialogInfos
	{
		/// <summary>
		/// 标题
		/// </summary>
		private string _title;

		/// <summary>
		/// 文字信息
		/// </summary>
		private string _message;

		/// <summary>
		/// 弹出菜单类别信息
		/// </summary>
		private MessageType _type;

		/// <summary>
		/// 是否显示 Positive 按钮
		/// </summary>
		private bool _positiveButtonVisible = true;

		/// <summary>
		/// 是否显示 Negative 按钮
		/// </summary>
		private bool _negativeButtonVisible = false;

		/// <summary>
		/// 是否显示 Cancel 按钮
		/// </summary>
		private bool _cancelButtonVisible = true;

		/// <summary>
		/// Positive 按钮显示的文字
		/// </summary>
		private string _positiveButtonText = MApplication.Translate(TextID.OK);

		/// <summary>
		/// Negative 按钮显示的文字
		/// </summary>
		private string _negativeButtonText = MApplication.Translate(TextID.NO);

		/// <summary>
		/// Cancel 按钮显示的文字
		/// </summary>
		private string _cancelButtonText = MApplication.Translate(TextID.CANCEL);

		/// <summary>
		/// 当 Positive 按钮点击时的响应
		/// </summary>
		private MEventHandler _positiveHnd;

		/// <summary>
		/// 当 Negative 按钮点击时的响应
		/// </summary>
		private MEventHandler _negativeHnd;

		/// <summary>
		/// 当 Cancel 按钮点击时的响应
		/// </summary>
		private MEventHandler _cancelHnd;

		/// <summary>
		/// 共通的 Positive 回调
		/// </summary>
		private Action _positiveCallback;

		/// <summary>
		/// 共通的 Negative 回调
		/// </summary>
		private Action _negativeCallback;

		/// <summary>
		/// 共通的 Cancel 回调
		/// </summary>
		private Action _cancelCallback;

		/// <summary>
		/// 该弹出窗口附带的额外信息
		/// 以便返回后判断是哪个对象点击的按钮
		/// </summary>
		private object _additional;

		/// <summary>
		/// 自动化测试时的默认点击按钮
		/// </summary>
		private AutomationTestDefaultAction _defaultAction = AutomationTestDefaultAction.Positive;

		/// <summary>
		/// 以秒为单位自动关闭的时间
		/// </summary>
		private int _autoCloseTime;

		/// <summary>
		/// 获取标题
		/// </summary>
		public string Title
		{
			get
			{
				return _title;
			}

			set
			{
				_title = value;
			}
		}

		/// <summary>
		/// 获取文章内容
		/// </summary>
		public string Message
		{
			get
			{
				return _message;
			}

			set
			{
				_message = value;
			}
		}

		/// <summary>
		/// 获取弹出菜单类型
		/// </summary>
		public MessageType Type
		{
			get
			{
				return _type;
			}

			set
			{
				_type = value;
			}
		}

		/// <summary>
		/// 是否显示 Positive 按钮
		/// </summary>
		public bool PositiveButtonVisible
		{
			get
			{
				return _positiveButtonVisible;
			}

			set
			{
				_positiveButtonVisible = value;
			}
		}

		/// <summary>
		/// 是否显示 Negative 按钮
		/// </summary>
		public bool NegativeButtonVisible
		{
			get
			{
				return _negativeButtonVisible;
			}

			set
			{
				_negativeButtonVisible = value;
			}
		}

		/// <summary>
		/// 是否显示 Cancel 按钮
		/// </summary>
		public bool CancelButtonVisible
		{
			get
			{
				return _cancelButtonVisible;
			}

			set
			{
				_cancelButtonVisible = value;
			}
		}

		/// <summary>
		/// Positive 按钮显示的文字
		/// </summary>
		public string PositiveButtonText
		{
			get
			{
				return _positiveButtonText;
			}

			set
			{
				_positiveButtonText = value;
			}
		}

		/// <summary>
		/// Negative 按钮显示的文字
		/// </summary>
		public string NegativeButtonText
		{
			get
			{
				return _negativeButtonText;
			}

			set
			{
				_negativeButtonText = value;
			}
		}

		/// <summary>
		/// Cancel 按钮显示的文字
		/// </summary>
		public string CancelButtonText
		{
			get
			{
				return _cancelButtonText;
			}

			set
			{
				_cancelButtonText = value;
			}
		}

		/// <summary>
		/// 获取在 Positive 按钮按下的时候的回调
		/// </summary> 
		public MEventHandler PositiveHnd
		{
			get
			{
				return _positiveHnd;
			}

			set
			{
				_positiveHnd = value;
			}
		}

		/// <summary>
		/// 获取在 Negative 按钮按下的时候的回调
		/// </summary> 
		public MEventHandler NegativeHnd
		{
			get
			{
				return _negativeHnd;
			}

			set
			{
				_negativeHnd = value;
			}
		}

		/// <summary>
		/// 获取在 Cancel 按钮按下的时候的回调
		/// </summary> 
		public MEventHandler CancelHnd
		{
			get
			{
				return _cancelHnd;
			}

			set
			{
				_cancelHnd = value;
			}
		}

		/// <summary>
		/// 获取共同的在 Positive 按钮按下的时候的回调
		/// </summary> 
		public Action PositiveCallback
		{
			get
			{
				return _positiveCallback;
			}

			set
			{
				_positiveCallback = value;
			}
		}

		/// <summary>
		/// 获取共同的在 Negative 按钮按下的时候的回调
		/// </summary> 
		public Action NegativeCallback
		{
			get
			{
				return _negativeCallback;
			}

			set
			{
				_negativeCallback = value;
			}
		}

		/// <summary>
		/// 获取共同的在 Cancel 按钮按下的时候的回调
		/// </summary> 
		public Action CancelCallback
		{
			get
			{
				return _cancelCallback;
			}

			set
			{
				_cancelCallback = value;
			}
		}

		/// <summary>
		/// 获取该菜单附属的一些信息
		/// </summary>
		public object Additional
		{
			get
			{
				return _additional;
			}

			set
			{
				_additional = value;
			}
		}

		/// <summary>
		/// 获取或设置自动化测试下的默认按钮
		/// </summary>
		public AutomationTestDefaultAction DefaultAction { get => _defaultAction; set => _defaultAction = value; }

		/// <summary>
		/// 以秒为单位自动关闭的时间
		/// </summary>
		public int AutoCloseTime { get => _autoCloseTime; set => _autoCloseTime = value; }

		/// <summary>
		/// Names the button that automated tests press in place of a user. A new instance defaults
		/// to Positive.
		/// </summary>
		public enum AutomationTestDefaultAction
		{
			/// <summary>
			/// 点击正按钮
			/// </summary>
			Positive,

			/// <summary>
			/// 点击负按钮
			/// </summary>
			Negative,

			/// <summary>
			/// 点击取消按钮
			/// </summary>
			Cancel
		}

		/// <summary>
		/// 构建一个确认对话框 Title,message 为传递的消息, okHnd，cancelHnd 为用户点击确认 和取消 按钮的事件回调
		/// </summary>
		public static MessageDialogInfos ConfirmMessageDialog(string title, string message, MEventHandler okHnd, MEventHandler cancelHnd)
		{
			// The texts and visibility are set again here even though they match the field
			// defaults, so this dialog keeps its OK and Cancel layout if those defaults change.
			// Only the per-dialog handlers are wired; the shared Action callbacks stay null.
			return new MessageDialogInfos()
			{
				Title = title,
				Message = message,
				PositiveButtonText = MApplication.Translate(TextID.OK),
				CancelButtonText = MApplication.Translate(TextID.CANCEL),
				PositiveButtonVisible = true,
				NegativeButtonVisible = false,
				CancelButtonVisible = true,
				PositiveHnd = okHnd,
				CancelHnd = cancelHnd
			};
		}
	}
	#endregion
}
