// Stand-in for the company's server (not part of the sources): the login area's commands, over the
// tables of login.sql. A session is a row of the table sessions, made by getProfilesAndCreateSession.
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Resource;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Task;
using OtpNet;

namespace Server
{
	public static class Sessions
	{
		/// <summary>The server code of a refused login and of an unknown session (ErrorCodes.LOGIN_INVALID_PASSWORD).</summary>
		public const int NotValid = 2009;

		/// <summary>The one-time code is needed (ErrorCodes.LOGIN_TAN_STEP_NEEDED).</summary>
		public const int SecondFactorNeeded = 2010;

		/// <summary>username and profile of an open session, null for an unknown or closed one.</summary>
		public static Dictionary<string, object> Find(Store store, string token)
		{
			if (string.IsNullOrEmpty(token))
				return null;
			return store.Rows("select username, profile from sessions where token = @token and logged_out is null", new { token }).FirstOrDefault();
		}
	}

	public static class Login
	{
		/// <summary>A refused change of the user's data (ErrorCodes.LOGIN_VALIDATION_EXCEPTION).</summary>
		private const int ErrorValidation = 2011;

		/// <summary>The ping and the clock probe: the server's time in Java milliseconds.</summary>
		[Command("isConnectionAvailable", Session = false)]
		private static object IsConnectionAvailable(Call call)
		{
			return DateTimeUtils.ToJavaMillis(DateTime.Now);
		}

		/// <summary>The client's clock difference to the server's, which the clock probe measured (no session: the probe's message carries none).</summary>
		[Command("updateCorrection", Session = false)]
		private static object UpdateCorrection(Call call)
		{
			call.Store.Execute("insert into clock_corrections (guid, difference_ms, received) values (@guid, @difference, @now)",
				new { guid = call.Message.Guid, difference = call.Param<long>(0), now = DateTime.Now });
			return null;
		}

		/// <summary>The version that the application type must run (appType, [subType,] version), and whether its update is mandatory; null where the store names none.</summary>
		[Command("verifyMotVersion", Session = false)]
		private static object VerifyMotVersion(Call call) => ApplicationVersion(call.Store, call.Param<int>(0));

		/// <summary>The version of the store for the application type, and whether its update is mandatory; null where the store names none (verifyMotVersion, APPUPDATE).</summary>
		public static MApplicationVersionSyncResult ApplicationVersion(Store store, int? appType)
		{
			var row = store.Rows("select version, download_url, mandatory from application_versions where app_type = @type", new { type = appType }).FirstOrDefault();
			if (row == null)
				return null;
			return new MApplicationVersionSyncResult { MotVersion = (string)row["version"], MotDownloadUrl = (string)row["download_url"], MandatoryUpdate = (long)row["mandatory"] != 0 };
		}

		/// <summary>Checks the user's password (and one-time code where the user has a secret), opens a session and lists the user's profiles.</summary>
		[Command("getProfilesAndCreateSession", Session = false)]
		private static object GetProfilesAndCreateSession(Call call)
		{
			var ui = call.Message.Ui;
			var user = call.Store.Rows("select username, password, totp_secret from users where username = @name", new { name = ui?.Username?.Trim() }).FirstOrDefault();
			if (user == null || (string)user["password"] != ui.Password)
				throw new Failure("Access denied", Sessions.NotValid);
			if (user["totp_secret"] is string secret)
			{
				if (string.IsNullOrEmpty(ui.SecondFactor))
					throw new Failure("One-time code needed", Sessions.SecondFactorNeeded);
				if (!new Totp(Base32Encoding.ToBytes(secret)).VerifyTotp(ui.SecondFactor, out _, VerificationWindow.RfcSpecifiedNetworkDelay))
					throw new Failure("Access denied", Sessions.NotValid);
			}
			var username = (string)user["username"];
			var token = Guid.NewGuid().ToString("N");
			var expires = DateTime.Now.AddHours(12);
			call.Store.Execute("insert into sessions (token, username, profile, created) values (@token, @username, @profile, @now)",
				new { token, username, profile = ui.Profile, now = DateTime.Now });
			return new MProfilesAndSessionResult
			{
				Profiles = Profiles(call.Store, username),
				SessionInfo = new MSessionInfo { SessionToken = token, Username = username, Expires = expires, RefreshToken = token }
			};
		}

