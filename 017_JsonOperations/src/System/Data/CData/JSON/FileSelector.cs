/*
 * Property-grid editor that opens a modal file dialog and returns the chosen path on OK, or the
 * incoming value for any other result.
 */
using System;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;

namespace System.Data.CData.JSON {
  public class FileSelector : UITypeEditor {
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      return UITypeEditorEditStyle.Modal;
    }

    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
		OpenFileDialog ofd = new OpenFileDialog();
		// With this off, a name of a file that does not exist yet can be typed and is returned.
		ofd.CheckFileExists = false;
		DialogResult dr = ofd.ShowDialog();
		if (dr == DialogResult.OK) {
			return ofd.FileName;
		} 
		else { 
			return value;
		}
    }

  }
}
