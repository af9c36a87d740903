/*
 * Supplies the property-grid editor for the connection's About property by forwarding every edit
 * to the base editor's indexed EditValue with index 0.
 */
using System;
using ProviderCore;
using EvdeFen.Sql;

namespace System.Data.CData.XML
{
	/// Editor class for XMLConnection properties.
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutXMLConnectionTypeEditor : UITypeEditorBase
	{
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return this.EditValue(0, context, provider, value);
		}
	}

}
