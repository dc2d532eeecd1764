// Stand-in for the corporate identity provider: the OpenID Connect sign-in service of the customer's
// company, which can't be had here. The company's server (stubs/Server, LoginOidc.cs) is its client
// and sends the browser of the programs' corporate login (L2) to it; the programs' "Change Password"
// of the corporate login (L3) opens its password page. One HTTP address, the issuer:
//   GET  /.well-known/openid-configuration  the provider's endpoints
//   GET  /authorize                         the sign-in page (authorization code flow)
//   POST /authorize                         checks the account and sends the browser back to the
//                                           client's redirect_uri with a code and the state
//   POST /token                             the code for the tokens: an id token signed with the
//                                           provider's RSA key (RS256), naming the account
//                                           (preferred_username) and carrying the client's nonce
//   GET  /jwks                              the key that checks the id tokens
//   GET  /password, POST /password          the page that changes an account's password
// Its accounts and clients are given at its start; they live as long as it runs.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;

namespace IdentityProvider
{
	public sealed class IdentityProvider : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly RSACryptoServiceProvider key = new RSACryptoServiceProvider(2048);
		private readonly Dictionary<string, Grant> codes = new Dictionary<string, Grant>();

		/// <summary>A code given to a client: whom it names, for which client, address and nonce.</summary>
		private sealed class Grant
		{
			public string Username, ClientId, RedirectUri, Nonce;
			public DateTime Expires;
		}

		/// <param name="address">The issuer, e.g. http://127.0.0.1:8081/.</param>
		/// <param name="accounts">The accounts: user name and password.</param>
		/// <param name="clients">The clients: client id and secret.</param>
		public IdentityProvider(string address, IDictionary<string, string> accounts, IDictionary<string, string> clients)
		{
			Issuer = address.TrimEnd('/');
			Accounts = new Dictionary<string, string>(accounts);
			Clients = new Dictionary<string, string>(clients);
			listener.Prefixes.Add(Issuer + "/");
		}

		public string Issuer { get; }

		public Dictionary<string, string> Accounts { get; }

		public Dictionary<string, string> Clients { get; }

		/// <summary>One line a request.</summary>
		public TextWriter Log { get; set; } = Console.Out;

		public void Start()
		{
			listener.Start();
			new Thread(Listen) { IsBackground = true, Name = "IdentityProvider" }.Start();
		}

		public void Dispose()
		{
			listener.Close();
			key.Dispose();
		}

