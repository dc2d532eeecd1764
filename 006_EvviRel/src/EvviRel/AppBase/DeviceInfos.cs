namespace EvviRel.AppBase
{
	/// <summary>
	/// Numeric codes for the kind of client app. The values are not in declaration order (Android
	/// is 140, Win is 135), so compare them only for equality, never by range.
	/// </summary>
	public class ApplicationType
	{
		public const int AppTypeAndroid = 140;
		public const int AppTypeIOS = 100;
		public const int AppTypeWinPhone = 110;
		public const int AppTypeWinRT_ARM = 120;
		public const int AppTypeWPF = 130;
		public const int AppTypeWin = 135;
	}

	/// <summary>
	/// Holds device and platform details. Every field starts as null and nothing is checked on set.
	/// </summary>
	public class PlatformInfos
	{
		/// <summary>
		/// 电子串码
		/// </summary>
		private string _esn;

		/// <summary>
		/// IMEI
		/// </summary>
		private string _imei;
		/// <summary>
		/// IMSI
		/// </summary>
		private string _imsi;
		/// <summary>
		/// 手机制造商
		/// </summary>
		private string _manufacturer;
		/// <summary>
		/// 手机型号
		/// </summary>
		private string _model;
		/// <summary>
		/// 型号版本
		/// </summary>
		private string _firmawareVersion;
		/// <summary>
		/// 操作系统名称
		/// </summary>
		private string _osName;
		/// <summary>
		/// 操作系统版本
		/// </summary>
		private string _osVersion;

		/// <summary>
		/// 获取或设置ESN
		/// </summary>
		public string ESN
		{
			get
			{
				return _esn;
			}

			set
			{
				_esn = value;
			}
		}

		/// <summary>
		/// 获取或设置IMEI
		/// </summary>
		public string IMEI
		{
			get
			{
				return _imei;
			}

			set
			{
				_imei = value;
			}
		}

		/// <summary>
		/// 获取或设置 IMSI
		/// </summary>
		public string IMSI
		{
			get
			{
				return _imsi;
			}

			set
			{
				_imsi = value;
			}
		}

		/// <summary>
		/// 获取或设置 手机制造商
		/// </summary>
		public string Manufacturer
		{
			get
			{
				return _manufacturer;
			}

			set
			{
				_manufacturer = value;
			}
		}

		/// <summary>
		/// 获取或设置 手机型号
		/// </summary>
		public string Model
		{
			get
			{
				return _model;
			}

			set
			{
				_model = value;
			}
		}

		/// <summary>
		/// 获取或设置 型号版本
		/// </summary>
		public string FirmawareVersion
		{
			get
			{
				return _firmawareVersion;
			}

			set
			{
				_firmawareVersion = value;
			}
		}

		/// <summary>
		/// 获取或设置 操作系统名称
		/// </summary>
		public string OSName
		{
			get
			{
				return _osName;
			}

			set
			{
				_osName = value;
			}
		}

		/// <summary>
		/// 获取或设置 操作系统版本
		/// </summary>
		public string OSVersion
		{
			get
			{
				return _osVersion;
			}

			set
			{
				_osVersion = value;
			}
		}

		/// <summary>
		/// 制造商、型号和操作系统版本的简短表示
		/// </summary>
		public string ToShortString()
		{
			// Joins manufacturer, model and OS version with '|', for example "Acme|X1|12". A null
			// part formats as an empty string, giving "||12", and a part that itself holds '|'
			// makes the result impossible to split back apart.
			return string.Format("{0}|{1}|{2}", Manufacturer, Model, OSVersion);
		}
	}
}
