namespace NORLANIA.Admin.License {
  partial class LicenseWindow {
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing) {
	  if (disposing && (components != null)) {
		components.Dispose();
	  }
	  base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() {
            this.uuid_textbox = new System.Windows.Forms.TextBox();
            this.access_level_comboBox = new System.Windows.Forms.ComboBox();
            this.fix_uuid_textbox_label = new System.Windows.Forms.Label();
            this.fix_license_combobox_label = new System.Windows.Forms.Label();
            this.fix_change_of_license_label = new System.Windows.Forms.Label();
            this.fix_list_of_clients_label = new System.Windows.Forms.Label();
            this.refresh_button = new System.Windows.Forms.Button();
            this.read_button = new System.Windows.Forms.Button();
            this.write_button = new System.Windows.Forms.Button();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.fix_name_label = new System.Windows.Forms.Label();
            this.fix_address_label = new System.Windows.Forms.Label();
            this.fix_phone_label = new System.Windows.Forms.Label();
            this.fix_email_label = new System.Windows.Forms.Label();
            this.fix_license_label = new System.Windows.Forms.Label();
            this.fix_install_date_label = new System.Windows.Forms.Label();
            this.fix_last_date_label = new System.Windows.Forms.Label();
            this.name_label = new System.Windows.Forms.Label();
            this.address_label = new System.Windows.Forms.Label();
            this.phone_label = new System.Windows.Forms.Label();
            this.email_label = new System.Windows.Forms.Label();
            this.license_label = new System.Windows.Forms.Label();
            this.install_date_label = new System.Windows.Forms.Label();
            this.last_date_label = new System.Windows.Forms.Label();
            this.fix_uuid_label = new System.Windows.Forms.Label();
            this.uuid_label = new System.Windows.Forms.Label();
            this.right_side_panel = new System.Windows.Forms.Panel();
            this.left_side_panel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.right_side_panel.SuspendLayout();
            this.left_side_panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uuid_textbox
            // 
            this.uuid_textbox.Location = new System.Drawing.Point(102, 54);
            this.uuid_textbox.Margin = new System.Windows.Forms.Padding(2);
            this.uuid_textbox.Name = "uuid_textbox";
            this.uuid_textbox.Size = new System.Drawing.Size(236, 20);
            this.uuid_textbox.TabIndex = 0;
            this.uuid_textbox.TextChanged += new System.EventHandler(this.uuid_textbox_TextChanged);
            // 
            // access_level_comboBox
            // 
            this.access_level_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.access_level_comboBox.FormattingEnabled = true;
            this.access_level_comboBox.Items.AddRange(new object[] {
            "NONE",
            "BASIC",
            "SERVICE",
            "ADMINISTRATION",
            "PRODUCTION",
            "DEVELOPER"});
            this.access_level_comboBox.Location = new System.Drawing.Point(102, 82);
            this.access_level_comboBox.Margin = new System.Windows.Forms.Padding(2);
            this.access_level_comboBox.Name = "access_level_comboBox";
            this.access_level_comboBox.Size = new System.Drawing.Size(123, 21);
            this.access_level_comboBox.TabIndex = 1;
            this.access_level_comboBox.TextChanged += new System.EventHandler(this.access_level_comboBox_SelectedIndexChanged);
            // 
            // fix_uuid_textbox_label
            // 
            this.fix_uuid_textbox_label.AutoSize = true;
            this.fix_uuid_textbox_label.Location = new System.Drawing.Point(13, 54);
            this.fix_uuid_textbox_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fix_uuid_textbox_label.Name = "fix_uuid_textbox_label";
            this.fix_uuid_textbox_label.Size = new System.Drawing.Size(37, 13);
            this.fix_uuid_textbox_label.TabIndex = 2;
            this.fix_uuid_textbox_label.Text = "UUID:";
            // 
            // fix_license_combobox_label
            // 
            this.fix_license_combobox_label.AutoSize = true;
            this.fix_license_combobox_label.Location = new System.Drawing.Point(13, 82);
            this.fix_license_combobox_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fix_license_combobox_label.Name = "fix_license_combobox_label";
            this.fix_license_combobox_label.Size = new System.Drawing.Size(47, 13);
            this.fix_license_combobox_label.TabIndex = 3;
            this.fix_license_combobox_label.Text = "License:";
            // 
            // fix_change_of_license_label
            // 
            this.fix_change_of_license_label.AutoSize = true;
            this.fix_change_of_license_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fix_change_of_license_label.Location = new System.Drawing.Point(12, 14);
            this.fix_change_of_license_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fix_change_of_license_label.Name = "fix_change_of_license_label";
            this.fix_change_of_license_label.Size = new System.Drawing.Size(179, 24);
            this.fix_change_of_license_label.TabIndex = 4;
            this.fix_change_of_license_label.Text = "Change of license";
            // 
            // fix_list_of_clients_label
            // 
            this.fix_list_of_clients_label.AutoSize = true;
            this.fix_list_of_clients_label.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fix_list_of_clients_label.Location = new System.Drawing.Point(11, 9);
            this.fix_list_of_clients_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fix_list_of_clients_label.Name = "fix_list_of_clients_label";
            this.fix_list_of_clients_label.Size = new System.Drawing.Size(130, 24);
            this.fix_list_of_clients_label.TabIndex = 8;
            this.fix_list_of_clients_label.Text = "List of clients";
            // 
            // refresh_button
            // 
            this.refresh_button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.refresh_button.BackColor = System.Drawing.SystemColors.ControlLight;
            this.refresh_button.ForeColor = System.Drawing.Color.Black;
            this.refresh_button.Location = new System.Drawing.Point(725, 26);
            this.refresh_button.Margin = new System.Windows.Forms.Padding(2);
            this.refresh_button.Name = "refresh_button";
            this.refresh_button.Size = new System.Drawing.Size(75, 23);
            this.refresh_button.TabIndex = 5;
            this.refresh_button.Text = "Refresh list";
            this.refresh_button.UseVisualStyleBackColor = false;
            this.refresh_button.Click += new System.EventHandler(this.refresh_button_Click);
            // 
            // read_button
            // 
            this.read_button.BackColor = System.Drawing.SystemColors.ControlLight;
            this.read_button.Location = new System.Drawing.Point(342, 52);
            this.read_button.Margin = new System.Windows.Forms.Padding(2);
            this.read_button.Name = "read_button";
            this.read_button.Size = new System.Drawing.Size(75, 23);
            this.read_button.TabIndex = 6;
            this.read_button.Text = "Read";
            this.read_button.UseVisualStyleBackColor = false;
            this.read_button.Click += new System.EventHandler(this.read_button_Click);
            // 
            // write_button
            // 
            this.write_button.BackColor = System.Drawing.SystemColors.ControlLight;
            this.write_button.Location = new System.Drawing.Point(342, 82);
            this.write_button.Margin = new System.Windows.Forms.Padding(2);
            this.write_button.Name = "write_button";
            this.write_button.Size = new System.Drawing.Size(75, 23);
            this.write_button.TabIndex = 7;
            this.write_button.Text = "Write";
            this.write_button.UseVisualStyleBackColor = false;
            this.write_button.Click += new System.EventHandler(this.write_button_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(14, 54);
            this.dataGridView1.Margin = new System.Windows.Forms.Padding(2);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersWidth = 62;
            this.dataGridView1.RowTemplate.Height = 28;
            this.dataGridView1.Size = new System.Drawing.Size(786, 396);
            this.dataGridView1.TabIndex = 10;
            this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
            // 
            // fix_name_label
            // 
            this.fix_name_label.AutoSize = true;
            this.fix_name_label.Location = new System.Drawing.Point(13, 155);
            this.fix_name_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fix_name_label.Name = "fix_name_label";
            this.fix_name_label.Size = new System.Drawing.Size(38, 13);
            this.fix_name_label.TabIndex = 11;
            this.fix_name_label.Text = "Name:";
            // 
            // fix_address_label
            // 
            this.fix_address_label.AutoSize = true;
            this.fix_address_label.Location = new System.Drawing.Point(13, 175);
            this.fix_address_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fix_address_label.Name = "fix_address_label";
            this.fix_address_label.Size = new System.Drawing.Size(48, 13);
            this.fix_address_label.TabIndex = 12;
            this.fix_address_label.Text = "Address:";
            // 
            // fix_phone_label
            // 
            this.fix_phone_label.AutoSize = true;
            this.fix_phone_label.Location = new System.Drawing.Point(13, 194);
            this.fix_phone_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fix_phone_label.Name = "fix_phone_label";
            this.fix_phone_label.Size = new System.Drawing.Size(41, 13);
            this.fix_phone_label.TabIndex = 13;
            this.fix_phone_label.Text = "Phone:";
            // 
            // fix_email_label
            // 
            this.fix_email_label.AutoSize = true;
            this.fix_email_label.Location = new System.Drawing.Point(13, 214);
            this.fix_email_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fix_email_label.Name = "fix_email_label";
            this.fix_email_label.Size = new System.Drawing.Size(39, 13);
            this.fix_email_label.TabIndex = 14;
            this.fix_email_label.Text = "E-Mail:";
            // 
            // fix_license_label
            // 
            this.fix_license_label.AutoSize = true;
            this.fix_license_label.Location = new System.Drawing.Point(13, 234);
            this.fix_license_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fix_license_label.Name = "fix_license_label";
            this.fix_license_label.Size = new System.Drawing.Size(47, 13);
            this.fix_license_label.TabIndex = 15;
            this.fix_license_label.Text = "License:";
            // 
            // fix_install_date_label
            // 
            this.fix_install_date_label.AutoSize = true;
            this.fix_install_date_label.Location = new System.Drawing.Point(13, 253);
            this.fix_install_date_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fix_install_date_label.Name = "fix_install_date_label";
            this.fix_install_date_label.Size = new System.Drawing.Size(61, 13);
            this.fix_install_date_label.TabIndex = 16;
            this.fix_install_date_label.Text = "Install date:";
            // 
            // fix_last_date_label
            // 
            this.fix_last_date_label.AutoSize = true;
            this.fix_last_date_label.Location = new System.Drawing.Point(13, 272);
            this.fix_last_date_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fix_last_date_label.Name = "fix_last_date_label";
            this.fix_last_date_label.Size = new System.Drawing.Size(54, 13);
            this.fix_last_date_label.TabIndex = 17;
            this.fix_last_date_label.Text = "Last date:";
            // 
            // name_label
            // 
            this.name_label.AutoSize = true;
            this.name_label.Location = new System.Drawing.Point(102, 157);
            this.name_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.name_label.Name = "name_label";
            this.name_label.Size = new System.Drawing.Size(25, 13);
            this.name_label.TabIndex = 18;
            this.name_label.Text = "???";
            // 
            // address_label
            // 
            this.address_label.AutoSize = true;
            this.address_label.Location = new System.Drawing.Point(102, 177);
            this.address_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.address_label.Name = "address_label";
            this.address_label.Size = new System.Drawing.Size(25, 13);
            this.address_label.TabIndex = 19;
            this.address_label.Text = "???";
            // 
            // phone_label
            // 
            this.phone_label.AutoSize = true;
            this.phone_label.Location = new System.Drawing.Point(102, 196);
            this.phone_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.phone_label.Name = "phone_label";
            this.phone_label.Size = new System.Drawing.Size(25, 13);
            this.phone_label.TabIndex = 20;
            this.phone_label.Text = "???";
            // 
            // email_label
            // 
            this.email_label.AutoSize = true;
            this.email_label.Location = new System.Drawing.Point(102, 216);
            this.email_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.email_label.Name = "email_label";
            this.email_label.Size = new System.Drawing.Size(25, 13);
            this.email_label.TabIndex = 21;
            this.email_label.Text = "???";
            // 
            // license_label
            // 
            this.license_label.AutoSize = true;
            this.license_label.Location = new System.Drawing.Point(102, 236);
            this.license_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.license_label.Name = "license_label";
            this.license_label.Size = new System.Drawing.Size(25, 13);
            this.license_label.TabIndex = 22;
            this.license_label.Text = "???";
            // 
            // install_date_label
            // 
            this.install_date_label.AutoSize = true;
            this.install_date_label.Location = new System.Drawing.Point(102, 255);
            this.install_date_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.install_date_label.Name = "install_date_label";
            this.install_date_label.Size = new System.Drawing.Size(25, 13);
            this.install_date_label.TabIndex = 23;
            this.install_date_label.Text = "???";
            // 
            // last_date_label
            // 
            this.last_date_label.AutoSize = true;
            this.last_date_label.Location = new System.Drawing.Point(102, 274);
            this.last_date_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.last_date_label.Name = "last_date_label";
            this.last_date_label.Size = new System.Drawing.Size(25, 13);
            this.last_date_label.TabIndex = 24;
            this.last_date_label.Text = "???";
            // 
            // fix_uuid_label
            // 
            this.fix_uuid_label.AutoSize = true;
            this.fix_uuid_label.Location = new System.Drawing.Point(13, 136);
            this.fix_uuid_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.fix_uuid_label.Name = "fix_uuid_label";
            this.fix_uuid_label.Size = new System.Drawing.Size(37, 13);
            this.fix_uuid_label.TabIndex = 25;
            this.fix_uuid_label.Text = "UUID:";
            // 
            // uuid_label
            // 
            this.uuid_label.AutoSize = true;
            this.uuid_label.Location = new System.Drawing.Point(102, 138);
            this.uuid_label.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.uuid_label.Name = "uuid_label";
            this.uuid_label.Size = new System.Drawing.Size(25, 13);
            this.uuid_label.TabIndex = 26;
            this.uuid_label.Text = "???";
            // 
            // right_side_panel
            // 
            this.right_side_panel.Controls.Add(this.access_level_comboBox);
            this.right_side_panel.Controls.Add(this.uuid_textbox);
            this.right_side_panel.Controls.Add(this.fix_uuid_textbox_label);
            this.right_side_panel.Controls.Add(this.uuid_label);
            this.right_side_panel.Controls.Add(this.fix_license_combobox_label);
            this.right_side_panel.Controls.Add(this.fix_uuid_label);
            this.right_side_panel.Controls.Add(this.fix_change_of_license_label);
            this.right_side_panel.Controls.Add(this.last_date_label);
            this.right_side_panel.Controls.Add(this.read_button);
            this.right_side_panel.Controls.Add(this.install_date_label);
            this.right_side_panel.Controls.Add(this.write_button);
            this.right_side_panel.Controls.Add(this.license_label);
            this.right_side_panel.Controls.Add(this.fix_name_label);
            this.right_side_panel.Controls.Add(this.email_label);
            this.right_side_panel.Controls.Add(this.fix_address_label);
            this.right_side_panel.Controls.Add(this.phone_label);
            this.right_side_panel.Controls.Add(this.fix_phone_label);
            this.right_side_panel.Controls.Add(this.address_label);
            this.right_side_panel.Controls.Add(this.fix_email_label);
            this.right_side_panel.Controls.Add(this.name_label);
            this.right_side_panel.Controls.Add(this.fix_license_label);
            this.right_side_panel.Controls.Add(this.fix_last_date_label);
            this.right_side_panel.Controls.Add(this.fix_install_date_label);
            this.right_side_panel.Dock = System.Windows.Forms.DockStyle.Right;
            this.right_side_panel.Location = new System.Drawing.Point(805, 0);
            this.right_side_panel.Name = "right_side_panel";
            this.right_side_panel.Size = new System.Drawing.Size(429, 461);
            this.right_side_panel.TabIndex = 28;
            // 
            // left_side_panel
            // 
            this.left_side_panel.Controls.Add(this.dataGridView1);
            this.left_side_panel.Controls.Add(this.fix_list_of_clients_label);
            this.left_side_panel.Controls.Add(this.refresh_button);
            this.left_side_panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.left_side_panel.Location = new System.Drawing.Point(0, 0);
            this.left_side_panel.Name = "left_side_panel";
            this.left_side_panel.Size = new System.Drawing.Size(805, 461);
            this.left_side_panel.TabIndex = 29;
            // 
            // LicenseWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1234, 461);
            this.Controls.Add(this.left_side_panel);
            this.Controls.Add(this.right_side_panel);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MinimumSize = new System.Drawing.Size(670, 315);
            this.Name = "LicenseWindow";
            this.ShowIcon = false;
            this.Text = "LicenseWindow";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.right_side_panel.ResumeLayout(false);
            this.right_side_panel.PerformLayout();
            this.left_side_panel.ResumeLayout(false);
            this.left_side_panel.PerformLayout();
            this.ResumeLayout(false);

	}

	#endregion

	private System.Windows.Forms.TextBox uuid_textbox;
	private System.Windows.Forms.ComboBox access_level_comboBox;
	private System.Windows.Forms.Label fix_uuid_textbox_label;
	private System.Windows.Forms.Label fix_license_combobox_label;
	private System.Windows.Forms.Label fix_change_of_license_label;
	private System.Windows.Forms.Label fix_list_of_clients_label;
	private System.Windows.Forms.Button refresh_button;
	private System.Windows.Forms.Button read_button;
	private System.Windows.Forms.Button write_button;
	private System.Windows.Forms.DataGridView dataGridView1;
	private System.Windows.Forms.Label fix_name_label;
	private System.Windows.Forms.Label fix_address_label;
	private System.Windows.Forms.Label fix_phone_label;
	private System.Windows.Forms.Label fix_email_label;
	private System.Windows.Forms.Label fix_license_label;
	private System.Windows.Forms.Label fix_install_date_label;
	private System.Windows.Forms.Label fix_last_date_label;
	private System.Windows.Forms.Label name_label;
	private System.Windows.Forms.Label address_label;
	private System.Windows.Forms.Label phone_label;
	private System.Windows.Forms.Label email_label;
	private System.Windows.Forms.Label license_label;
	private System.Windows.Forms.Label install_date_label;
	private System.Windows.Forms.Label last_date_label;
    private System.Windows.Forms.Label fix_uuid_label;
    private System.Windows.Forms.Label uuid_label;
    private System.Windows.Forms.Panel right_side_panel;
    private System.Windows.Forms.Panel left_side_panel;
  }
}
