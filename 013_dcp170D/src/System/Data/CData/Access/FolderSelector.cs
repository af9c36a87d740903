/*
 * Offers a modal folder picker in the property grid, used by the Location property; the selected
 * path replaces the value.
 */
namespace System.Data.CData.Access {
  using System;
  using System.Windows.Forms;
  using System.ComponentModel;
  using System.Drawing.Design;
  
  public class FolderSelector : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      
      return UITypeEditorEditStyle.Modal;
    }
    
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      
      FolderBrowserDialog dialog = new FolderBrowserDialog();
      
      if ((dialog.ShowDialog() == DialogResult.OK)) {
        
        return dialog.SelectedPath;
      }
      
      // Any dialog result other than OK, such as cancelling, leaves the value unchanged.
      return value;
    }
  }
}
