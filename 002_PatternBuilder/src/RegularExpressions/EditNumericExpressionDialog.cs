using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PatternBuilder.BusinessLayer.Entities;

namespace PatternBuilder.RegularExpressions
{
    /// <summary>
    /// Edit dialog for the selected rows: their sample values can be changed in place; the other
    /// columns are shown read-only.
    /// </summary>
    public class EditNumericExpressionDialog : Form
    {
        private readonly DataGridView gridValues;

        /// <summary>
        /// Set this before the dialog is shown, since the grid binds to it on Load; null shows an
        /// empty grid.
        /// </summary>
        public List<ValueExpression> editElements;

        public EditNumericExpressionDialog()
        {
            gridValues = new DataGridView { Dock = DockStyle.Fill, AutoGenerateColumns = false, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
            gridValues.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Выражение", DataPropertyName = "ExpressionString", Width = 200 });
            gridValues.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Шаблон", DataPropertyName = "Pattern", Width = 200, ReadOnly = true });
            var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };

            Text = "Изменить выражения";
            ClientSize = new System.Drawing.Size(450, 250);
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = buttonOk;
            Controls.Add(gridValues);
            Controls.Add(buttonOk);
            // The grid edits the listed objects themselves, not copies, so committed edits reach
            // the caller whatever the dialog result.
            Load += (s, e) => gridValues.DataSource = new BindingSource { DataSource = editElements ?? new List<ValueExpression>() };
        }
    }
}
