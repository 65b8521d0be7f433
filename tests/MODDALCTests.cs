/*
 * These tests run MODDALC's calls against a live database and then start the example host as a
 * separate process to check the page it prints. Each test inserts rows keyed by its own random
 * lookfor, so rows left by other runs don't clash, and finds them again through Rules.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace URLRewriter.Tests
{
	/// <summary>
	/// MODDALC's calls and the example site, against the SQL Server stand-in on this machine.
	/// </summary>
	public class MODDALCTests
	{
		MODDALC dal = new MODDALC("Server=127.0.0.1;User ID=sa;Password=sa");
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own lookfor.
		/// </summary>
		string lookfor = "~/" + Guid.NewGuid().ToString("N");

		DataRow[] Rules(string column, string value)
		{
			// The "N" GUID format has only hex digits, so quoting it inside the filter expression
			// stays valid.
			return dal.GetAllSettings().Tables[0].Select(column + " = '" + value + "'");
		}

		[Fact]
		public void InsertedRuleIsListed()
		{
			Assert.NotNull(dal.InsertURL(lookfor, "~/a.aspx", true, DateTime.Now));
			Assert.Equal("~/a.aspx", Rules("lookfor", lookfor)[0]["sendto"]);
		}

		[Fact]
		public void GetOneURLReturnsThatRule()
		{
			dal.InsertURL(lookfor, "~/a.aspx", true, DateTime.Now);
			DataRowCollection one = dal.GetOneURL((int)Rules("lookfor", lookfor)[0]["modid"]).Tables[0].Rows;
			Assert.Equal(1, one.Count);
			Assert.Equal(lookfor, one[0]["lookfor"]);
		}

		[Fact]
		public void UpdateURLChangesTheRule()
		{
			dal.InsertURL(lookfor, "~/a.aspx", true, DateTime.Now);
			int modid = (int)Rules("lookfor", lookfor)[0]["modid"];
			DateTime created = new DateTime(2020, 1, 2, 3, 4, 5);
			Assert.NotNull(dal.UpdateURL(modid, lookfor, "~/b.aspx", false, created));
			DataRow rule = dal.GetOneURL(modid).Tables[0].Rows[0];
			// The expected array fixes the column order: modid, lookfor, sendto, enabled, created.
			Assert.Equal(new object[] { modid, lookfor, "~/b.aspx", false, created }, rule.ItemArray);
		}

		[Fact]
		public void InsertWithoutLookforReturnsNullAndAddsNoRow()
		{
			// The lookfor is null here, so the test finds its row by sendto.
			Assert.Null(dal.InsertURL(null, lookfor, true, DateTime.Now));
			Assert.Empty(Rules("sendto", lookfor));
		}

		[Fact]
		public void ExampleListsEnabledRulesOnly()
		{
			dal.InsertURL(lookfor + "/off", "~/off.aspx", false, DateTime.Now);
			// The example's output sits four directories above the test output directory.
			ProcessStartInfo host = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
				"../../../../example/bin/Host.exe") + " \"lookfor=" + lookfor + "/on&sendto=~/on.aspx\"");
			host.UseShellExecute = false;
			host.RedirectStandardOutput = true;
			string page = Process.Start(host).StandardOutput.ReadToEnd();
			Assert.Contains(lookfor + "/on -> ~/on.aspx\n", page);
			Assert.DoesNotContain(lookfor + "/off", page);
		}
	}
}