		private void Listen()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		private void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			try
			{
				var path = request.Url.AbsolutePath.TrimEnd('/');
				var form = request.HttpMethod == "POST" ? Form(request) : request.QueryString;
				Write(request.HttpMethod + " " + path);
				if (path == "/.well-known/openid-configuration")
					Json(response, 200, new
					{
						issuer = Issuer,
						authorization_endpoint = Issuer + "/authorize",
						token_endpoint = Issuer + "/token",
						jwks_uri = Issuer + "/jwks",
						response_types_supported = new[] { "code" },
						subject_types_supported = new[] { "public" },
						id_token_signing_alg_values_supported = new[] { "RS256" }
					});
				else if (path == "/authorize" && request.HttpMethod == "GET")
					SignInPage(response, form, null);
				else if (path == "/authorize" && request.HttpMethod == "POST")
					SignIn(response, form);
				else if (path == "/token" && request.HttpMethod == "POST")
					Token(request, response, form);
				else if (path == "/jwks")
				{
					var parameters = key.ExportParameters(false);
					Json(response, 200, new { keys = new[] { new { kty = "RSA", use = "sig", alg = "RS256", kid = "1", n = Base64Url(parameters.Modulus), e = Base64Url(parameters.Exponent) } } });
				}
				else if (path == "/password" && request.HttpMethod == "GET")
					PasswordPage(response, null);
				else if (path == "/password" && request.HttpMethod == "POST")
					ChangePassword(response, form);
				else
					Reply(response, 404, "text/plain", "Unknown address " + path);
			}
			catch (Exception e)
			{
				Write("error " + e);
				try
				{
					Reply(response, 500, "text/plain", e.Message);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>The sign-in page: the account's name and password, and the client's request in hidden fields.</summary>
		private void SignInPage(HttpListenerResponse response, NameValueCollection query, string error)
		{
			if (query["response_type"] != "code" || !Clients.ContainsKey(query["client_id"] ?? "") || string.IsNullOrEmpty(query["redirect_uri"]))
			{
				Reply(response, 400, "text/plain", "Not a code request of a known client");
				return;
			}
			var hidden = string.Concat(new[] { "response_type", "client_id", "redirect_uri", "scope", "state", "nonce" }
				.Select(n => "<input type=\"hidden\" name=\"" + n + "\" value=\"" + HttpUtility.HtmlAttributeEncode(query[n] ?? "") + "\">"));
			Reply(response, error == null ? 200 : 401, "text/html; charset=utf-8", "<html><body><h1>Sign in</h1>"
				+ (error == null ? "" : "<p class=\"error\">" + HttpUtility.HtmlEncode(error) + "</p>")
				+ "<form method=\"post\" action=\"/authorize\">" + hidden
				+ "<input name=\"username\"><input name=\"password\" type=\"password\"><button type=\"submit\">Sign in</button></form></body></html>");
		}

		private void SignIn(HttpListenerResponse response, NameValueCollection form)
		{
			var username = form["username"] ?? "";
			if (!Accounts.TryGetValue(username, out var password) || password != form["password"])
			{
				SignInPage(response, form, "Wrong user name or password");
				return;
			}
			if (!Clients.ContainsKey(form["client_id"] ?? ""))
			{
				Reply(response, 400, "text/plain", "Unknown client");
				return;
			}
			var code = Guid.NewGuid().ToString("N");
			lock (codes)
				codes[code] = new Grant { Username = username, ClientId = form["client_id"], RedirectUri = form["redirect_uri"], Nonce = form["nonce"], Expires = DateTime.UtcNow.AddMinutes(5) };
			var redirect = form["redirect_uri"];
			Redirect(response, redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + Uri.EscapeDataString(code) + "&state=" + Uri.EscapeDataString(form["state"] ?? ""));
		}

		/// <summary>A code for the tokens, once, by the client it was given to (its secret in the form or in basic authentication).</summary>
		private void Token(HttpListenerRequest request, HttpListenerResponse response, NameValueCollection form)
		{
			string clientId = form["client_id"], secret = form["client_secret"];
			var basic = request.Headers["Authorization"];
			if (basic != null && basic.StartsWith("Basic "))
			{
				var pair = Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6))).Split(new[] { ':' }, 2);
				clientId = Uri.UnescapeDataString(pair[0]);
				secret = pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : null;
			}
			if (clientId == null || !Clients.TryGetValue(clientId, out var known) || known != secret)
			{
				Json(response, 401, new { error = "invalid_client" });
				return;
			}
			Grant grant;
			lock (codes)
				if (codes.TryGetValue(form["code"] ?? "", out grant))
					codes.Remove(form["code"]);
			if (form["grant_type"] != "authorization_code" || grant == null || grant.ClientId != clientId || grant.RedirectUri != form["redirect_uri"] || grant.Expires < DateTime.UtcNow)
			{
				Json(response, 400, new { error = "invalid_grant" });
				return;
			}
			var now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			var idToken = Jwt(new Dictionary<string, object>
			{
				["iss"] = Issuer,
				["sub"] = grant.Username,
				["aud"] = clientId,
				["iat"] = now,
				["exp"] = now + 300,
				["nonce"] = grant.Nonce,
				["preferred_username"] = grant.Username
			});
			Json(response, 200, new { access_token = Guid.NewGuid().ToString("N"), token_type = "Bearer", expires_in = 300, id_token = idToken });
		}

		private string Jwt(Dictionary<string, object> claims)
		{
			var content = Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { alg = "RS256", typ = "JWT", kid = "1" })))
				+ "." + Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(claims)));
			return content + "." + Base64Url(key.SignData(Encoding.ASCII.GetBytes(content), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
		}

		/// <summary>The page that changes an account's password: its name, the current and the new password.</summary>
		private void PasswordPage(HttpListenerResponse response, string message)
		{
			Reply(response, 200, "text/html; charset=utf-8", "<html><body><h1>Change password</h1>"
				+ (message == null ? "" : "<p>" + HttpUtility.HtmlEncode(message) + "</p>")
				+ "<form method=\"post\" action=\"/password\"><input name=\"username\"><input name=\"password\" type=\"password\">"
				+ "<input name=\"new_password\" type=\"password\"><button type=\"submit\">Change password</button></form></body></html>");
		}

		private void ChangePassword(HttpListenerResponse response, NameValueCollection form)
		{
			var username = form["username"] ?? "";
			lock (Accounts)
			{
				if (!Accounts.TryGetValue(username, out var password) || password != form["password"] || string.IsNullOrEmpty(form["new_password"]))
				{
					PasswordPage(response, "Wrong user name or password");
					return;
				}
				Accounts[username] = form["new_password"];
			}
			PasswordPage(response, "The password is changed");
		}

		private static NameValueCollection Form(HttpListenerRequest request)
		{
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
				return HttpUtility.ParseQueryString(reader.ReadToEnd());
		}

		private static string Base64Url(byte[] bytes)
		{
			return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		private static void Redirect(HttpListenerResponse response, string location)
		{
			response.StatusCode = 302;
			response.RedirectLocation = location;
			response.ContentLength64 = 0;
			response.Close();
		}

		private static void Json(HttpListenerResponse response, int status, object value)
		{
			Reply(response, status, "application/json", JsonConvert.SerializeObject(value));
		}

		private static void Reply(HttpListenerResponse response, int status, string type, string text)
		{
			var body = Encoding.UTF8.GetBytes(text);
			response.StatusCode = status;
			response.ContentType = type;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		private void Write(string line)
		{
			lock (this)
				Log?.WriteLine("identity provider: " + line);
		}
	}
}
