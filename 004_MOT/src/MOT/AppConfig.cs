/*
 * Holds the application configuration as bindable properties and builds it from JSON. FromFile
 * reads the file bytes through the platform file system service, decodes them as UTF-8 and passes
 * the text to LoadJson. LoadJson then deserializes that text into the requested AppConfig subtype.
 */
using EvviRel.AppBase;
using EvviRel.AppBase.Log;
using EvviRel.AppBase.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace MOT
{
	public class AppConfig : BindableBase
	{
		private List<ServerAddress> _serverAddresses = new List<ServerAddress>();
		public List<ServerAddress> ServerAddresses
		{
			set { this.SetProperty(ref this._serverAddresses, value); }
			get { return this._serverAddresses; }
		}


		private bool _serverAddressEditable = false;
		public bool ServerAddressEditable
		{
			get { return this._serverAddressEditable; }
			set { this.SetProperty(ref _serverAddressEditable, value); }
		}

		private bool _corporateLogin = false;
		public bool CorporateLogin
		{
			get { return this._corporateLogin; }
			set { this.SetProperty(ref _corporateLogin, value); }
		}

		public string CorporateSSOType
		{
			get; set;
		}

		/// <summary>The identity provider's page where the corporate login's password is changed.</summary>
		public string ChangePasswordOIDCUrl
		{
			get; set;
		}

		private bool _debugOutput;
		public bool DebugOutput
		{
			get { return this._debugOutput; }
			set { this.SetProperty(ref this._debugOutput, value); }
		}

		public bool HideSettings
		{
			get; set;
		}

		public static T LoadJson<T>(string configStr) where T : AppConfig, new()
		{
			try
			{
				var preamble = new UTF8Encoding(true).GetPreamble();
				// Strips the UTF-8 byte order mark character from both ends, because decoding the
				// bytes keeps it as a leading character and it would otherwise stand in front of
				// the JSON text.
				configStr = configStr.Trim(new UTF8Encoding(false).GetString(preamble, 0, preamble.Length).ToCharArray());
				// MissingMemberHandling.Error makes any JSON property without a matching member
				// throw, and that exception lands in the catch below.
				T result = JsonConvert.DeserializeObject<T>(configStr, new JsonSerializerSettings()
				{
					MissingMemberHandling = MissingMemberHandling.Error
				});
				Logger.info("AppConfig deserialized: " + configStr);
				return result;
			}
			catch (Exception e)
			{
				Logger.error(e);
				// On any parse failure the caller gets a new T with default property values
				// instead of an exception.
				return new T();
			}
		}

		public static T FromFile<T>(string fileName) where T : AppConfig, new()
		{
			T appConfig;
			try
			{
				byte[] bytes = MApplication.Instance.Platform.FileSystemService.ReadFile(fileName);
				if (bytes == null)
				{
					// When ReadFile returns null, or reading throws, the result is null, unlike
					// LoadJson's fallback to a new instance.
					appConfig = default(T);
				}
				else
					appConfig = LoadJson<T>(System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length));
			}
			catch (Exception e)
			{
				Logger.error(e);
				return default(T);
			}

			return appConfig;
		}
	}
}
