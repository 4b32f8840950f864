// Stand-in for the game's server: an HTTP server on 127.0.0.1 (dotnet run --project stubs/GameServer -- PORT) that answers ServerController's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;

namespace GameServer
{
	/// <summary>
	/// Each call is a POST to /CallName with a JSON object body (the call's parameters and
	/// "auth_token"). A success is status 200 with a JSON object; a failure is a 4xx status with
	/// {"error_code": "409", "error_message": "NAME_TAKEN"}.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
			string prefix = "http://127.0.0.1:" + port + "/";

			HttpListener listener = Listen(prefix);
			Console.WriteLine("Game server listening on " + prefix);

			// One request at a time, so the records need no locking.
			Server server = new Server();
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				Answer(server, context);
			}
		}

		/// <summary>
		/// .NET's HttpListener throws from Start when a client connects while it starts, and leaves that try's socket
		/// open on the port: the socket is let go and the start is tried again.
		/// </summary>
		static HttpListener Listen(string prefix)
		{
			while (true)
			{
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add(prefix);
				try
				{
					listener.Start();
					return listener;
				}
				catch (ArgumentNullException)
				{
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}
			}
		}

		static void Answer(Server server, HttpListenerContext context)
		{
			string call = context.Request.Url.AbsolutePath.Trim('/');
			int status = 200;
			Dictionary<string, object> reply;
			try
			{
				string body;
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				Dictionary<string, object> request = MiniJSON2.Json.Deserialize(body) as Dictionary<string, object>;
				if (request == null)
				{
					request = new Dictionary<string, object>();
				}
				reply = server.Handle(call, request);
			}
			catch (ServerError e)
			{
				status = e.status;
				reply = new Dictionary<string, object>();
				reply["error_code"] = e.status.ToString();
				reply["error_message"] = e.Message;
			}
			catch (Exception e)
			{
				status = 400;
				reply = new Dictionary<string, object>();
				reply["error_code"] = "400";
				reply["error_message"] = e.Message;
			}
			Console.WriteLine(call + " -> " + status);

			byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize<object>(reply));
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.OutputStream.Close();
		}
	}

	/// <summary>
	/// A refused call: the HTTP status and the message the client gets as error code and message.
	/// </summary>
	public class ServerError : Exception
	{
		public readonly int status;

		public ServerError(int status, string message) : base(message)
		{
			this.status = status;
		}
	}
}
