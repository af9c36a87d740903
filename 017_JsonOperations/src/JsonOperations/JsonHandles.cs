/*
 * Keeps JSON readers in a process-wide table keyed by string handles, so one operation can open a
 * document and later operations can reach it again. RegisterHandle opens a reader through
 * OpenReader, draws a fresh id from NextHandleId and passes the pair to the table under
 * handleLock. GetReader and LookupHandle fetch a reader back, and ReleaseHandle drops it.
 * ListNodes and GetNodeValue move the reader's source to a path, read from there and restore the
 * source in finally blocks, so calls that share one reader keep its position.
 */
using System;
using System.Linq;
using System.Resources;
using System.Data.CData.JSON;

namespace JsonOperations
{
  /// <summary>
  /// Keeps open JSON readers under string handles.
  /// </summary>
  internal class JsonHandles {
    /// <summary>
    /// Opens a JSON reader and registers it under a new handle.
    /// </summary>
        public static String RegisterHandle(ICommandContext  context, int  mode) {
            // The reader is opened before the lock is taken, so an open that throws leaves both
            // the table and the counter untouched.
            Object reader=OpenReader(context, mode);
            
            string handle;
            lock (handleLock) {
                // NextHandleId takes handleLock again; C# locks are reentrant for the same thread,
                // so this nested lock does not block.
                handle=NextHandleId();
                
                handles.Y(handle, reader);
            }
            return handle;
        }
        
    /// <summary>
    /// Releases the specified handle.
    /// </summary>
        public static void ReleaseHandle(String handle) {
            // A null or unknown handle throws ReaderException instead of being ignored, so
            // releasing the same handle twice fails the second time.
            if(handle!=null&&handles.ContainsKey(handle)) {
                lock (handleLock) {
                    
                    handles.S(handle);
                }
            } else {
                throw new ReaderException("The handle '"+handle+"' is invalid.");
            }
            
        }
        
         public static JsonReaderWrapper GetReader(ICommandContext context, String handle) {
              // Where Op(handle) is false, the stored object must be a JsonReaderWrapper or a mode
              // mismatch is reported; otherwise a new mode-1 reader is opened from the uri input
              // and returned without being registered.
              JsonReaderWrapper reader; object value;       if( !OperationUtils.Op(handle) ) {        value=LookupHandle(handle);        if(value is JsonReaderWrapper ) { reader=(JsonReaderWrapper)value;           } else {          throw new ReaderException("The mode is not matched. The handle is not a valid EJSON handle.");         }      } else {        reader=(JsonReaderWrapper)OpenReader(context,1);       }	return reader;
          }
          
          private static Object OpenReader(ICommandContext context, int mode) {
      		String uri=context.Pd(context.PO("uri"));
      		String text=context.PO("text");
      		
      		// Mode 2 reads the text input and skips the uri check; mode 1 needs the uri to pass
      		// it, or the 'handle or uri is required' error is thrown.
      		if( !OperationUtils.Op(uri) || mode==2 ) {
      			try{
      				JsonReaderWrapper reader=new JsonReaderWrapper();
      				reader.SetStrict(true);
      				
      				// Mode 1 hands the resolved uri to SetValue and advances once with MoveNext;
      				// mode 2 hands the raw text to SetKey and calls Skip.
      				if(mode==1) {
      					reader.SetValue(uri);
            				reader.MoveNext();
                      		} else if(mode==2) {
      					reader.SetKey(text);
      					reader.Skip();
                      		} else {
                              throw new ReaderException("Unknown open mode");
      				}
      				Object result=reader;
      				return result;
      			}catch(OperationException oe){
      				
                      		// OperationException is rethrown unchanged; any other exception
                      		// becomes a ReaderException whose message starts with 'Opening the
                      		// Json file failed.'
                      		throw oe;
      			}catch(Exception ex){
      				
      				throw new ReaderException("Opening the Json file failed. "+OperationUtils.mN(ex));
      			}
      		} else {
      			throw new ReaderException("The attribute handle or uri is required by the current operation.");
      		}
            }
            
            private static String NextHandleId() {
                String id;lock (handleLock) {
                  String candidate=null;
            	// Ids are the decimal form of a counter that only grows, the first being "1"; any
            	// id already in the table is passed over.
            	while(candidate==null || handles.ContainsKey(candidate)) { candidate=""+(++handleCounter); }
            	id=candidate;
            }
            return id;
	}
	private static Object LookupHandle(String handle) {
    		Object value;lock(handleLock) {
    			if(handle!=null&&handles.ContainsKey(handle)) {
    				value=handles.q(handle);
    				}else{
    				throw new ReaderException("The handle '"+handle+"' is invalid.");
    				}
    		}
    		return value;
    	}

        
        
