using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Resources;
using System.Data.CData.JSON;


namespace JsonOperations
{
  /// <summary>
  /// Retrieves a JSON document and reports the columns found in its rows.
  /// </summary>
    internal class JsonGetOperation: HttpRequestHandler,ICommand,IRowProcessor  {
      
    	internal String PathDelimiter="|";
      internal int  MaxRows=0;
          internal ColumnTypes  ColumnTypes=new ColumnTypes();
            
        internal ResultMap<String, int>  ColumnIndexes=new ResultMap<string, int>();
           internal int  RowCount=0; 
          
        internal String[]
      ColumnNames=null;
         
       

        
        
             /// 
               /// @sbcs.meta@
               /// <rsb:info desc="Get, put, or post an XML file using the specified URI.">
               /// <ns name="http://www.melmetro.com/ns?JsonOps/v2/"/>
               /// <sbcs.import ref="HttpRequestHandler.ConnectionInputs"/>
         /// <sbcs.import ref="HttpRequestHandler.OAuthInputs"/>
               /// <input name="uri"     desc="The URI of the JSON resource to retrieve and parse."/>
               /// <input name="text"    desc="JSON text."/>
               /// <input name="user"                       desc="The username used for authentication." />
               /// <input name="password"                   desc="The password used for authentication." />
               /// <input name="authscheme"                 desc="The authorization method to use. Only relevant if user and password are provided." values="BASIC,DIGEST,NONE,NTLM,NEGOTIATE" default="BASIC" />
               /// <input name="kerberostoken"              desc="The kerberos token used for authentication." />
               /// <input name="paramname#"                 desc="The name for each parameter to pass with the request."/>
               /// <input name="paramvalue#"                desc="The value for each parameter to pass with the request."/>
               /// <input name="cookie:*"                   desc="Any cookies that should be added to the request." />
               /// <input name="method"                     desc="The HTTP method to use." values="GET, POST, PUT, DELETE, MERGE" default="GET"/>
                              /// <input name="data"                       desc="Data to include in the put or the post. To post a file use a file:// URI." default="" />
               /// <input name="contenttype"                desc="The content type of the post. Relevant only if data is specified." default="" />
               /// <input name="pathdelimiter"              desc="The delimiter to use when creating attributes to replace xpath and index chars (/ and [)."/>
               /// <input name="repeatelement#"             desc="The path to the element that you want to use as a row that is repeated in the document (for example, /json/channel/item)." default="/" />
               /// <input name="subrepeatelement#"          desc="The XPath of the sub-repeat element."/>
               /// <input name="indexparentnodes"           desc="Multiple occurrences of the same element will be indexed if this is set to true.  If set to false, multiple occurrences will be combined into an array." default="TRUE" values="TRUE, FALSE"/>
               /// <input name="resultcodexpath"            desc="The XPath of the result code element in the response."/>
               /// <input name="resultsuccesscode"          desc="The success code of the value located at resultcodexpath that is used to verify and identify the request as being successful."/>
               /// <input name="errormsgxpath"              desc="The XPath of the error message returned in the response."/>
               /// <input name="pagesize"                   desc="Specifies the number of items to queue before pushing." />
               /// <input name="rowscandepth"               desc="The number of rows to scan when determining columns for the table." />
               /// <input name="sorttablecolumns"         desc="Specifies whether to sort table columns alphabetically or to maintain the order they are listed in the XML."/>
               /// <output name="*"                     desc="The elements and the attributes found within each item element." />
               /// </rsb:info>
               /// @sbcs.meta@
               /// 
          public String Describe(){
              String definition="<rsb:info desc='Get, put, or post an XML file using the specified URI.'> <ns name=http://www.melmetro.com/ns?JsonOps/v2/>"+HttpRequestHandler.ConnectionInputs+HttpRequestHandler.OAuthInputs+"<input name=uri     desc='The URI of the JSON resource to retrieve and parse.'/><input name=text    desc='JSON text.'/><input name=user                       desc='The username used for authentication.' /><input name=password                   desc='The password used for authentication.' /><input name=authscheme                 desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' /><input name=kerberostoken              desc='The kerberos token used for authentication.' /><input name=paramname#                 desc='The name for each parameter to pass with the request.'/><input name=paramvalue#                desc='The value for each parameter to pass with the request.'/><input name=cookie:*                   desc='Any cookies that should be added to the request.' /><input name=method                     desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/><input name=data                       desc='Data to include in the put or the post. To post a file use a file:// URI.' default='' /><input name=contenttype                desc='The content type of the post. Relevant only if data is specified.' default='' /><input name=pathdelimiter              desc='The delimiter to use when creating attributes to replace xpath and index chars (/ and [).'/><input name=repeatelement#             desc='The path to the element that you want to use as a row that is repeated in the document (for example, /json/channel/item).' default='/' /><input name=subrepeatelement#          desc='The XPath of the sub-repeat element.'/><input name=indexparentnodes           desc='Multiple occurrences of the same element will be indexed if this is set to true.  If set to false, multiple occurrences will be combined into an array.' default='TRUE' values='TRUE, FALSE'/><input name=resultcodexpath            desc='The XPath of the result code element in the response.'/><input name=resultsuccesscode          desc='The success code of the value located at resultcodexpath that is used to verify and identify the request as being successful.'/><input name=errormsgxpath              desc='The XPath of the error message returned in the response.'/><input name=pagesize                   desc='Specifies the number of items to queue before pushing.' /><input name=rowscandepth               desc='The number of rows to scan when determining columns for the table.' /><input name=sorttablecolumns         desc='Specifies whether to sort table columns alphabetically or to maintain the order they are listed in the XML.'/><output name='*'                     desc='The elements and the attributes found within each item element.' /></rsb:info>";return definition;
          }
          
		
         public void Execute(ICommandContext  context){
              //set the rowscandepth
      	this.MaxRows=OperationUtils.S(context.PO("RowScanDepth"), 100);
      	
      	//set the pagesize
      	int pageSize=OperationUtils.S(context.PO("PageSize"), 1000);
      	if(this.MaxRows<pageSize) {
      		pageSize=this.MaxRows;
      		}	//adjust pagesize as necessary
      		
      	PathDelimiter=OperationUtils.bQ(context.PO("pathdelimiter"), "|").Substring(0,1);
      	
      	this.Processor=new DocumentParser(context);
      	this.Processor.ii(this);
      	this.Processor.iL(pageSize);
      	this.Processor.F(true);
      	this.Processor.o(false);
      	this.Processor.ij(false);
      	this.Processor.ix(PathDelimiter[0]);
      	this.Processor.x(true);
      	this.Processor.p(true);
      	
      	//set the filter to allow only the relevant element types
      	ObjectDictionary xpaths=new ObjectDictionary();
         	
      	if(!OperationUtils.Op(context.PO("resultcodexpath"))) {
      		xpaths.Y(context.PO("resultcodexpath"), "resultcodexpath");
      	}
      	if(!OperationUtils.Op(context.PO("resultsuccesscode"))) {
      		xpaths.Y(context.PO("resultsuccesscode"), "resultsuccesscode");
      	}
      	if(!OperationUtils.Op(context.PO("errormsgxpath"))) {
      		xpaths.Y(context.PO("errormsgxpath"), "errormsgxpath");
      	}
      	ItemList<String> repeatElements=new ItemList<String>();
      	for(int index=0; index<context.Ph().PA("repeatelement"); ++index) {
      		repeatElements.Add(context.Wr("repeatelement", index));
      	}
      	this.Processor.D(OperationUtils.bb(context.PO("indexparentnodes"), true));
      	ItemList<String> subRepeatElements=new ItemList<String>();
      	for(int index=0; index<context.Ph().PA("subrepeatelement"); ++index) {
      		subRepeatElements.Add(context.Wr("subrepeatelement", index));
      	}
      	this.Processor.a(subRepeatElements);
      	this.Processor.o(xpaths, repeatElements, OperationUtils.bb(context.PO("getallrepeatelementtags"), true));
      	
      	ExecuteRequest(context);
      	if(LastError!=null) { throw LastError; }
      	
      	ResultMap<String, ColumnList<String>> results=this.Processor.k();
      	
      	if(results.ContainsKey("resultcodexpath")) {
      		if(!results.S("resultcodexpath").o(0).ToLower().Equals(context.PO("resultsuccesscode").ToLower())) { throw new OperationException("XMLGetOps", results.S("errormsgxpath").o(0)); }
      	} else if(results.ContainsKey("errormsgxpath")) {
      		throw new OperationException("XMLGetOps", results.S("errormsgxpath").o(0));
      	}
      	
      	
      	WriteColumns(context);
          }
          
		
         public void Initialize(ICommandContext  context){
              
          }
          
