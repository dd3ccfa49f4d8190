/*
 * Lets an admin browse clients and change a client's access level through
 * ServerManager.Instance.Handler. Refreshing fills the grid; double-clicking a row copies its UUID
 * into the text box and runs a read, which fills the detail labels. Editing the UUID resets the
 * labels to "???" and disables Write. Write needs a selected access level; it sends the change,
 * then reads again and refreshes the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using NORLANIA.Server.Models;
using NORLANIA.Server;
using NORLANIA.Util;

namespace NORLANIA.Admin.License
{
  public partial class LicenseWindow : Form
  {
	public LicenseWindow()
	{
	  this.InitializeComponent();
	  // Load runs after the handles exist, so the first grid fill happens once the window is
	  // shown.
	  this.Load += this.LicenseWindow_Load;
	}

	private void LicenseWindow_Load(object sender, EventArgs e)
	{
	  this.refresh_button_Click(this, EventArgs.Empty);
	  this.write_button.Enabled = false;
	}

	private void read_button_Click(object sender, EventArgs e)
	{
	  try
	  {
		string uuid = uuid_textbox.Text;
		ClientInfo info = ServerManager.Instance.Handler.get_client_info(uuid);

		// Unix seconds become local time; on a UTC machine, 86400 shows as "02.01.1970, 00:00:00".
		DateTime i_date = DateTimeOffset.FromUnixTimeSeconds(info.install_date).LocalDateTime;
		string i_date_string = i_date.ToString("dd.MM.yyyy, HH:mm:ss");

		DateTime l_date = DateTimeOffset.FromUnixTimeSeconds(info.last_date).LocalDateTime;
		string l_date_string = l_date.ToString("dd.MM.yyyy, HH:mm:ss");

		this.uuid_label.Text = uuid;
		this.name_label.Text = info.name;
		this.address_label.Text = info.address;
		this.phone_label.Text = info.phone;
		this.email_label.Text = info.email;
		string result;
		// If the level has no name in the lookup, the label keeps its earlier text, usually "???".
		if (LicenceNameLookup.AccessLevel.TryGetValue(info.access_level, out result))
		{
		  license_label.Text = result;
		}
		this.install_date_label.Text = i_date_string;
		this.last_date_label.Text = l_date_string;

		// Write is enabled only here, in the double-click handler and in the combo handler, and
		// each checks SelectedIndex >= 0 first, so SelectedItem is set when Write runs.
		if (this.access_level_comboBox.SelectedIndex >= 0 && this.write_button.Enabled != true)
		{
		  this.write_button.Enabled = true;
		}
	  }
	  catch (System.Exception error)
	  {
		MessageBox.Show(error.Message);
	  }
	}

	private void write_button_Click(object sender, EventArgs e)
	{
	  string uuid = this.uuid_textbox.Text;
	  string selected_level = this.access_level_comboBox.SelectedItem.ToString();
	  // If the selected name has no numeric level, nothing is sent and no message is shown.
	  if(LicenceNameLookup.AccessLevelReverse.TryGetValue(selected_level, out int access_level))
	  {
		try
		{
		  ServerManager.Instance.Handler.client_access(uuid, access_level);
		  // Re-reading shows the stored level, and refreshing updates the grid row.
		  this.read_button_Click(this, EventArgs.Empty);
		  refresh_button_Click(this, EventArgs.Empty);
		}
		catch (System.Exception error)
		{
		  MessageBox.Show(error.Message);
		}
	  }
	}

	private void refresh_button_Click(object sender, EventArgs e)
	{
	  // Only the list returned for the arguments 20 and 0 is shown.
	  List<ClientInfo> client_infos = ServerManager.Instance.Handler.get_client_info_list(20, 0);
	  DataTable dataTable = new DataTable();

	  dataTable.Columns.Add("Name", typeof(string));
	  dataTable.Columns.Add("License", typeof(string));
	  dataTable.Columns.Add("Email", typeof(string));
	  dataTable.Columns.Add("Last date", typeof(string));
	  dataTable.Columns.Add("UUID", typeof(string));

	  this.dataGridView1.ColumnHeadersDefaultCellStyle.Font = new Font(this.dataGridView1.Font, FontStyle.Bold);
	  foreach (ClientInfo client_info in client_infos)
	  {
		DateTime date = DateTimeOffset.FromUnixTimeSeconds(client_info.last_date).LocalDateTime;
		string date_string = date.ToString("dd.MM.yyyy, HH:mm:ss");
		// Clients whose access level has no name get no row in the grid.
		if (LicenceNameLookup.AccessLevel.TryGetValue(client_info.access_level, out string level))
		{
		  dataTable.Rows.Add(client_info.name, level, client_info.email, date_string, client_info.uuid);
		}
	  }

	  this.dataGridView1.DataSource = dataTable;
	  // The UUID column stays in the data but is hidden; the double-click handler reads it from
	  // there.
	  this.dataGridView1.Columns["UUID"].Visible = false;
	  this.dataGridView1.AllowUserToAddRows = false;
	}

	private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
	{
	  // A RowIndex of -1 is the header row, which has no client.
	  if (e.RowIndex >= 0)
	  {
		string uuid = this.dataGridView1.Rows[e.RowIndex].Cells["UUID"].Value.ToString();
		// Setting the text raises TextChanged, which clears the labels and disables Write before
		// the read.
		this.uuid_textbox.Text = uuid;
		this.read_button_Click(this, EventArgs.Empty);
		if (this.access_level_comboBox.SelectedIndex >= 0 && this.write_button.Enabled != true)
		{
		  this.write_button.Enabled = true;
		}
	  }
	}

	private void uuid_textbox_TextChanged(object sender, EventArgs e)
	{
	  this.uuid_label.Text = "???";
	  this.name_label.Text = "???";
	  this.address_label.Text = "???";
	  this.phone_label.Text = "???";
	  this.email_label.Text = "???";
	  this.license_label.Text = "???";
	  this.install_date_label.Text = "???";
	  this.last_date_label.Text = "???";
	  this.write_button.Enabled = false;
	}

	/// <summary>
	/// The designer wires this to the combo's TextChanged event, not SelectedIndexChanged.
	/// </summary>
	private void access_level_comboBox_SelectedIndexChanged(object sender, EventArgs e)
	{
	  if (this.access_level_comboBox.SelectedIndex >= 0 && this.write_button.Enabled != true)
	  {
		this.write_button.Enabled = true;
	  }
	}
  }
}