               /// Lists the nodes found at <paramref name="path"/> in the document
               /// of <paramref name="reader"/>. Each node is represented by an object
               /// holding its name, kind, value and path.
      	public static ColumnList<JsonNode>  ListNodes(JsonReaderWrapper reader, String  path) {
      		if(reader==null) {
      			throw new ReaderException("Reader must be set");
      			}
      		ColumnList<JsonNode> nodes=new ColumnList<JsonNode>();
      		// The current source is saved here and restored in finally, so the caller's position
      		// survives both normal returns and exceptions.
      		String savedSource=reader.GetStringValue();
      		try{
      			// A path that fails this check or HasKey yields an empty list, not an error.
      			if( !OperationUtils.Op(path) && reader.HasKey(path) ) {
      				reader.SetSource(path);
            			// A path ending in '/' lists its children: at depth 1 they are read by
            			// index, otherwise by item name. Any other path gives one node for the
            			// path itself.
            			if(path.EndsWith("/")) {
      					int depth=reader.GetDepth();
      					if(depth==1) {
      						AddIndexedNodes(nodes, reader, path);
      					} else {
      						int count=reader.GetCount();
      						if(count>0) {
        							for(int index=0; index<count; ++index) {
        								JsonNode node=new JsonNode();
        								 
        								String itemName=reader.GetItemName(index);
        								// Each child is entered by name and left with "..", so the
        								// next iteration starts from the parent again.
        								reader.SetSource(itemName);
      									node.SetName(reader.GetCurrent());
      									node.SetKind(reader.GetTokenType());
      									node.SetValue(reader.GetRaw());
      									node.SetPath(reader.GetStringValue());
      									nodes.Add(node);
        								
        								reader.SetSource("..");
        							}
      						} else {
      							// A container with no children gives a single node named "@"
      							// describing the container itself.
      							JsonNode node=new JsonNode();
      							node.SetName("@");
      							node.SetKind(reader.GetTokenType());
      							node.SetValue(reader.GetRaw());
      							node.SetPath(reader.GetStringValue());
      							nodes.Add(node);
      						}
      					}
      				} else {
      					JsonNode node=new JsonNode();
      					node.SetName(reader.GetCurrent());
      					node.SetKind(reader.GetTokenType());
      					node.SetValue(reader.GetRaw());
      					node.SetPath(path);
      					nodes.Add(node);
      				}
      			}
      		}finally{
      			reader.SetSource(savedSource);
      		}
      		ColumnList<JsonNode> result=nodes;
      		
                      return result;
          }
          private static void AddIndexedNodes(ColumnList<JsonNode>  nodes, JsonReaderWrapper  reader, String  path) {
      		
      			// Indexes start at 1 and stop at the first index HasKey rejects, so a gap ends the
      			// list: with [1] and [2] present but [3] missing, two nodes are added.
      			for(int index=1;true;index++) {
      				String itemPath=IndexPath(path, index);
      				if(reader.HasKey(itemPath)) {
      					reader.SetSource(itemPath);
      					JsonNode node=new JsonNode();
      					String name="["+index+"]";
      					node.SetName(name);
      					node.SetKind(reader.GetTokenType());
      					node.SetValue(reader.GetRaw());
      					node.SetPath(reader.GetStringValue());
      					nodes.Add(node);
      				} else {
      					break;
      				}
            }
          }
          private static String IndexPath(String  path, int  index) {
      		
                      // For example, ("/json/items/", 2) gives "/json/items/[2]", and
                      // ("/json/items", 2) gives the same result because the slash is added.
                      String result;if(path.EndsWith("/")) {
      			result=path+"["+index+"]";
      			
      		} else {
      			result=path+"/["+index+"]";
      		}
      		
                      return result;
          }
        
               /// Attempts to extract the node indicated by <paramref name="path"/> from
               /// the current document, returning the value of the node. Returns null
               /// if no node is found.
      	public static String  GetNodeValue(JsonReaderWrapper  reader, String  path) {
      		if(reader==null) {
      			throw new ReaderException("Reader must be set");
      			}
                      String value;String savedSource=reader.GetStringValue();
      		try{
      			if( !OperationUtils.Op(path) && reader.HasKey(path) ) {
      				reader.SetSource(path);
      				value=reader.GetRaw();
      				// Returning inside try still runs the finally below, so the source is restored
      				// on this path too.
      				return value;
      			}
      		}finally{
      			reader.SetSource(savedSource);
      		}
                      // Reached only when the path fails the check or HasKey, so null is returned.
                      value=null;
      		
                      return value;
          }

        /// <summary>
        /// Static state shared by every operation in the process; handleLock guards both the
        /// counter and the table.
        /// </summary>
        private static int handleCounter=0;
        private static ObjectDictionary handles=new ObjectDictionary();
        private static Object handleLock=new Object();
  }

}
