using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace System.Data.CData.Excel {
  public class FolderSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    /// <summary>
    /// Cancelling the dialog keeps the current value rather than clearing it.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      // SelectedPath is not preset from value, so the dialog does not open at the current folder.
      FolderBrowserDialog dlg = new FolderBrowserDialog();
      if (dlg.ShowDialog() == DialogResult.OK){
        return dlg.SelectedPath;
      } else {
        return value;
      }
    }
  }
}
