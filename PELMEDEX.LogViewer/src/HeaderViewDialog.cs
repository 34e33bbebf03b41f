using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELMEDEX.LogViewer
{
    /// <summary>
    /// View > Log Header: the header entries of one log source (name and value), with the log's
    /// first and last times; the value of the selected entry is shown in full below the list.
    /// Position, size, splitter and column widths are kept in the main configuration (-1 = default).
    /// </summary>
    public class HeaderViewDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.ListView listEntries;
        private System.Windows.Forms.ColumnHeader columnName;
        private System.Windows.Forms.ColumnHeader columnValue;
        private System.Windows.Forms.TextBox textValue;
        private System.Windows.Forms.Button buttonClose;

        private ConfigurationMain m_config;

        /// <summary>
        /// The configuration object is kept, not copied, so FormClosing writes the layout straight
        /// back into the caller's instance. The handlers are attached after InitializeComponent
        /// because the controls do not exist before it.
        /// </summary>
        public HeaderViewDialog(ConfigurationMain config)
        {
            m_config = config;
            InitializeComponent();

            this.listEntries.SelectedIndexChanged += new EventHandler(this.listEntries_SelectedIndexChanged);
            this.Load += new EventHandler(this.HeaderViewDialog_Load);
            this.FormClosing += new FormClosingEventHandler(this.HeaderViewDialog_FormClosing);
        }

        /// <summary>
        /// Entries are appended in header order after whatever is already listed, so calling this
        /// twice lists the header twice.
        /// </summary>
        public void set_header(ILogReader reader, ushort logSourceId)
        {
            BinLogHeader header = reader.nested_log_header_for_id(logSourceId);
            uint count = header.num_header_entries();
            for (uint i = 0; i < count; i++)
            {
                HeaderEntry entry = header.header_entry_at(i);
                add_entry(entry.name(), entry.value());
            }
        }

        /// <summary>
        /// Both times are appended after the header entries and formatted with offset 0 and the
        /// date, so they always read as UTC.
        /// </summary>
        public void set_header_zero_times(AbsoluteTime logStart, AbsoluteTime logEnd)
        {
            add_entry("Log start (UTC)", Helpers.timestamp_as_string(logStart, 0, true));
            add_entry("Log end (UTC)", Helpers.timestamp_as_string(logEnd, 0, true));
        }

        private void add_entry(string name, string value)
        {
            ListViewItem item = new ListViewItem(name);
            // A null value is stored as empty text, so every item has SubItems[1] for the
            // selection handler to read.
            item.SubItems.Add(value ?? string.Empty);
            listEntries.Items.Add(item);
        }

        private void listEntries_SelectedIndexChanged(object sender, EventArgs e)
        {
            // MultiSelect is off, so at most one item is selected. Clearing the selection empties
            // the text box.
            textValue.Text = (listEntries.SelectedItems.Count > 0) ? listEntries.SelectedItems[0].SubItems[1].Text : string.Empty;
        }

        private void HeaderViewDialog_Load(object sender, EventArgs e)
        {
            // The position is restored only when both coordinates were saved. Otherwise the
            // CenterParent start set in InitializeComponent stays.
            if (m_config.HeaderDlgLeft != -1 && m_config.HeaderDlgTop != -1)
            {
                this.StartPosition = FormStartPosition.Manual;
                this.Location = new Point(m_config.HeaderDlgLeft, m_config.HeaderDlgTop);
            }
            if (m_config.HeaderDlgWidth != -1 && m_config.HeaderDlgHeight != -1)
                this.Size = new Size(m_config.HeaderDlgWidth, m_config.HeaderDlgHeight);
            // The size is applied before the splitter, so the saved splitter distance is set
            // against the restored height and not the designer height.
            if (m_config.HeaderDlgSplitPos != -1)
                splitContainer.SplitterDistance = m_config.HeaderDlgSplitPos;
            if (m_config.HeaderDlgColumn1 != -1)
                columnName.Width = m_config.HeaderDlgColumn1;
            if (m_config.HeaderDlgColumn2 != -1)
                columnValue.Width = m_config.HeaderDlgColumn2;
        }

        private void HeaderViewDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The bounds are saved only in the Normal state, so closing while maximized or
            // minimized keeps the last normal bounds. The splitter and column widths are saved in
            // every state.
            if (this.WindowState == FormWindowState.Normal)
            {
                m_config.HeaderDlgLeft = this.Left;
                m_config.HeaderDlgTop = this.Top;
                m_config.HeaderDlgWidth = this.Width;
                m_config.HeaderDlgHeight = this.Height;
            }
            m_config.HeaderDlgSplitPos = splitContainer.SplitterDistance;
            m_config.HeaderDlgColumn1 = columnName.Width;
            m_config.HeaderDlgColumn2 = columnValue.Width;
        }

        private void InitializeComponent()
        {
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.listEntries = new System.Windows.Forms.ListView();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnValue = new System.Windows.Forms.ColumnHeader();
            this.textValue = new System.Windows.Forms.TextBox();
            this.buttonClose = new System.Windows.Forms.Button();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer.Location = new System.Drawing.Point(8, 8);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer.Panel1.Controls.Add(this.listEntries);
            this.splitContainer.Panel2.Controls.Add(this.textValue);
            this.splitContainer.Size = new System.Drawing.Size(504, 330);
            this.splitContainer.SplitterDistance = 230;
            this.splitContainer.TabIndex = 0;
            // 
            // listEntries
            // 
            this.listEntries.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnName, this.columnValue });
            this.listEntries.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listEntries.FullRowSelect = true;
            this.listEntries.HideSelection = false;
            this.listEntries.MultiSelect = false;
            this.listEntries.Name = "listEntries";
            this.listEntries.TabIndex = 0;
            this.listEntries.View = System.Windows.Forms.View.Details;
            this.columnName.Text = "Name";
            this.columnName.Width = 140;
            this.columnValue.Text = "Value";
            this.columnValue.Width = 340;
            // 
            // textValue
            // 
            this.textValue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textValue.Multiline = true;
            this.textValue.Name = "textValue";
            this.textValue.ReadOnly = true;
            this.textValue.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textValue.TabIndex = 1;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonClose.Location = new System.Drawing.Point(434, 346);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(78, 26);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "&Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // HeaderViewDialog
            // 
            this.AcceptButton = this.buttonClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(520, 380);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.splitContainer);
            this.MinimizeBox = false;
            this.Name = "HeaderViewDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Log Header";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
