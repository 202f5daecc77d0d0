/*
 * A Windows form that fills a drop-down with partner entries read from the local Access database
 * and, on Search, downloads the selected partner's page as raw text. The Load event calls
 * LoadPartners, which copies each joined partner/site row into an in-memory two-column table and
 * binds the combo box to a view over it. button2_Click then uses the bound urlpage value as the
 * address to fetch.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.IO;
using System.Net;

namespace wpCheck
{
	/// <summary>
	/// Summary description for deepSearch.
	/// </summary>
	public class deepSearch : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox cbSites;
		private System.Windows.Forms.Button button2;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.RichTextBox rtbHTML;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// View over the in-memory partner table; the combo box is bound to it, so SelectedValue
		/// yields the row's urlpage string.
		/// </summary>
		private DataView dv;

		protected override void Dispose(bool disposing )
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(deepSearch));
			this.cbSites = new System.Windows.Forms.ComboBox();
			this.button2 = new System.Windows.Forms.Button();
			this.rtbHTML = new System.Windows.Forms.RichTextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cbSites
			// 
			this.cbSites.Location = new System.Drawing.Point(7, 19);
			this.cbSites.Name = "cbSites";
			this.cbSites.Size = new System.Drawing.Size(389, 21);
			this.cbSites.TabIndex = 7;
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(7, 46);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 5;
			this.button2.Text = "Search";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// rtbHTML
			// 
			this.rtbHTML.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right;
			this.rtbHTML.Location = new System.Drawing.Point(5, 86);
			this.rtbHTML.Name = "rtbHTML";
			this.rtbHTML.Size = new System.Drawing.Size(756, 457);
			this.rtbHTML.TabIndex = 6;
			this.rtbHTML.Text = "";
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this.groupBox1.Controls.Add(this.cbSites);
			this.groupBox1.Controls.Add(this.button2);
			this.groupBox1.Location = new System.Drawing.Point(5, 2);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(755, 78);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Select Partner";
			// 
			// deepSearch
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(767, 548);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.rtbHTML);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "deepSearch";
			this.Text = "deepSearch";
			this.Load += new System.EventHandler(this.deepSearch_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public deepSearch()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		private void deepSearch_Load(object sender, System.EventArgs e)
		{
			LoadPartners();			
		}
		private void LoadPartners()
		{
			try
			{
				// The relative path resolves against the process's current working directory, not
				// the executable's folder.
				string strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + @"data\data.mdb" + ";Persist Security Info=False";
				OleDbConnection cxn = new OleDbConnection(strConn);
				cxn.Open();
				// Open runs before the using block, so an Open failure skips disposal and goes
				// straight to the catch below.
				using(cxn)
				{
					System.Data.DataTable dt = new DataTable();
					dt.Clear();
					dt.Columns.Add(new DataColumn("urlpage"));
					dt.Columns["urlpage"].DataType = System.Type.GetType("System.String");
					dt.Columns.Add(new DataColumn("name"));
					dt.Columns["name"].DataType = System.Type.GetType("System.String");

					string strSQL = "SELECT p.id,p.name,p.urlpage,s.site "
						+ "  FROM partners p INNER JOIN sites s on p.idsite=s.id";
					OleDbCommand cmd = new OleDbCommand(strSQL, cxn);
					OleDbDataReader reader = cmd.ExecuteReader();

					try
					{
						while(reader.Read())
						{
							DataRow dr;
							dr = dt.NewRow();
							dr["urlpage"] = reader["urlpage"].ToString();
							// Display text joins partner and site, e.g. name "Alpha" with site
							// "main" gives "Alpha (main)".
							dr["name"] = reader["name"].ToString() + " (" + reader["site"].ToString() + ")";
							dt.Rows.Add(dr);

						}
					}
					finally
					{
						reader.Close();
					}
					dv = new DataView(dt);
					// DisplayMember and ValueMember are set after DataSource, naming the two table
					// columns.
					cbSites.DataSource = dv;
					cbSites.DisplayMember = this.dv.Table.Columns["name"].ToString();
					cbSites.ValueMember = this.dv.Table.Columns["urlpage"].ToString();
				}
			}
			catch(Exception ex)
			{
				// After a load error the combo stays empty, so a later Search finds a null
				// SelectedValue and reports "UNABLE TO CONNECT".
				MessageBox.Show("Error during load\r\n" + ex.Message,"Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}		
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			rtbHTML.Text="";
			Stream strm = null;
			try
			{
				WebClient wc = new WebClient();
				// SelectedValue is the urlpage column, used directly as the request address.
				strm = wc.OpenRead(cbSites.SelectedValue.ToString());
				StreamReader sr = new StreamReader(strm);
				rtbHTML.Text = sr.ReadToEnd();
			}
			catch
			{
				rtbHTML.Text="UNABLE TO CONNECT";
			}
			finally
			{
				try
				{
					// strm is still null when OpenRead or the SelectedValue lookup failed; the
					// inner catch swallows the resulting exception.
					strm.Close();
				}
				catch
				{}
			}
			// Shown after every attempt, whether or not the download succeeded.
			MessageBox.Show("Scan complete","Done",MessageBoxButtons.OK,MessageBoxIcon.Asterisk);	
		}
	}
}
