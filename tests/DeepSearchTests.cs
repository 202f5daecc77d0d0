using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace wpCheck.Tests
{
	// One class, so that the tests, which change the process's working folder, never run in parallel.
	public class DeepSearchTests : IDisposable
	{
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

		private static Control Find(Form form, string name)
		{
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
	}
}
