// Stand-in for the company's server (not part of the sources): the login area's commands, over the
// tables of login.sql. A session is a row of the table sessions, made by getProfilesAndCreateSession.
using System;
using System.Collections.Generic;
using System.Linq;
using EvviRel.AppBase.Utilities;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Sync;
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

		/// <summary>The version that the application type must run (appType, [subType,] version); null where the store names none.</summary>
		[Command("verifyMotVersion", Session = false)]
		private static object VerifyMotVersion(Call call)
		{
			var row = call.Store.Rows("select version, download_url from application_versions where app_type = @type", new { type = call.Param<int>(0) }).FirstOrDefault();
			if (row == null)
				return null;
			return new MApplicationVersionSyncResult { MotVersion = (string)row["version"], MotDownloadUrl = (string)row["download_url"], MandatoryUpdate = true };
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
		/// the user's data, language, grants and parameters.
		/// </summary>
		[Command("doLogin")]
		private static object DoLogin(Call call)
		{
			var profiles = Profiles(call.Store, call.User);
			var profile = string.IsNullOrEmpty(call.Message.Ui.Profile) && profiles.Count == 1 ? profiles[0] : call.Message.Ui.Profile;
			if (!profiles.Contains(profile))
				throw new Failure("The user has no profile " + profile, Sessions.NotValid);
			call.Store.Execute("update sessions set profile = @profile where token = @token", new { profile, token = call.Token });
			return LoginInfo(call.Store, call.User, profile, call.Token);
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
				Parameters = store.Rows("select key, value from parameters").Select(r => new MParameter { Key = (string)r["key"], Value = (string)r["value"] }).ToList(),
				User = new MUser
				{
					Username = username,
					UserId = (int)(long)user["user_id"],
					FirstName = (string)user["first_name"],
					LastName = (string)user["last_name"],
					PersonalNumber = (string)user["personal_number"],
					Company = (string)user["company"]
				}
			};
		}
	}
}
