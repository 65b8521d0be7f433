using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace URLRewriter
{
	/// <summary>
	/// The web server's part for the example: serves Default.aspx once, with the query string given
	/// on the command line, and writes the page to the console.
	/// </summary>
	public class Host : MarshalByRefObject
	{
		public void Process(string query)
		{
			HttpRuntime.ProcessRequest(new SimpleWorkerRequest("Default.aspx", query, Console.Out));
		}

		public static void Main(string[] args)
		{
			string site = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Host).Assembly.Location));
			((Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site)).Process(args.Length > 0 ? args[0] : "");
		}
	}
}
