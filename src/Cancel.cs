/*
 * A Windows Forms dialog that lists saved protocol XML files and writes one export XML document
 * marking each checked protocol as cancelled. On load, ShowFiles fills the checked list from the
 * Saved folder, adds every file already checked, and puts the count in label1. User clicks can't
 * change checks directly, because the ItemCheck handler reverts any change unless the checkAllow
 * flag is set. The check-box click area, select-all and clear-all each set that flag around their
 * change. The cancel button builds the export: for each checked file it edits a temporary copy in
 * the Cancel folder, imports four of its sections, then deletes the copy.
 */
namespace Pro {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml;

    public class Cancel : Form {
        private IContainer components;
        private GroupBox groupBox1;
        private Button button1;
        private CheckedListBox checkedListBox1;
        private Button button5;
        private Button button2;
        private Label label1;
        private ToolTip toolTip1;
        private CheckBox checkBox1;
        private TextBox textBox1;
        private Label label2;

        public Cancel() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gate read by checkedListBox1_ItemCheck. While true a new check state is accepted,
        /// otherwise it is reverted. Every writer sets it to true, changes checks, then sets it
        /// back to false.
        /// </summary>
        private bool checkAllow { get; set; }

        private void button1_Click(object sender, EventArgs e) {
            this.checkAllow = true;
            // The checked indices are copied into a list first, so the loop doesn't walk the
            // collection it is shrinking.
            foreach (int num in this.checkedListBox1.CheckedIndices.Cast<int>().ToList()) {
                this.checkedListBox1.SetItemCheckState(num, CheckState.Unchecked);
            }
            this.checkAllow = false;
            // The header is reset here to match zero checked items.
            this.groupBox1.Text = " Протоколи: ";
        }

