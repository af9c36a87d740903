using System;
using System.Resources;
using System.Data.CData.JSON;

namespace JsonOperations
{
  /// <summary>
  /// Holds the name, kind, value and path of a JSON node.
  /// </summary>
  internal class JsonNode {

               /// Creates an empty object.
      	public JsonNode()
      	 {
      	 		    	}
      	 
               /// Creates a new object with the given name and value.
      	public JsonNode(String  name, String  value)
      	 {
      	 		this.name=name;
      		this.value=value;
      		kind="";
      		path="";
      	 }

    	
    
  
               /// Gets this node's path.
      	public String  GetPath()
       	 {
              String result=path;return result;
          }
          
		
               /// Sets this node's path.
      	public void SetPath(String  value)
       	 {
                      path=value;
          }
          
          
               /// Gets this node's kind.
      	public String  GetKind()
       	 {
              String result=kind;return result;
          }
          
		
               /// Sets this node's kind.
      	public void SetKind(String  value)
       	 {
                      kind=value;
          }
          
          
               /// Sets this node's value.
      	public void SetValue(String  value)
       	 {
                      this.value=value;
          }
          
          
               /// Gets this node's name.
      	public String  GetName()
       	 {
              String result=this.name;return result;
          }
          
		
               /// Sets this node's name.
      	public void SetName(String  value)
       	 {
                      this.name=value;
          }
        
        // The short names JsonReaderWrapper reads a child by (GetItemName, GetItemValue).
        public String B() { return name; }
        public String k() { return value; }
        private String name=null;
    private String kind=null;
    private String path=null;
    private String  value=null;
  }

}
