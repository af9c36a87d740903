/*
 * Offers a modal file picker in the property grid; the chosen path replaces the value, and
 * cancelling keeps the old one.
 */
namespace System.Data.CData.Access {
  using System;
  using System.Windows.Forms;
  using System.ComponentModel;
  using System.Drawing.Design;
  
  public class FileSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      
      return UITypeEditorEditStyle.Modal;
    }
    
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      
      OpenFileDialog dialog = new OpenFileDialog();
      // Lets the user name a file that does not exist yet, such as a new log file.
      dialog.CheckFileExists = false;
      
      if ((dialog.ShowDialog() == DialogResult.OK)) {
        
        return dialog.FileName;
      }
      
      return value;
    }
  }
}
