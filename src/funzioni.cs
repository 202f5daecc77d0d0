/*
 * Reads the web value from the first row of the config table in the local Access database,
 * returning an empty string when the table has no rows.
 */
using System.Data.OleDb;

using System.Security.Cryptography;

namespace wpCheck
{
	/// <summary>
	/// Summary description for funzioni.
	/// </summary>
	/// 
	internal class funzioni
	{
		public static string getSiteName()
		{
			string sitex="";

			string strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"data\data.mdb" + ";Persist Security Info=False";
			string strSQL = "SELECT  web  FROM config";
			OleDbConnection cxn = new OleDbConnection(strConn);
			cxn.Open();
			try
			{
				OleDbCommand cmd = new OleDbCommand(strSQL, cxn);
				OleDbDataReader reader = cmd.ExecuteReader();
				try
				{
					// Only the first row is read; any further rows are ignored.
					if(reader.Read())
					{
						sitex = reader["web"].ToString();
					}
				}
				finally
				{
					reader.Close();
				}
			}
			finally
			{
				cxn.Close();
			}
			return sitex;

		}

	}
}
