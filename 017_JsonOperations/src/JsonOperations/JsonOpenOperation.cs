using System;
using System.Linq;
using System.Resources;
using System.Data.CData.JSON;

using System.Xml.XPath;

namespace JsonOperations
{
  /// <summary>
  /// Opens a JSON document from a URI or from text and returns its handle.
  /// </summary>
  internal class JsonOpenOperation : ICommand {
            /// 
               /// @sbcs.meta@
               /// <rsb:info desc="Begin reading or writing an Json document. ">
               /// <input name="uri" desc="An Json file URI. " />
               /// <input name="text" desc="JSON text. " />
               /// <input name="mode" desc="Indicates whether the file can be read or written." values="READ,WRITE" default="READ" required="true" />
               /// <output name="handle" desc="The handle of the specified Json reader or writer." />
               /// <output name="warning#" desc="The warnings of the specified Json reader or writer." />
               /// </rsb:info>               /// @sbcs.meta@
               /// 
         public String Describe(){
              String definition="<rsb:info desc='Begin reading or writing an Json document. '> <input name='uri' desc='An Json file URI. ' /><input name='text' desc='JSON text. ' /><input name='mode' desc='Indicates whether the file can be read or written.' values='READ,WRITE' default='READ' required='true' /><output name='handle' desc='The handle of the specified Json reader or writer.' /><output name='warning#' desc='The warnings of the specified Json reader or writer.' /></rsb:info>";return definition;
          }
          
         public void Execute(ICommandContext  context){
              String uri=context.PO("uri");
      		String text=context.PO("text");
      		String handle=null;
      		
      		if(OperationUtils.Op(uri) && OperationUtils.Op(text)) { throw new OperationException("Open","URI or Text must be supplied.");}
      		
      		if( !OperationUtils.Op(uri) ) { handle=JsonHandles.RegisterHandle(context, 1); } else if( !OperationUtils.Op(text) ) { handle=JsonHandles.RegisterHandle(context, 2); }
      		
      		context.We("handle", handle);
      		context.PO();
          }
          
  }

}
