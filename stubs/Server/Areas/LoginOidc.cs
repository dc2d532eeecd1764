// Stand-in for the company's server (not part of the sources): the corporate login of the login area
// (OpenID Connect), under the server address as the programs' OidcContext calls it, over the tables
// oidc_provider and oidc_logins of login.sql. The server is the identity provider's client (the
// provider: stubs/IdentityProvider):
//   GET .../MOT/oidc?hash=&r=           the program's browser: the server keeps the hash of the
//                                       program's secret and its address r, and sends the browser
//                                       on to the provider's sign-in (authorization code flow)
//   GET .../MOT/oidc/callback?code=&state=
//                                       the provider's answer: the code is exchanged at its token
//                                       endpoint, the id token checked (RS256 with the provider's
//                                       keys, issuer, audience, nonce, expiry); the user it names
//                                       gets a session with the first of the user's profiles, and
//                                       the browser goes back to the program's address
//   GET .../MOT/oidc/session?code=      the program, with its secret (hex) whose SHA-256 hash it
//                                       sent first: the user, profile and session token, once
//                                       (OidcLoginResponse as JSON); an unknown secret gets 401
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
	public static class LoginOidc
	{
		public static void Handle(Server server, HttpListenerRequest request, HttpListenerResponse response, string path)
		{
			if (request.HttpMethod != "GET")
				Page(server, response, 405, "Not allowed");
			else if (path.EndsWith("/MOT/oidc"))
				Start(server, request, response);
			else if (path.EndsWith("/MOT/oidc/callback"))
				Callback(server, request, response);
			else if (path.EndsWith("/MOT/oidc/session"))
				Session(server, request, response);
			else
				Page(server, response, 404, "Unknown address " + path);
		}

		private static void Start(Server server, HttpListenerRequest request, HttpListenerResponse response)
		{
			string hash = request.QueryString["hash"], back = request.QueryString["r"];
			if (string.IsNullOrEmpty(hash) || string.IsNullOrEmpty(back))
			{
				Page(server, response, 400, "A corporate login needs the hash and the program's address");
				return;
			}
			var provider = Provider(server.Store);
			string state = Guid.NewGuid().ToString("N"), nonce = Guid.NewGuid().ToString("N");
			server.Store.Execute("insert or replace into oidc_logins (hash, return_uri, state, nonce, created) values (@hash, @back, @state, @nonce, @now)",
				new { hash = hash.ToUpperInvariant(), back, state, nonce, now = DateTime.Now });
			var endpoint = (string)Discovery(provider)["authorization_endpoint"];
			server.Write("oidc sign-in at " + provider["issuer"]);
			Redirect(response, endpoint + "?response_type=code&scope=openid&client_id=" + Uri.EscapeDataString((string)provider["client_id"])
				+ "&redirect_uri=" + Uri.EscapeDataString(CallbackAddress(request)) + "&state=" + state + "&nonce=" + nonce);
		}

		private static void Callback(Server server, HttpListenerRequest request, HttpListenerResponse response)
		{
			var login = server.Store.Rows("select hash, return_uri, nonce from oidc_logins where state = @state and token is null", new { state = request.QueryString["state"] }).FirstOrDefault();
			if (login == null || string.IsNullOrEmpty(request.QueryString["code"]))
			{
				Page(server, response, 400, "No corporate login waits for this answer");
				return;
			}
			var provider = Provider(server.Store);
			var discovery = Discovery(provider);
			JObject tokens;
			using (var client = new HttpClient())
			{
				var answer = client.PostAsync((string)discovery["token_endpoint"], new FormUrlEncodedContent(new Dictionary<string, string>
				{
					["grant_type"] = "authorization_code",
					["code"] = request.QueryString["code"],
					["redirect_uri"] = CallbackAddress(request),
					["client_id"] = (string)provider["client_id"],
					["client_secret"] = (string)provider["client_secret"]
				})).Result;
				var text = answer.Content.ReadAsStringAsync().Result;
				if (!answer.IsSuccessStatusCode)
				{
					Page(server, response, 403, "The identity provider refused the code: " + text);
					return;
				}
				tokens = JObject.Parse(text);
			}
			var claims = IdToken((string)tokens["id_token"], discovery, provider, (string)login["nonce"]);
			var username = claims == null ? null
				: server.Store.Scalar("select username from users where username = @name", new { name = (string)claims["preferred_username"] }) as string;
			var profile = username == null ? null : Login.Profiles(server.Store, username).FirstOrDefault();
			if (profile == null)
			{
				Page(server, response, 403, "Access denied");
				return;
			}
			var token = Guid.NewGuid().ToString("N");
			server.Store.Execute("insert into sessions (token, username, profile, created) values (@token, @username, @profile, @now)", new { token, username, profile, now = DateTime.Now });
			server.Store.Execute("update oidc_logins set token = @token, username = @username, profile = @profile where hash = @hash", new { token, username, profile, hash = login["hash"] });
			server.Write("oidc signed in " + username);
			Redirect(response, (string)login["return_uri"]);
		}

		private static void Session(Server server, HttpListenerRequest request, HttpListenerResponse response)
		{
			string hash;
			try
			{
				var secret = request.QueryString["code"] ?? "";
				var bytes = Enumerable.Range(0, secret.Length / 2).Select(i => Convert.ToByte(secret.Substring(i * 2, 2), 16)).ToArray();
				using (var sha = SHA256.Create())
					hash = BitConverter.ToString(sha.ComputeHash(bytes)).Replace("-", "");
			}
			catch (FormatException)
			{
				hash = null;
			}
			var login = server.Store.Rows("select username, profile, token from oidc_logins where hash = @hash and token is not null and fetched is null", new { hash }).FirstOrDefault();
			if (login == null)
			{
				Page(server, response, 401, "No corporate login for this code");
				return;
			}
			server.Store.Execute("update oidc_logins set fetched = @now where hash = @hash", new { now = DateTime.Now, hash });
			server.Write("oidc session " + login["username"]);
			Server.Reply(response, 200, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { UserName = login["username"], Profile = login["profile"], Token = login["token"] })));
		}

		/// <summary>The claims of the provider's id token, where its signature, issuer, audience, nonce and expiry hold; else null.</summary>
		private static JObject IdToken(string idToken, JObject discovery, Dictionary<string, object> provider, string nonce)
		{
			var parts = (idToken ?? "").Split('.');
			if (parts.Length != 3)
				return null;
			var header = JObject.Parse(Encoding.UTF8.GetString(Base64Url(parts[0])));
			if ((string)header["alg"] != "RS256")
				return null;
			JObject keys;
			using (var client = new HttpClient())
				keys = JObject.Parse(client.GetStringAsync((string)discovery["jwks_uri"]).Result);
			var key = keys["keys"].FirstOrDefault(k => (string)k["kid"] == (string)header["kid"]);
			if (key == null)
				return null;
			using (var rsa = new RSACryptoServiceProvider())
			{
				rsa.ImportParameters(new RSAParameters { Modulus = Base64Url((string)key["n"]), Exponent = Base64Url((string)key["e"]) });
				if (!rsa.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), Base64Url(parts[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
					return null;
			}
			var claims = JObject.Parse(Encoding.UTF8.GetString(Base64Url(parts[1])));
			var now = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			if ((string)claims["iss"] != (string)provider["issuer"] || (string)claims["aud"] != (string)provider["client_id"]
				|| (string)claims["nonce"] != nonce || (double?)claims["exp"] < now)
				return null;
			return claims;
		}

		private static Dictionary<string, object> Provider(Store store)
		{
			return store.Rows("select issuer, client_id, client_secret from oidc_provider").Single();
		}

		private static JObject Discovery(Dictionary<string, object> provider)
		{
			using (var client = new HttpClient())
				return JObject.Parse(client.GetStringAsync(((string)provider["issuer"]).TrimEnd('/') + "/.well-known/openid-configuration").Result);
		}

		/// <summary>The server's own address of the provider's answer, beside the address that the program called.</summary>
		private static string CallbackAddress(HttpListenerRequest request)
		{
			var path = request.Url.GetLeftPart(UriPartial.Path).TrimEnd('/');
			return path.Substring(0, path.LastIndexOf("/MOT/oidc", StringComparison.Ordinal)) + "/MOT/oidc/callback";
		}

		private static byte[] Base64Url(string text)
		{
			var base64 = text.Replace('-', '+').Replace('_', '/');
			return Convert.FromBase64String(base64 + new string('=', (4 - base64.Length % 4) % 4));
		}

		private static void Redirect(HttpListenerResponse response, string location)
		{
			response.StatusCode = 302;
			response.RedirectLocation = location;
			response.ContentLength64 = 0;
			response.Close();
		}

		private static void Page(Server server, HttpListenerResponse response, int status, string message)
		{
			server.Write("oidc -> " + status + " " + message);
			Server.Reply(response, status, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<html><body><p>" + WebUtility.HtmlEncode(message) + "</p></body></html>"));
		}
	}
}
