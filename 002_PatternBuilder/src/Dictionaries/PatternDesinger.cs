using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PatternBuilder.Dictionaries.Entity;

namespace PatternBuilder.Dictionaries
{
    /// <summary>
    /// Test-data dialog: shows MatchDatasExample one line per item; unless it is read-only, OK
    /// replaces the items with the non-empty lines typed or pasted in.
    /// </summary>
    public class PatternDesinger : Form
    {
        private readonly bool _readOnly;
        private readonly TextBox textBoxData;
        private readonly Button buttonOk;
        private readonly Button buttonCancel;

        public PatternDesinger(bool readOnly)
        {
            _readOnly = readOnly;

            textBoxData = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, ReadOnly = readOnly };
            buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            buttonCancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            panelButtons.Controls.Add(buttonOk);
            panelButtons.Controls.Add(buttonCancel);

            Text = "Данные для теста";
            ClientSize = new System.Drawing.Size(500, 300);
            StartPosition = FormStartPosition.CenterParent;
            // With AcceptsReturn left false, Enter in the text box closes the dialog with OK, and
            // a new line needs Ctrl+Enter. Esc cancels.
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            // Added before the panel: WinForms docks later-added controls first, so the panel
            // takes the bottom strip and the box fills the rest.
            Controls.Add(textBoxData);
            Controls.Add(panelButtons);
            Load += PatternDesinger_Load;
            FormClosed += PatternDesinger_FormClosed;
        }

        public List<RawData> MatchDatasExample { get; set; }

        private void PatternDesinger_Load(object sender, EventArgs e)
        {
            if (MatchDatasExample != null)
            {
                // With a null list the box starts empty, so set the list before showing the
                // dialog.
                textBoxData.Lines = MatchDatasExample.Select(d => d.Data).ToArray();
            }
        }

        private void PatternDesinger_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Read-only mode, any result other than OK, or a null list leaves the list untouched.
            if (_readOnly || DialogResult != DialogResult.OK || MatchDatasExample == null)
            {
                return;
            }

            // The caller's list object is changed in place rather than replaced, so existing
            // references see the new lines.
            MatchDatasExample.Clear();
            // Empty and white-space-only lines are dropped. The lines that are kept are stored
            // untrimmed.
            MatchDatasExample.AddRange(textBoxData.Lines.Where(l => l.Trim().Length > 0).Select(l => new RawData { Data = l }));
        }
    }
}