		[Command("getProfiles")]
		private static object GetProfiles(Call call)
		{
			return Profiles(call.Store, call.User);
		}

		/// <summary>
		/// Logs the session in with the profile that the client names, or the user's only profile:
		/// the user's data, language, grants and parameters. Without a session (a client renewing an
		/// expired one) the user name and password open one.
		/// </summary>
		[Command("doLogin", Session = false)]
		private static object DoLogin(Call call)
		{
			var ui = call.Message.Ui;
			var session = Sessions.Find(call.Store, ui?.SessionToken);
			string token;
			if (session != null)
			{
				call.User = (string)session["username"];
				token = ui.SessionToken;
			}
			else
			{
				call.User = call.Store.Scalar("select username from users where username = @name and password = @password and totp_secret is null",
					new { name = ui?.Username?.Trim(), password = ui?.Password }) as string;
				if (call.User == null)
					throw new Failure("Access denied", Sessions.NotValid);
				token = Guid.NewGuid().ToString("N");
				call.Store.Execute("insert into sessions (token, username, created) values (@token, @username, @now)", new { token, username = call.User, now = DateTime.Now });
			}
			var profiles = Profiles(call.Store, call.User);
			var profile = string.IsNullOrEmpty(ui?.Profile) && profiles.Count == 1 ? profiles[0] : ui?.Profile;
			if (!profiles.Contains(profile))
				throw new Failure("The user has no profile " + profile, Sessions.NotValid);
			call.Store.Execute("update sessions set profile = @profile where token = @token", new { profile, token });
			return LoginInfo(call.Store, call.User, profile, token);
		}

		/// <summary>
		/// Opens a session of another user for the session's user, who must hold the grant
		/// ADM.SWITCHUSER (username, profile): the other user's login data with the profile named or
		/// the user's only one.
		/// </summary>
		[Command("switchUser")]
		private static object SwitchUser(Call call)
		{
			// The right is the session's profile's, or, in a session that a switch opened (the
			// client switches again once the user has chosen a profile), the switching user's.
			if (call.Store.Scalar("select 1 from sessions s where s.token = @token and (exists (select 1 from profile_grants where profile = s.profile and grant_name = 'ADM.SWITCHUSER')"
				+ " or exists (select 1 from user_profiles p join profile_grants g on g.profile = p.profile where p.username = s.switched_by and g.grant_name = 'ADM.SWITCHUSER'))", new { token = call.Token }) == null)
				throw new Failure("Access denied", Sessions.NotValid);
			var username = call.Store.Scalar("select username from users where username = @name", new { name = call.Param<string>(0)?.Trim() }) as string;
			if (username == null)
				throw new Failure("Access denied", Sessions.NotValid);
			var profiles = Profiles(call.Store, username);
			var profile = call.Param<string>(1);
			if (string.IsNullOrEmpty(profile))
				profile = profiles.Count == 1 ? profiles[0] : null;
			else if (!profiles.Contains(profile))
				throw new Failure("The user has no profile " + profile, Sessions.NotValid);
			var token = Guid.NewGuid().ToString("N");
			call.Store.Execute("insert into sessions (token, username, profile, created, switched_by) values (@token, @username, @profile, @now, @by)",
				new { token, username, profile, now = DateTime.Now, by = call.Store.Scalar("select coalesce(switched_by, username) from sessions where token = @token", new { token = call.Token }) });
			return LoginInfo(call.Store, username, profile, token);
		}

