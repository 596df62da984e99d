// Stand-in for DiversityWorkbench.FormGetStringFromList of the host program: a modal dialog that
// lists the rows of a table, with OK and Cancel.
using System.Data;
using System.Windows.Forms;

namespace DiversityWorkbench
{
    public class FormGetStringFromList : Form
    {
        private ListBox listBox;
        private DataTable _Table;
        private string _ValueColumn;

        /// <summary>
        /// Lists the DisplayColumn of the table's rows under the Header, Default selected where it
        /// is one of the values. Sorted, ShowHeader, ShowDefault and Image are not used by the
        /// stand-in.
        /// </summary>
        public FormGetStringFromList(DataTable Table, string ValueColumn, string DisplayColumn, string Title, string Header, string Default, bool Sorted, bool ShowHeader, bool ShowDefault, object Image)
        {
            this._Table = Table;
            this._ValueColumn = ValueColumn;
            this.Text = Title;
            this.listBox = new ListBox { Dock = DockStyle.Fill };
            foreach (DataRow Row in Table.Rows)
                this.listBox.Items.Add(Row[DisplayColumn].ToString());
            Label labelHeader = new Label { Text = Header, Dock = DockStyle.Top, Height = 40 };
            Button buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            this.Controls.Add(this.listBox);
            this.Controls.Add(labelHeader);
            this.Controls.Add(buttonOK);
            this.Controls.Add(buttonCancel);
            this.AcceptButton = buttonOK;
            this.CancelButton = buttonCancel;
            for (int i = 0; i < Table.Rows.Count; i++)
                if (Table.Rows[i][ValueColumn].ToString() == Default)
                    this.listBox.SelectedIndex = i;
        }

        /// <summary>
        /// The ValueColumn of the chosen row, null where none is chosen.
        /// </summary>
        public string SelectedString
        {
            get
            {
                if (this.listBox.SelectedIndex < 0) return null;
                return this._Table.Rows[this.listBox.SelectedIndex][this._ValueColumn].ToString();
            }
        }
    }
}
