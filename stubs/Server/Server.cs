// Stand-in for the company's server (not part of the sources). One HTTP address, as the programs'
// CommunicationTransport and HttpFileDownloader call it: RPC commands are POSTed to the address
// (pub/comm) as gzip'd evvirel0 beans and answered with an MCommunicationResult; named queries are
// POSTed to pub/querySQL beside it (Queries); files are fetched with GET under the address. The
// commands are the [Command] methods of Areas/*.cs, the synchronize keys their [Sync] methods.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using EvviRel.AppBase.Serialization;
using EvviRel.AppBase.Xml;
using MOT.Communication.Datatypes;
using MOT.Communication.Datatypes.Sync;
using MOT.Communication.Datatypes.Sync.Request;

namespace Server
{
	/// <summary>An RPC command of the server: a static method taking a Call and returning the answer's value.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class CommandAttribute : Attribute
	{
		public CommandAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }

		/// <summary>False for the commands that a client sends before it has a session.</summary>
		public bool Session { get; set; } = true;
	}

	/// <summary>A key of the synchronize command: a static method taking a Call and the key's MSyncRequest, returning its MSyncResult.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class SyncAttribute : Attribute
	{
		public SyncAttribute(string key)
		{
			Key = key;
		}

		public string Key { get; }
	}

	/// <summary>A command's refusal: the client gets Status -1 with the message and the server code.</summary>
	public sealed class Failure : Exception
	{
		public Failure(string message, int code = 0) : base(message)
		{
			Code = code;
		}

		public int Code { get; }
	}

	/// <summary>One RPC call: its message, the session's user and profile, the store.</summary>
	public sealed class Call
	{
		public Server Server;
		public Store Store;
		public MRpcMessage Message;
		public string User;
		public string Profile;
		public string Token;

		public object this[int index] => Message.ParamList != null && index < Message.ParamList.Count ? Message.ParamList[index] : null;

		public T Param<T>(int index)
		{
			var value = this[index];
			return value == null ? default(T) : value is T typed ? typed : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
		}
	}

	public sealed class Server : IDisposable
	{
		public const int ResultOk = 0;
		public const int ResultFailed = -1;

		private static readonly Dictionary<string, Tuple<MethodInfo, CommandAttribute>> Commands = typeof(Server).Assembly.GetTypes()
			.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.SelectMany(m => m.GetCustomAttributes<CommandAttribute>().Select(a => Tuple.Create(m, a)))
			.ToDictionary(c => c.Item2.Name);

		private static readonly Dictionary<string, MethodInfo> SyncKeys = typeof(Server).Assembly.GetTypes()
			.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.SelectMany(m => m.GetCustomAttributes<SyncAttribute>().Select(a => Tuple.Create(m, a)))
			.ToDictionary(s => s.Item2.Key, s => s.Item1);

		private readonly HttpListener listener;

		public Store Store { get; } = new Store();

		/// <summary>The RPC address, e.g. http://127.0.0.1:8080/pub/comm.</summary>
		public string Address { get; }

		/// <summary>
		/// The certificate of an https address (the programs' corporate login asks for one): a
		/// self-signed placeholder for 127.0.0.1 (Certificates/server.pfx), which a client trusts
		/// where its trust store holds it.
		/// </summary>
		public X509Certificate2 Certificate { get; }

		/// <summary>Files that answers name (a database of a sync ...), fetched by GET .../Get{name}.</summary>
		public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();

		/// <summary>One line a request.</summary>
		public TextWriter Log { get; set; } = Console.Out;

		static Server()
		{
			JavaBeanMapping.AddAssembly(typeof(MRpcMessage).Assembly);
			JavaBeanMapping.AddAssembly(typeof(EvveTra.EvveTraApplication).Assembly);
			JavaBeanMapping.AddAssembly(typeof(LordaTia.LordaTiaApplication).Assembly);
		}

		public Server(string address)
		{
			Address = address.TrimEnd('/');
			var uri = new Uri(Address);
			if (uri.Scheme == Uri.UriSchemeHttps)
			{
				using (var stream = typeof(Server).Assembly.GetManifestResourceStream("server.pfx"))
				using (var copy = new MemoryStream())
				{
					stream.CopyTo(copy);
					Certificate = new X509Certificate2(copy.ToArray(), "stand-in");
				}
				// Mono's listener takes the certificate of its https addresses this way (Mono.Security's public factory).
				listener = (HttpListener)Type.GetType("Mono.Security.Interface.MonoTlsProviderFactory, Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756", true)
					.GetMethod("CreateHttpListener").Invoke(null, new object[] { Certificate, null, null });
			}
			else
				listener = new HttpListener();
			listener.Prefixes.Add(uri.Scheme + "://" + uri.Authority + "/");
		}

		public void Start()
		{
			listener.Start();
			new Thread(Listen) { IsBackground = true, Name = "Server" }.Start();
		}

		public void Dispose()
		{
			listener.Close();
			Store.Dispose();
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
				// One request after the other, in the order they arrive: a query sent after a command
				// is answered with what the command stored.
				Handle(context);
			}
		}

		private void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			try
			{
				var path = request.Url.AbsolutePath.TrimEnd('/');
				if (request.HttpMethod == "POST" && path.EndsWith("pub/comm"))
					Reply(response, 200, "application/octet-stream", Rpc(request));
				else if (request.HttpMethod == "POST" && path.EndsWith("pub/querySQL"))
				{
					string xml;
					using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
						xml = reader.ReadToEnd();
					var answer = Queries.Answer(Store, xml);
					Write("query " + QueryName(xml) + (answer == null ? " -> 401" : ""));
					Reply(response, answer == null ? 401 : 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(answer ?? "Session not valid"));
				}
				else if (path.Contains("/MOT/oidc"))
					LoginOidc.Handle(this, request, response, path);
				else if (path.EndsWith("pub/queryStream/tmpAttachment") || path.EndsWith("pub/queryStream"))
					QueryStream(request, response, path.EndsWith("tmpAttachment"));
				else if (request.HttpMethod == "GET" && path.Contains("/Get") && Files.TryGetValue(path.Substring(path.LastIndexOf("/Get") + 4), out var file))
				{
					Write("file " + path.Substring(path.LastIndexOf("/Get") + 4));
					Reply(response, 200, "application/octet-stream", file);
				}
				else
				{
					Write("unknown " + request.HttpMethod + " " + path);
					Reply(response, 404, "text/plain", Encoding.UTF8.GetBytes("Unknown address " + path));
				}
			}
			catch (Exception e)
			{
				Write("error " + e);
				try
				{
					Reply(response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// The client query streams (pub/queryStream, table query_streams): a POST to
		/// .../tmpAttachment?clientId=&amp;name=&amp;ext= keeps the body of a temporary attachment under
		/// the hid "tmp:" + its client id; a GET ?id=&amp;cid=&amp;hid= answers the body of that hid.
		/// Both need the session of the header session_token ("token " + base64(user::profile::token)).
		/// </summary>
		private void QueryStream(HttpListenerRequest request, HttpListenerResponse response, bool upload)
		{
			var header = request.Headers["session_token"] ?? "";
			string token = null;
			try
			{
				var parts = Encoding.UTF8.GetString(Convert.FromBase64String(header.StartsWith("token ") ? header.Substring(6) : header)).Split(new[] { "::" }, StringSplitOptions.None);
				token = parts.Length == 3 ? parts[2] : null;
			}
			catch (FormatException)
			{
			}
			var session = Sessions.Find(Store, token);
			if (session == null)
			{
				Write("stream -> 401");
				Reply(response, 401, "text/plain", Encoding.UTF8.GetBytes("Session not valid"));
				return;
			}
			if (upload && request.HttpMethod == "POST")
			{
				byte[] body;
				using (var memory = new MemoryStream())
				{
					request.InputStream.CopyTo(memory);
					body = memory.ToArray();
				}
				var clientId = request.QueryString["clientId"];
				Store.Execute("insert or replace into query_streams (hid, cid, id, username, name, body, received) values (@hid, 0, @id, @username, @name, @body, @now)",
					new { hid = "tmp:" + clientId, id = long.Parse(clientId), username = session["username"], name = request.QueryString["name"], body, now = DateTime.Now });
				Write("stream upload tmp:" + clientId + " " + body.Length + " bytes");
				Reply(response, 200, "text/plain", Encoding.UTF8.GetBytes("tmp:" + clientId));
				return;
			}
			var hid = request.QueryString["hid"];
			var stored = request.HttpMethod != "GET" ? null
				: Tasks.AttachmentBody(Store, request.QueryString) ?? Store.Scalar("select body from query_streams where hid = @hid", new { hid }) as byte[];
			Write("stream " + hid + (stored == null ? " -> 404" : ""));
			if (stored == null)
				Reply(response, 404, "text/plain", Encoding.UTF8.GetBytes("Unknown query stream " + hid));
			else
				Reply(response, 200, "application/octet-stream", stored);
		}

		private static string QueryName(string xml)
		{
			var start = xml.IndexOf("<query>");
			return start < 0 ? "?" : xml.Substring(start + 7, Math.Max(0, xml.IndexOf("</query>", start) - start - 7));
		}

		internal static void Reply(HttpListenerResponse response, int status, string type, byte[] body)
		{
			response.StatusCode = status;
			response.ContentType = type;
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
			response.Close();
		}

		internal void Write(string line)
		{
			lock (this)
				Log?.WriteLine("server: " + line);
		}

		private byte[] Rpc(HttpListenerRequest request)
		{
			Stream body = request.InputStream;
			if ((request.Headers["Content-Encoding"] ?? "").Contains("gzip"))
				body = new GZipStream(body, CompressionMode.Decompress);
			var message = (MRpcMessage)new BinaryDeserialization().Deserialize(body, "evvirel0");
			var result = Run(message);
			Write("rpc " + message.MethodName + " " + message.Ui?.Username + " -> " + (result.Status == ResultOk ? "ok" : result.ServerCode + " " + result.Value));
			using (var stream = new MemoryStream())
			{
				// Written as the data the client keeps (destination Db), not as the client's own
				// messages (Comm): the server sends what the client leaves out of its messages but
				// keeps, such as a workflow's links and tokens ([Transient(DBTransient = false)]).
				new BinarySerialization().Serialize(stream, result, "evvirel0", SerlializationDestination.Db);
				return stream.ToArray();
			}
		}

		/// <summary>Answers a message by its command; a command that needs a session refuses an unknown token with 2009.</summary>
		public MCommunicationResult Run(MRpcMessage message)
		{
			if (message.MethodName == null || !Commands.TryGetValue(message.MethodName, out var command))
				return new MCommunicationResult { Status = ResultFailed, Value = "Unknown command " + message.MethodName };
			var call = new Call { Server = this, Store = Store, Message = message, User = message.Ui?.Username, Profile = message.Ui?.Profile };
			if (command.Item2.Session)
			{
				var session = Sessions.Find(Store, message.Ui?.SessionToken);
				if (session == null)
					return new MCommunicationResult { Status = ResultFailed, ServerCode = Sessions.NotValid, Value = "Session not valid" };
				call.User = (string)session["username"];
				call.Profile = (string)session["profile"];
				call.Token = message.Ui.SessionToken;
			}
			try
			{
				return new MCommunicationResult { Status = ResultOk, Value = command.Item1.Invoke(null, new object[] { call }) };
			}
			catch (TargetInvocationException e) when (e.InnerException is Failure failure)
			{
				return new MCommunicationResult { Status = ResultFailed, ServerCode = failure.Code, Value = failure.Message };
			}
			catch (TargetInvocationException e)
			{
				Write("error " + e.InnerException);
				return new MCommunicationResult { Status = ResultFailed, Value = message.MethodName + ": " + e.InnerException.Message };
			}
		}

		/// <summary>The synchronize command: each request is answered by the method of its key; an unknown key gets an error result naming it.</summary>
		[Command("synchronize")]
		private static object Synchronize(Call call)
		{
			var results = new List<MSyncResult>();
			foreach (var request in ((System.Collections.IEnumerable)call[0]).Cast<MSyncRequest>())
			{
				MSyncResult result;
				if (!SyncKeys.TryGetValue(request.Key ?? "", out var method))
					result = new MSyncResult { ErrorMessage = "Unknown synchronize key " + request.Key };
				else
					try
					{
						result = (MSyncResult)method.Invoke(null, new object[] { call, request });
					}
					catch (TargetInvocationException e)
					{
						call.Server.Write("error " + e.InnerException);
						result = new MSyncResult { ErrorMessage = request.Key + ": " + e.InnerException.Message };
					}
				result.Key = request.Key;
				call.Server.Write("sync " + request.Key + (result.ErrorMessage == null ? "" : " -> " + result.ErrorMessage));
				results.Add(result);
			}
			return new MSyncronizationOverallResult { Result = results };
		}
	}
}