		/// <summary>
		/// Replaces the session user's password (old, new); the new one must meet the policy that
		/// the list of values states (USER_MANAGEMENT, PW_MANAGEMENT: at least 6 characters, one of
		/// them a digit), the old one must be right.
		/// </summary>
		[Command("changePassword")]
		private static object ChangePassword(Call call)
		{
			var old = call.Param<string>(0);
			var password = call.Param<string>(1);
			if (password == null || password.Length < 6 || !password.Any(char.IsDigit))
				throw new Failure((string)call.Store.Scalar("select e.text from lov_entries e join lov_groups g on g.id = e.group_id where g.mastertype = @master and g.grouptype = @group order by e.showsequence limit 1",
					new { master = "USER_MANAGEMENT", group = "PW_MANAGEMENT" }), ErrorValidation);
			var changed = call.Store.Execute("update users set password = @password, force_password_change = 0 where username = @username and password = @old",
				new { password, username = call.User, old });
			if (changed == 0)
				throw new Failure("The current password is not correct", ErrorValidation);
			return null;
		}

		/// <summary>The client logs out (resource, application and device info): its session ends.</summary>
		[Command("notifyLogout")]
		private static object NotifyLogout(Call call)
		{
			call.Store.Execute("update sessions set logged_out = @now where token = @token", new { now = DateTime.Now, token = call.Token });
			return null;
		}

		/// <summary>The client cleared its local data as the user's clear-cache request asked.</summary>
		[Command("setCacheCleared")]
		private static object SetCacheCleared(Call call)
		{
			call.Store.Execute("update users set clear_cache_request = 0 where username = @username", new { username = call.User });
			call.Store.Execute("insert into cache_clears (username, received) values (@username, @now)", new { username = call.User, now = DateTime.Now });
			return null;
		}

		/// <summary>The program restarted with a stored session (application and device info).</summary>
		[Command("motRestarted")]
		private static object MotRestarted(Call call)
		{
			var app = call.Param<MApplicationInfo>(0);
			call.Store.Execute("insert into restarts (username, app_type, app_version, received) values (@username, @type, @version, @now)",
				new { username = call.User, type = app?.ApplicationType, version = app?.ApplicationVersion, now = DateTime.Now });
			return null;
		}

		/// <summary>The push endpoint of the device (endpoint, expiry, application type and subtype).</summary>
		[Command("updateEndpoint")]
		private static object UpdateEndpoint(Call call)
		{
			call.Store.Execute("insert into endpoints (username, endpoint, expires, app_type, app_sub_type, received) values (@username, @endpoint, @expires, @type, @subType, @now)",
				new { username = call.User, endpoint = call.Param<string>(0), expires = call[1], type = call[2], subType = call[3], now = DateTime.Now });
			return null;
		}

		/// <summary>The log of a start that failed (an MMonoMOTError).</summary>
		[Command("storeStartupLog")]
		private static object StoreStartupLog(Call call)
		{
			var error = call.Param<MMonoMOTError>(0);
			call.Store.Execute("insert into startup_logs (username, log, received) values (@username, @log, @now)",
				new { username = call.User, log = error?.Message + "\n" + error?.StackTrace + "\n" + error?.Log, now = DateTime.Now });
			return null;
		}

		/// <summary>The program's metrics (a list of MMetric).</summary>
		[Command("logTelemetry")]
		private static object LogTelemetry(Call call)
		{
			foreach (var metric in ((System.Collections.IEnumerable)call[0] ?? new object[0]).OfType<MMetric>())
				call.Store.Execute("insert into telemetry (username, telemetry, received) values (@username, @text, @now)",
					new { username = call.User, text = metric.MetricId + " " + metric.Key + " " + metric.Text + " " + metric.Val, now = DateTime.Now });
			return null;
		}