         public void PushRows(ItemList<DataRow2>  rows){
              RowEnumerator<DataRow2> enumerator=rows.D();
      	try{
      		while(enumerator.MoveNext()){
      			
      		DataRow2 row=enumerator.get_Current();
      		RowCount++;
      		if(this.MaxRows>0 && RowCount>this.MaxRows) { this.Cancel(); break; }
      		
      		if(ColumnNames==null) {
      			//load the column names from the first row
      			ColumnNames=new String[row.Pn().J()];
      			KeyEnumerator keys=OperationUtils.mC(row.Pn());
      			while(keys.db()) {
      				String columnName=(String)keys.de();
      				ColumnNames[(int)row.Pn().q(columnName)]=columnName;
      			}
      			}
      		
      		for(int column=0; column<ColumnNames.Length; ++column){
      			if(row.PA(column)>1) {
      				
      				if(!ColumnIndexes.ContainsKey(ColumnNames[column]))
      					ColumnIndexes.t(ColumnNames[column], column);
      				
      				ColumnTypes.B(ColumnNames[column], "string");
      			}
      			
      			String value=row.Wi(column, 0);
      			bool quoted=false;
      			if(value!=null && ColumnTypes.t(ColumnNames[column]).Equals("string")) {
      				int length=value.Length;
      				if(length>0 && value[0]=='"' && value[length-1]=='"') {
      					value=PathHelper.o(value, 1, length-1);
      					quoted=true;
      				}
      			}
      			String inferredType= ColumnTypes.t(ColumnNames[column],value);
      			if(quoted && (inferredType.Equals("integer") || inferredType.Equals("double") || inferredType.Equals("long") || inferredType.Equals("boolean"))) {
      				ColumnTypes.B(ColumnNames[column], "string");
      			}
      			}
      		}
      	}finally{
      		if(enumerator!=null){
      			enumerator.Dispose();
      			}
      	}
          }
          
		
               /// Writes out the columns for the table after receiving the first N rows.
      	private void WriteColumns(ICommandContext  context){
      		
      		if(ColumnNames==null) { return; }	//no rows, no columns
      		if(OperationUtils.bb(context.PO("sorttablecolumns"),true))
      			ColumnNames=OperationUtils.yv(ColumnNames);
      		for(int column=0; column<ColumnNames.Length; ++column){
      			
      			context.PW().Pi("*");
      			context.We("ColumnName", ToColumnName(ColumnNames[column]));
      			context.We("TableName", context.PO("TableName"));
      			context.We("IsKey", "false");
      			context.We("SystemDataType", ColumnTypes.t(ColumnNames[column]));
            			context.We("Required", "false");
      			context.We("IsReadOnly", "false");
      			context.We("Description", "This is a generated column, no description is available.");
      			context.We("other:xPath", ToXPath(ColumnNames[column]));
      			
      			
      			if(ColumnIndexes.ContainsKey(ColumnNames[column])) {
      				context.We("other:valueFormat", "delimited");
      				
      				}
      				
      			context.We("@isschema", "true");
                context.PO();   
                }
      	}
      	private String ToColumnName(String  path){
              
              String name;if(path.StartsWith(PathDelimiter)) { path=PathHelper.c(path, PathDelimiter.Length); }
      		path=OperationUtils.T(path, PathDelimiter, "_");
                      name=OperationUtils.Od(path);
                      
                      
                      return name;
          }
          private String ToXPath(String  path){
              
              String xpath;if(path.IndexOf('.')>=0) {
      			PathBuilder builder=new PathBuilder();
      			String[] parts=OperationUtils.bL(path, PathDelimiter);
      			for(int index=0; index<parts.Length; ++index) {
      				if(parts[index].IndexOf('.')>=0) {
      					
      					builder.dX("['").dX(parts[index]).dX("']");
      				} else if(OperationUtils.mg(parts[index])) {
      					builder.dX("[").dX(parts[index]).dX("]");
      				} else {
      					builder.dX(parts[index]);
      				}
      				
      				if(index<parts.Length-1) { builder.dX("/"); }
      			}
      			
      			xpath=builder.ToString();
      		} else {
      			xpath=OperationUtils.T(path, PathDelimiter, "/");
      		
      		}
      		
      		
                      return xpath;
          }
        
  }

}
