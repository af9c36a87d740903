using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace System.Data.CData.Excel {
  public class FileSelector : UITypeEditor {
    /// <summary>
    /// Modal makes the grid show a button that opens the dialog.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }
    /// <summary>
    /// Returns the chosen path, or the unchanged value when the dialog is cancelled.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      // No filter is set, so every file type is listed.
      OpenFileDialog dlg = new OpenFileDialog();
      // Lets the user name a file that does not exist yet.
      dlg.CheckFileExists = false;
      if (dlg.ShowDialog() == DialogResult.OK) {
        return dlg.FileName;
      } else {
        return value;
      }
    }
  }
}
