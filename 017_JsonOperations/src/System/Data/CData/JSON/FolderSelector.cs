/*
 * Property-grid editor that shows a modal folder browser and returns the selected folder path on
 * OK; cancelling returns the incoming value, so the property stays as it was.
 */
using System;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;

namespace System.Data.CData.JSON {
  public class FolderSelector : UITypeEditor {

    /// <summary>
    /// The modal style makes the grid show an ellipsis button that calls EditValue.
    /// </summary>
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      FolderBrowserDialog fbd = new FolderBrowserDialog();
      DialogResult dr = fbd.ShowDialog();
      if (dr == System.Windows.Forms.DialogResult.OK) {
        return fbd.SelectedPath;
      } else {
        return value;
      }
    }
  }
}