        private void button2_Click(object sender, EventArgs e) {
            // Validation order: an empty selection is reported first, then an empty reason, which
            // also moves focus to the reason box.
            if (this.checkedListBox1.CheckedItems.Count == 0) {
                MyMessageBox.Show(this, "Моля, изберете от списъка с протоколи за анулиране!");
            } else if (this.textBox1.Text.Length == 0) {
                MyMessageBox.Show(this, "Моля, въведете причина за анулиране!");
                this.textBox1.Select();
            } else {
                if (!Directory.Exists(Application.StartupPath + @"\ePRO\Export\")) {
                    Directory.CreateDirectory(Application.StartupPath + @"\ePRO\Export");
                }
                // The name is built from year, two-digit month, day, hour, minute and second, plus
                // ".xml" as the last argument. The format's final underscore therefore comes
                // before the extension, giving EPro_YYYY_MM_DD_hh_mm_ss_.xml.
                string filename = string.Format("{0}_{1}_{2}_{3}_{4}_{5}_{6}_{7}", Application.StartupPath + @"\ePRO\Export\EPro", DateTime.Today.Year.ToString(), Tools.ZeroLeads(DateTime.Today.Month, 2), Tools.ZeroLeads(DateTime.Today.Day, 2), Tools.ZeroLeads(DateTime.Now.Hour, 2), Tools.ZeroLeads(DateTime.Now.Minute, 2), Tools.ZeroLeads(DateTime.Now.Second, 2), ".xml");
                // Any exception in the steps below shows its full text in a message box instead of
                // saving the export.
                try {
                    XmlDocument exportDoc = new XmlDocument();
                    XmlNode declaration = exportDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                    exportDoc.AppendChild(declaration);
                    XmlComment comment = exportDoc.CreateComment("Canceled...");
                    XmlElement root = exportDoc.CreateElement("eProPril1");
                    exportDoc.AppendChild(root);
                    // The comment is inserted before the root, so it sits between the declaration
                    // and eProPril1.
                    exportDoc.InsertBefore(comment, root);
                    XmlElement institution = exportDoc.CreateElement("MedicalInstitution");
                    XmlElement name = exportDoc.CreateElement("Name");
                    // Name and Bulstat come through Tools.getData, while Code is imported below as
                    // a whole node from the settings root.
                    name.InnerText = Tools.getData("ServicesExecutor", "Names", Application.StartupPath + @"\ePRO\settings.xml", this);
                    institution.AppendChild(name);
                    XmlElement bulstat = exportDoc.CreateElement("Bulstat");
                    bulstat.InnerText = Tools.getData("ServicesExecutor", "Bulstat", Application.StartupPath + @"\ePRO\settings.xml", this);
                    institution.AppendChild(bulstat);
                    XmlDocument settings = new XmlDocument();
                    // With no resolver, loading doesn't fetch external resources such as DTDs.
                    settings.XmlResolver = null;
                    settings.Load(Application.StartupPath + @"\ePRO\settings.xml");
                    XmlNode code = exportDoc.ImportNode(settings.DocumentElement.SelectSingleNode("Code"), true);
                    institution.AppendChild(code);
                    root.AppendChild(institution);
                    // Rows are numbered from 1 in the order items appear in CheckedItems.
                    int position = 0;
                    // Items are the file names that ShowFiles added, so each one names a file
                    // under Saved.
                    foreach (string protocol in this.checkedListBox1.CheckedItems) {
                        position++;
                        XmlElement rowNumber = exportDoc.CreateElement("RowNumber");
                        XmlElement number = exportDoc.CreateElement("Number");
                        number.InnerText = position.ToString();
                        rowNumber.AppendChild(number);
                        XmlElement codeOperation = exportDoc.CreateElement("CodeOperation");
                        codeOperation.InnerText = "1";
                        rowNumber.AppendChild(codeOperation);
                        if (!Directory.Exists(Application.StartupPath + @"\ePRO\Cancel")) {
                            Directory.CreateDirectory(Application.StartupPath + @"\ePRO\Cancel\");
                        }
                        // A leftover copy is removed first, because this File.Copy overload throws
                        // if the target exists.
                        if (File.Exists(Application.StartupPath + @"\ePRO\Cancel\" + protocol)) {
                            File.Delete(Application.StartupPath + @"\ePRO\Cancel\" + protocol);
                        }
                        // Only the copy is edited below; the file in Saved is left as it was.
                        File.Copy(Application.StartupPath + @"\ePRO\Saved\" + protocol, Application.StartupPath + @"\ePRO\Cancel\" + protocol);
                        // DeletedNumber is taken from the protocol's own Statement Number. Today's
                        // date, the institution's Bulstat and Code from settings, the typed reason
                        // and reason code "1" follow.
                        Tools.SetValueChildNode(Application.StartupPath + @"\ePRO\Cancel\" + protocol, "Deleted", "DeletedNumber", Tools.getData("Statement", "Number", Application.StartupPath + @"\ePRO\Cancel\" + protocol, this));
                        Tools.SetValueChildNode(Application.StartupPath + @"\ePRO\Cancel\" + protocol, "Deleted", "Day", Tools.ZeroLeads(DateTime.Today.Day, 2));
                        Tools.SetValueChildNode(Application.StartupPath + @"\ePRO\Cancel\" + protocol, "Deleted", "Month", Tools.ZeroLeads(DateTime.Today.Month, 2));
                        Tools.SetValueChildNode(Application.StartupPath + @"\ePRO\Cancel\" + protocol, "Deleted", "Year", DateTime.Today.Year.ToString());
                        Tools.SetValueChildNode(Application.StartupPath + @"\ePRO\Cancel\" + protocol, "Deleted", "Bulstat", Tools.getData("ServicesExecutor", "Bulstat", Application.StartupPath + @"\ePRO\settings.xml", this));
                        Tools.SetValueChildNode(Application.StartupPath + @"\ePRO\Cancel\" + protocol, "Deleted", "Code", Tools.getData("ServicesExecutor", "Code", Application.StartupPath + @"\ePRO\settings.xml", this));
                        Tools.SetValueChildNode(Application.StartupPath + @"\ePRO\Cancel\" + protocol, "Deleted", "ReasonForDelete", this.textBox1.Text);
                        Tools.SetValueChildNode(Application.StartupPath + @"\ePRO\Cancel\" + protocol, "Deleted", "ReasonForDeleteCode", "1");
                        // The copy is reloaded after Tools.SetValueChildNode has edited it, so the
                        // imported Deleted section carries the new values.
                        XmlDocument copy = new XmlDocument();
                        copy.XmlResolver = null;
                        copy.Load(Application.StartupPath + @"\ePRO\Cancel\" + protocol);
                        // Statement, Insured, PROStay and Deleted are deep-imported in this fixed
                        // order under the row.
                        XmlNode section = exportDoc.ImportNode(copy.DocumentElement.SelectSingleNode("Statement"), true);
                        rowNumber.AppendChild(section);
                        section = exportDoc.ImportNode(copy.DocumentElement.SelectSingleNode("Insured"), true);
                        rowNumber.AppendChild(section);
                        section = exportDoc.ImportNode(copy.DocumentElement.SelectSingleNode("PROStay"), true);
                        rowNumber.AppendChild(section);
                        section = exportDoc.ImportNode(copy.DocumentElement.SelectSingleNode("Deleted"), true);
                        rowNumber.AppendChild(section);
                        root.AppendChild(rowNumber);
                        // The temporary copy is removed once its sections are in the export.
                        File.Delete(Application.StartupPath + @"\ePRO\Cancel\" + protocol);
                    }
                    // The trailer elements Exported, DateExport and Source follow all rows.
                    XmlElement exported = exportDoc.CreateElement("Exported");
                    exported.InnerText = "1";
                    root.AppendChild(exported);
                    XmlElement dateExport = exportDoc.CreateElement("DateExport");
                    XmlElement day = exportDoc.CreateElement("Day");
                    day.InnerText = Tools.ZeroLeads(DateTime.Today.Day, 2);
                    dateExport.AppendChild(day);
                    XmlElement month = exportDoc.CreateElement("Month");
                    month.InnerText = Tools.ZeroLeads(DateTime.Today.Month, 2);
                    dateExport.AppendChild(month);
                    XmlElement year = exportDoc.CreateElement("Year");
                    year.InnerText = DateTime.Today.Year.ToString();
                    dateExport.AppendChild(year);
                    root.AppendChild(dateExport);
                    XmlElement source = exportDoc.CreateElement("Source");
                    source.InnerText = "ePro_WIN_NSSI";
                    root.AppendChild(source);
                    // Only after a successful save is the reason cleared, the path reported and
                    // every check cleared through button1_Click.
                    exportDoc.Save(filename);
                    this.textBox1.Clear();
                    MyMessageBox.Show(this, "Файлът с анулиран протокол се записа под името: " + filename);
                    this.button1_Click(sender, e);
                } catch (Exception exception) {
                    MyMessageBox.Show(this, exception.ToString(), "Неуспешен експорт");
                }
            }
        }

        /// <summary>
        /// Checks every item under the checkAllow gate. It does nothing on an empty list, so the
        /// header is kept.
        /// </summary>
        private void button5_Click(object sender, EventArgs e) {
            if (this.checkedListBox1.Items.Count != 0) {
                this.checkAllow = true;
                for (int i = 0; i < this.checkedListBox1.Items.Count; i++) {
                    this.checkedListBox1.SetItemChecked(i, true);
                }
                this.checkAllow = false;
                this.groupBox1.Text = "  Всички протоколи: ";
            }
        }

        /// <summary>
        /// checkBox1 is disabled and never set, so it stays unchecked and the list comes from the
        /// Saved folder. If that folder is missing, label1 shows 0 and the list is not cleared.
        /// </summary>
        private void Cancel_Load(object sender, EventArgs e) {
            this.label1.Text = this.ShowFiles(".xml", this.checkBox1.Checked).ToString();
        }

        private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e) {
            if (!this.checkAllow) {
                // Replacing NewValue with CurrentValue cancels the change while the gate is
                // closed.
                e.NewValue = e.CurrentValue;
            }
        }

        /// <summary>
        /// Hit-tests the cursor against the 16-pixel strip at the left of each item, where its
        /// check box is drawn. It toggles the first match under the gate, so clicks on item text
        /// only select.
        /// </summary>
        private void checkedListBox1_MouseDown(object sender, MouseEventArgs e) {
            Point point = this.checkedListBox1.PointToClient(Cursor.Position);
            for (int i = 0; i < this.checkedListBox1.Items.Count; i++) {
                Rectangle itemRectangle = this.checkedListBox1.GetItemRectangle(i);
                itemRectangle.Width = 16;
                if (itemRectangle.Contains(point)) {
                    this.checkAllow = true;
                    this.checkedListBox1.SetItemChecked(i, !this.checkedListBox1.GetItemChecked(i));
                    this.checkAllow = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Sets the header from the checked count: 0 gives " Протоколи: ", 1 gives " Протокол: ",
        /// and for example 3 gives "3 протокола: ".
        /// </summary>
        private void checkedListBox1_SelectedIndexChanged(object sender, EventArgs e) {
            int num = this.checkedListBox1.CheckedItems.Count;
            switch (num) {
                case 0:
                    this.groupBox1.Text = " Протоколи: ";
                    return;

                case 1:
                    this.groupBox1.Text = " Протокол: ";
                    return;
            }
            this.groupBox1.Text = num.ToString() + " протокола: ";
        }

        protected override void Dispose(bool disposing) {
            // components holds the tooltip, which is released together with the form.
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the click, item-check, selection, mouse-down and load
        /// handlers that the rest of the class relies on.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            this.groupBox1 = new GroupBox();
            this.checkBox1 = new CheckBox();
            this.label1 = new Label();
            this.button5 = new Button();
            this.button1 = new Button();
            this.checkedListBox1 = new CheckedListBox();
            this.button2 = new Button();
            this.toolTip1 = new ToolTip(this.components);
            this.textBox1 = new TextBox();
            this.label2 = new Label();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.button5);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.checkedListBox1);
            this.groupBox1.Location = new Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(262, 282);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = " Протоколи: ";
            this.checkBox1.AutoSize = true;
            this.checkBox1.Enabled = false;
            this.checkBox1.Location = new Point(241, 262);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new Size(15, 14);
            this.checkBox1.TabIndex = 29;
            this.toolTip1.SetToolTip(this.checkBox1, "показване на вече експортирани");
            this.checkBox1.UseVisualStyleBackColor = true;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(16, 251);
            this.label1.Name = "label1";
            this.label1.Size = new Size(22, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "(...)";
            this.toolTip1.SetToolTip(this.label1, "брой протоколи за експортиране");
            this.button5.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
            this.button5.Location = new Point(229, 30);
            this.button5.Name = "button5";
            this.button5.Size = new Size(22, 22);
            this.button5.TabIndex = 27;
            this.button5.Text = "√";
            this.toolTip1.SetToolTip(this.button5, "маркиране на всички");
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new EventHandler(this.button5_Click);
            this.button1.Location = new Point(229, 222);
            this.button1.Name = "button1";
            this.button1.Size = new Size(22, 22);
            this.button1.TabIndex = 2;
            this.button1.Text = "X";
            this.toolTip1.SetToolTip(this.button1, "размаркиране на всички");
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            this.checkedListBox1.FormattingEnabled = true;
            this.checkedListBox1.Location = new Point(6, 30);
            this.checkedListBox1.Name = "checkedListBox1";
            this.checkedListBox1.Size = new Size(217, 214);
            this.checkedListBox1.TabIndex = 1;
            this.checkedListBox1.ItemCheck += new ItemCheckEventHandler(this.checkedListBox1_ItemCheck);
            this.checkedListBox1.SelectedIndexChanged += new EventHandler(this.checkedListBox1_SelectedIndexChanged);
            this.checkedListBox1.MouseDown += new MouseEventHandler(this.checkedListBox1_MouseDown);
            this.button2.Location = new Point(100, 339);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.TabIndex = 1;
            this.button2.Text = "анулиране";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            this.textBox1.Location = new Point(12, 313);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(262, 20);
            this.textBox1.TabIndex = 2;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 297);
            this.label2.Name = "label2";
            this.label2.Size = new Size(135, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Причина за анулирането:";
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(294, 371);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.textBox1);
            base.Controls.Add(this.button2);
            base.Controls.Add(this.groupBox1);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "Cancel";
            this.Text = "анулиране на протоколи";
            base.Load += new EventHandler(this.Cancel_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// archive chooses the Cancel folder over Saved. A missing folder returns 0 before the list
        /// is cleared.
        /// </summary>
        private int ShowFiles(string extention, bool archive) {
            string path = Application.StartupPath;
            if (archive) {
                path = path + @"\ePRO\Cancel\";
            } else {
                path = path + @"\ePRO\Saved\";
            }
            if (!Directory.Exists(path)) {
                return 0;
            }
            this.checkedListBox1.Items.Clear();
            int num = 0;
            DirectoryInfo folder = new DirectoryInfo(path);
            // Files are listed newest creation time first.
            foreach (FileInfo file in from p in folder.GetFiles("*.xml")
                                      orderby p.CreationTime descending
                                      select p) {
                // The wildcard match is made by the file system. This ordinal comparison then
                // keeps only names whose extension equals the argument exactly, so ".XML" is
                // skipped.
                if (file.Extension == extention) {
                    num++;
                    // Each listed file starts checked, and the returned count equals the number of
                    // items added.
                    this.checkedListBox1.Items.Add(file.Name, true);
                }
            }
            return num;
        }

    }

}
