using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace System.Data.CData.XML {
  /// <summary>
  /// Editor that allows browsing for a file.
  /// </summary>
  public class FileSelector : UITypeEditor {

    /// <summary>
    /// Indicates whether the UITypeEditor provides a form-based (modal) dialog, drop down dialog, or no UI outside of the properties window.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      // Modal style makes the grid show a "..." button that opens the dialog in EditValue.
      return UITypeEditorEditStyle.Modal;
    }

    /// <summary>
    /// Edits the specified object's value using the editor style indicated by the <see cref="GetEditStyle"/> method.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      OpenFileDialog fdlg = new OpenFileDialog();
      // A path to a file that does not exist yet may be chosen, for example a log or cache file
      // the provider creates later.
      fdlg.CheckFileExists = false;
      // This dialog is shown with no owner window and is not disposed after use.
      DialogResult result = fdlg.ShowDialog();
      if (result == DialogResult.OK) {
        return fdlg.FileName;
      }
      else {
        // On Cancel or close, the previous value is kept unchanged.
        return value;
      }
    }
  }

  /// <summary>
  /// Editor that allows browsing for a folder.
  /// </summary>
  public class FolderSelector : UITypeEditor {

    /// <summary>
    /// Indicates whether the UITypeEditor provides a form-based (modal) dialog, drop down dialog, or no UI outside of the properties window.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      // Modal style makes the grid show a "..." button that opens the folder browser.
      return UITypeEditorEditStyle.Modal;
    }

    /// <summary>
    /// Edits the specified object's value using the editor style indicated by the <see cref="GetEditStyle"/> method.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      FolderBrowserDialog fdlg = new FolderBrowserDialog();
      DialogResult result = fdlg.ShowDialog();
      if (result == DialogResult.OK) {
        return fdlg.SelectedPath;
      }
      else {
        // On Cancel, the previous value is kept unchanged.
        return value;
      }
    }
  }
}