		/// <summary>
		/// A log file of the program (its bytes). Sent from the login screen's settings with the user
		/// name and password that the screen holds, or from the configuration menu in the session.
		/// </summary>
		[Command("storeResourceLogFile", Session = false)]
		private static object StoreResourceLogFile(Call call)
		{
			var ui = call.Message.Ui;
			var username = Sessions.Find(call.Store, ui?.SessionToken)?["username"] as string
				?? call.Store.Scalar("select username from users where username = @name and password = @password", new { name = ui?.Username?.Trim(), password = ui?.Password }) as string;
			if (username == null)
				throw new Failure("Access denied", Sessions.NotValid);
			call.Store.Execute("insert into log_files (username, name, content, received) values (@username, @name, @content, @now)",
				new { username, name = "log-" + call.Message.Guid, content = call.Param<byte[]>(0), now = DateTime.Now });
			return null;
		}

		/// <summary>
		/// The user goes offline with the tasks named (their ids): the switch is done at once and
		/// its process id answered; QrOfflineStatus shows it.
		/// </summary>
		[Command("goOffline")]
		private static object GoOffline(Call call)
		{
			call.Store.Execute("delete from offline_tasks where username = @username", new { username = call.User });
			foreach (var id in ((System.Collections.IEnumerable)call[0] ?? new object[0]).OfType<object>().Select(Convert.ToInt64).Distinct())
				call.Store.Execute("insert into offline_tasks (username, task_id) values (@username, @id)", new { username = call.User, id });
			return Switch(call, true, "Offline");
		}

		/// <summary>
		/// The user comes back online with the tasks processed offline (MOfflineTaskInfo) and the
		/// work activities of the time offline.
		/// </summary>
		[Command("goOnline")]
		private static object GoOnline(Call call)
		{
			foreach (var info in ((System.Collections.IEnumerable)call[0] ?? new object[0]).OfType<MOfflineTaskInfo>())
				call.Store.Execute("insert into offline_returns (username, task_id, reports, received) values (@username, @task, @reports, @now)",
					new { username = call.User, task = info.TaskId, reports = info.Reports?.Count ?? 0, now = DateTime.Now });
			call.Store.Execute("delete from offline_tasks where username = @username", new { username = call.User });
			return Switch(call, false, "Online");
		}

		private static int Switch(Call call, bool offline, string text)
		{
			call.Store.Execute("insert into offline_processes (username, offline, state, pct, status_text, created) values (@username, @offline, 2, 100, @text, @now)",
				new { username = call.User, offline, text, now = DateTime.Now });
			return (int)(long)call.Store.Scalar("select max(id) from offline_processes where username = @username", new { username = call.User });
		}

		public static List<string> Profiles(Store store, string username)
		{
			return store.Rows("select profile from user_profiles where username = @username order by position", new { username })
				.Select(r => (string)r["profile"]).ToList();
		}

		public static MLoginInfo LoginInfo(Store store, string username, string profile, string token)
		{
			var user = store.Rows("select * from users where username = @username", new { username }).Single();
			return new MLoginInfo
			{
				SessionToken = token,
				Language = (string)user["language"],
				Countrycode = (string)user["country"],
				WorkingCountry = (string)user["working_country"],
				Grants = store.Rows("select grant_name || '_' || rights as g from profile_grants where profile = @profile", new { profile }).Select(r => (string)r["g"]).ToList(),
				Parameters = store.Rows("select param_type || param_name as key, value from parameters").Select(r => new MParameter { Key = (string)r["key"], Value = (string)r["value"] }).ToList(),
				NewPasswordRequired = (long)user["force_password_change"] != 0,
				User = new MUser
				{
					Username = username,
					UserId = (int)(long)user["user_id"],
					FirstName = (string)user["first_name"],
					LastName = (string)user["last_name"],
					PersonalNumber = (string)user["personal_number"],
					Company = (string)user["company"],
					ClearCacheRequest = (long)user["clear_cache_request"] != 0,
					Resource = new MResource
					{
						Id = (int)(long)user["resource_id"],
						UserName = username,
						FirstName = (string)user["first_name"],
						LastName = (string)user["last_name"],
						LastUsedBarcode = (string)user["last_used_barcode"]
					}
				}
			};
		}
	}
}
