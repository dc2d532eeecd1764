/*
 * Holds application parameters in a string dictionary loaded from SmallStuffStorage under
 * "PARAMETERS", and answers lookups by a type prefix plus a key. Both the reload and every read
 * take a lock on the dictionary, so a lookup never sees it half filled. Set only writes to
 * storage; Initialize must run again before lookups see the new values.
 */
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Sync;
using MOT.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase;
using Log = EvviRel.AppBase.Log;
namespace MOT.Storage
{
	public class ParametersStorage
	{
		public const string UPLOADABLE_FILE_MAX_SIZE_MB = "UPLOADABLE_FILE_MAX_SIZE_MB";

		public const string MATERIALS_LIST_MAX_ELEM = "MATERIALS_LIST_MAX_ELEM";

		public const string ENABLE_INWORK_FROM_ACCEPTED = "ENABLE_INWORK_FROM_ACCEPTED";

		#region singleton

		private static ParametersStorage _Instance;

		public static ParametersStorage Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new ParametersStorage();
				}
				return _Instance;
			}
		}

		#endregion

		#region constructor

		Dictionary<string, string> map = new Dictionary<string, string>();

		private ParametersStorage()
		{
			Initialize();
		}

		public void Initialize()
		{
			var param = SmallStuffStorage.Instance.Get<List<MParameter>>("PARAMETERS");
			lock (map)
			{
				map.Clear();
				if (param == null || !param.Any())
				{
					return;
				}
				foreach (var p in param)
				{
					try
					{
						// Add throws on a repeated key, so the first value for a key is kept and
						// each later one is logged and skipped.
						map.Add(p.Key, p.Value);
					}
					catch (Exception)
					{
						Log.Logger.error(" ----------------- PARAMETER STORAGE ---------------------\n" +
										$"              Key: {p?.Key} - Value: {p?.Value} - Double entry: SKIPPED!");
					}
				}
			}
		}

		#endregion

		public string Get(String key)
		{
			// Without a type, the prefix "MonoMOT" is used; for example,
			// Get("MATERIALS_LIST_MAX_ELEM") looks up "MonoMOTMATERIALS_LIST_MAX_ELEM".
			return Get("MonoMOT", key);
		}

		public string Get(String type, String key)
		{
			string value;
			lock (map)
			{
				// Type and key are joined without a separator, so a stored key only matches if it
				// already contains the prefix; a missing key yields null.
				map.TryGetValue(type + key, out value);
			}
			return value;
		}

		public void Set(List<MParameter> values)
		{
			SmallStuffStorage.Instance.Store("PARAMETERS", 0, values);
		}

		public bool IsParameterTrue(string paramName)
		{
			return Str2Bool(Get(paramName));
		}

		public bool IsParameterTrue(string type, string key)
		{
			return Str2Bool(Get(type, key));
		}

		public static bool Str2Bool(string paramValue)
		{
			// Returns true only for "1" or for "true" in any casing, such as "TRUE"; null, "0" and
			// "yes" all give false.
			return paramValue != null && paramValue == "1" || paramValue?.ToLowerInvariant() == "true";
		}
	}
}
