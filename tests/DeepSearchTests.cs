/*
 * Tests drive the deepSearch window and funzioni.getSiteName against a copy of the program's
 * SQLite database, kept in a new temporary folder that the constructor makes the working folder
 * and Dispose deletes. A Windows Forms timer started in the constructor closes every other open
 * form and records its caption, so a test can assert which message boxes appeared and in what
 * order. Database runs before a window is created, because the tests expect the window to read
 * partners and sites as it opens. Search tests point a partner at a loopback URL from FreeUrl and
 * either serve one page there or leave the port closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

namespace wpCheck.Tests
{
	// One class, so that the tests, which change the process's working folder, never run in parallel.
	public class DeepSearchTests : IDisposable
	{
		/// <summary>
		/// Each test gets its own folder, since xUnit creates a new instance of the class for every
		/// test.
		/// </summary>
		private string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		private Timer timer = new Timer();
		private List<string> captions = new List<string>();

		public DeepSearchTests()
		{
			Directory.CreateDirectory(this.folder);
			Directory.SetCurrentDirectory(this.folder);
			// Message boxes are modal: the timer ticks in their loop, keeps each caption and closes the box.
			this.timer.Interval = 100;
			this.timer.Tick += delegate
			{
				// Forms are gathered first because closing one removes it from
				// Application.OpenForms, which must not change while it is being enumerated.
				List<Form> boxes = new List<Form>();
				foreach(Form form in Application.OpenForms)
				{
					if(!(form is deepSearch))
					{
						boxes.Add(form);
					}
				}
				foreach(Form box in boxes)
				{
					this.captions.Add(box.Text);
					box.Close();
				}
			};
			this.timer.Start();
		}

		public void Dispose()
		{
			this.timer.Dispose();
			Directory.SetCurrentDirectory(Path.GetTempPath());
			Directory.Delete(this.folder, true);
		}

		// Puts the program's empty database into the working folder and runs the given SQL on it, with @url set.
		private static void Database(string sql, string url)
		{
			Directory.CreateDirectory("data");
			// Overwriting lets a test call this twice; each call starts again from the empty copy,
			// so the second call in the unable-to-connect test adds its rows to a new database.
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/data.mdb"), "data/data.mdb", true);
			using(SqliteConnection connection = new SqliteConnection("Data Source=data/data.mdb"))
			{
				connection.Open();
				SqliteCommand command = new SqliteCommand(sql, connection);
				command.Parameters.AddWithValue("@url", url);
				command.ExecuteNonQuery();
			}
		}

		private static string FreeUrl()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			// Stopping the probe frees the port, so a partner given this URL finds nothing
			// listening unless the test starts its own HttpListener; an HttpListener prefix must
			// end with the trailing slash.
			probe.Stop();
			return "http://127.0.0.1:" + port + "/";
		}

		// Opens the window, clicks Search and returns what the text box shows.
		private string Search()
		{
			using(deepSearch window = new deepSearch())
			{
				window.Show();
				((Button)Find(window, "button2")).PerformClick();
				return Find(window, "rtbHTML").Text;
			}
		}

		private static Control Find(Form form, string name)
		{
			// Nested controls are searched too; a name that matches no control throws when index 0
			// is read.
			return form.Controls.Find(name, true)[0];
		}

		[Fact]
		public void WindowOpensAndReportsMissingDatabase()
		{
			using(deepSearch window = new deepSearch())
			{
				window.Show();
				Assert.True(window.Visible);
				Assert.Equal("Search", Find(window, "button2").Text);
				Assert.IsType<RichTextBox>(Find(window, "rtbHTML"));
				Assert.Empty(((ComboBox)Find(window, "cbSites")).Items);
				Assert.Equal(new string[] { "Error" }, this.captions);
			}
		}

		[Fact]
		public void ListShowsPartnersWithTheirSite()
		{
			Database("INSERT INTO sites VALUES (1, 'shop'); INSERT INTO sites VALUES (2, 'blog');"
				+ "INSERT INTO partners VALUES (1, 'Acme', 'http://acme/', 1); INSERT INTO partners VALUES (2, 'Zed', 'http://zed/', 2);"
				+ "INSERT INTO partners VALUES (3, 'Lost', 'http://lost/', 9);", null);
			using(deepSearch window = new deepSearch())
			{
				window.Show();
				ComboBox list = (ComboBox)Find(window, "cbSites");
				Assert.Equal(2, list.Items.Count);
				Assert.Equal("Acme (shop)", list.GetItemText(list.Items[0]));
				Assert.Equal("Zed (blog)", list.GetItemText(list.Items[1]));
				Assert.Equal("http://acme/", list.SelectedValue);
				Assert.Empty(this.captions);
			}
		}

		[Fact]
		public void SearchShowsThePartnersPage()
		{
			string url = FreeUrl();
			Database("INSERT INTO sites VALUES (1, 'shop'); INSERT INTO partners VALUES (1, 'Acme', @url, 1);", url);
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			// Only one request is answered, because BeginGetContext is called once.
			listener.BeginGetContext(delegate(IAsyncResult result)
			{
				HttpListenerContext context = listener.EndGetContext(result);
				byte[] page = Encoding.UTF8.GetBytes("<html>Acme</html>");
				context.Response.OutputStream.Write(page, 0, page.Length);
				context.Response.Close();
			}, null);
			Assert.Equal("<html>Acme</html>", this.Search());
			listener.Close();
			Assert.Equal(new string[] { "Done" }, this.captions);
		}

		[Fact]
		public void SearchWithNoPageOrNoPartnerSaysUnableToConnect()
		{
			Database("DELETE FROM partners", null);
			Assert.Equal("UNABLE TO CONNECT", this.Search());
			Database("INSERT INTO sites VALUES (1, 'shop'); INSERT INTO partners VALUES (1, 'Acme', @url, 1);", FreeUrl());
			Assert.Equal("UNABLE TO CONNECT", this.Search());
			Assert.Equal(new string[] { "Done", "Done" }, this.captions);
		}

		[Fact]
		public void SiteNameIsTheFirstConfigRow()
		{
			Database("DELETE FROM config", null);
			Assert.Equal("", funzioni.getSiteName());
			Database("INSERT INTO config VALUES ('first'); INSERT INTO config VALUES ('second');", null);
			Assert.Equal("first", funzioni.getSiteName());
		}
	}
}
