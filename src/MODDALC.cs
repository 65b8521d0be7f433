/*
 * Reads and writes URL mapping rows in SQL Server through stored procedures and returns each
 * result as a DataSet. Every public method runs the same sequence: open a fresh connection, derive
 * the procedure's parameters from the server, set their values, fill a DataSet, then close. On an
 * exception during that work the method writes the error to the console and returns null.
 */
using System;
using System.Data;
using System.Data.SqlClient; 
namespace URLRewriter
{
	public class MODDALC
	{
		/// <summary>
		/// Each OpenDB call replaces this connection, and CloseDB disposes it, so no connection
		/// outlives a single public call.
		/// </summary>
		private SqlConnection mCon;
		private string msConnectionString;
		private void OpenDB()
		{
			mCon = new SqlConnection();
			mCon.ConnectionString = msConnectionString;
			mCon.Open();
		}

		/// <summary>
		/// Close the Database connection if it is open.
		/// </summary>
		private void CloseDB()
		{
			// Exceptions from Close or Dispose are swallowed, so both the success and error paths
			// can call this without further checks.
			try
			{	
				mCon.Close();
				mCon.Dispose();
			}
			catch {}
		}

		public MODDALC(string ConnectionString)
		{
			// A non-empty string is used as given; an empty string falls back to the MODURLDB app
			// setting.
			if (ConnectionString.Length > 0)
				msConnectionString = ConnectionString;
			else
				msConnectionString = System.Configuration.ConfigurationSettings.AppSettings["MODURLDB"].ToString();
		}

		public DataSet InsertURL(String Lookfor, String Sendto, Boolean Enabled, DateTime Datecreated)
		{
			SqlCommand cmdSP = new SqlCommand();

			// This runs outside the try, so a failed Open reaches the caller as an exception
			// rather than a null result.
			this.OpenDB();

			try
			{
				cmdSP.Connection = mCon;
				cmdSP.CommandType = CommandType.StoredProcedure;
				cmdSP.CommandText = "sp_pagemod_insert";
				// DeriveParameters asks the server for the procedure's parameter list, which needs
				// the connection already open; the names assigned below must match that list.
				SqlCommandBuilder.DeriveParameters(cmdSP);

				cmdSP.Parameters["@p_lookfor"].Value = Lookfor;
				cmdSP.Parameters["@p_sendto"].Value = Sendto;
				cmdSP.Parameters["@p_enabled"].Value = Enabled;
				cmdSP.Parameters["@p_datecreated"].Value = Datecreated;

				SqlDataAdapter da = new SqlDataAdapter();
				DataSet ds = new DataSet();
				da.SelectCommand = cmdSP;
				// Fill runs the procedure through SelectCommand, and because the connection was
				// already open it stays open until CloseDB.
				da.Fill(ds);

				this.CloseDB();
				return ds;
			}
			catch (Exception ex)
			{
				// Callers must check for null, which signals any failure after the connection
				// opened.
				Console.Write(ex.ToString());
				this.CloseDB();
				return null;
			}
		}

		public DataSet GetAllSettings()
		{
			SqlCommand cmdSP = new SqlCommand();

			this.OpenDB();

			try
			{
				cmdSP.Connection = mCon;
				cmdSP.CommandType = CommandType.StoredProcedure;
				cmdSP.CommandText = "sp_pagemod_select_all";
				SqlCommandBuilder.DeriveParameters(cmdSP);

				SqlDataAdapter da = new SqlDataAdapter();
				DataSet ds = new DataSet();
				da.SelectCommand = cmdSP;
				da.Fill(ds);

				this.CloseDB();
				return ds;
			}
			catch (Exception ex)
			{
				Console.Write(ex.ToString());
				this.CloseDB();
				return null;
			}
		}


		public DataSet GetOneURL(double MODID)
		{
			SqlCommand cmdSP = new SqlCommand();

			this.OpenDB();

			try
			{
				cmdSP.Connection = mCon;
				cmdSP.CommandType = CommandType.StoredProcedure;
				cmdSP.CommandText = "sp_pagemod_select_one";
				SqlCommandBuilder.DeriveParameters(cmdSP);

				cmdSP.Parameters["@p_MODID"].Value = MODID;

				SqlDataAdapter da = new SqlDataAdapter();
				DataSet ds = new DataSet();
				da.SelectCommand = cmdSP;
				da.Fill(ds);

				this.CloseDB();
				return ds;
			}
			catch (Exception ex)
			{
				Console.Write(ex.ToString());
				this.CloseDB();
				return null;
			}
		}


		/// <summary>
		/// Same sequence as InsertURL, with the row id added as an extra parameter.
		/// </summary>
		public DataSet UpdateURL(Double Modid, String Lookfor, String Sendto, Boolean Enabled, DateTime Datecreated)
		{
			SqlCommand cmdSP = new SqlCommand();

			this.OpenDB();

			try
			{
				cmdSP.Connection = mCon;
				cmdSP.CommandType = CommandType.StoredProcedure;
				cmdSP.CommandText = "sp_pagemod_update";
				SqlCommandBuilder.DeriveParameters(cmdSP);

				cmdSP.Parameters["@p_modid"].Value = Modid;
				cmdSP.Parameters["@p_lookfor"].Value = Lookfor;
				cmdSP.Parameters["@p_sendto"].Value = Sendto;
				cmdSP.Parameters["@p_enabled"].Value = Enabled;
				cmdSP.Parameters["@p_datecreated"].Value = Datecreated;

				SqlDataAdapter da = new SqlDataAdapter();
				DataSet ds = new DataSet();
				da.SelectCommand = cmdSP;
				da.Fill(ds);

				this.CloseDB();
				return ds;
			}
			catch (Exception ex)
			{
				Console.Write(ex.ToString());
				this.CloseDB();
				return null;
			}
		}
	}
}
