/*
 * Runs an XPath against an XML document and, for each match, sets "xpath" with a.QB and then calls
 * a.lJ(). With a handle, the document opened under that handle is searched directly. Without one,
 * the document cached in "_xml" is used, or a new one is loaded from uri or text. During the loop
 * that document is stored under "_xml" and moved to each match with dH, and afterwards the old
 * cache entry is put back and any handle is passed to YPP.F.
 */
using System;

namespace dvo170p
{
	internal class YQf: PN
	{
		public string p()
		{	//desc
			string r = "<rsb:info desc='Loop from an XML document.'><input name='uri' desc='An XML file URI. ' /><input name='handle' desc='The handle of the specified XML reader.' /><input name='xpath' desc='The XPath of the specified segment.' required='true'/><output name='xpath' desc='The XPaths that match the specified input.' /></rsb:info>";
			return r;
		}
		public void e(PvS a)
		{
			String handle = a.lJ("handle");
			PCZ<string> matches;
      		int index;

			/////////
			//Checks if a doc has been loaded in dom mode and runs the 
			//xpath against that. In that case it will not need the file and 
			//won't load it
			/////////
      		if (!oU.Pd(handle))
      		{
      			matches = YPP.M(YPP.F(a, handle), a.lJ("xpath"));
				
				for (index = 0; index < matches.P(); index++)
					{
						a.QB("xpath", matches.w(index));
						a.lJ();
					}
      		}
			else
			{
			///////////////////////////////////////
			//start search
			///////////////////////////////////////
			 Object oldCachedCollection = a.lt("_xml");
			 // The cached object is reused only while dC reports that it matches the given uri or
			 // text; otherwise the source is loaded again.
			 YPo document = (YPo) oldCachedCollection; 
			 String uri;
			 String text;

			///////////////////////////////////////
			//Try to scan for any new parameters
			///////////////////////////////////////

				//File
                 uri = a.lJ("uri");
    
    			//text
                 text = a.lJ("text");

				if(oU.Pd(uri) == false)
				{
					if((document == null) || (!document.dC(uri)))
					{
						// The first argument to YPP.D is 1 for a uri source and 3 for a text
						// source, and the handle it returns is kept so the finally block can pass
						// it to YPP.F.
						handle = YPP.D(1, uri, a.lJ("schemafile"), a) ;
						document =YPP.F(a, handle);
					}
				}
				else if (!oU.Pd(text))
				{
					if((document == null) || (!document.dC(text)))
					{
						handle = YPP.D(3, text, a.lJ("schemafile"), a);
				
						document =YPP.F(a, handle);
					}
				}
				else
				{
					//No new parameters
					if (document == null)
						{
							throw new IM("DOMSearch", "Unable to find XML object, make sure the file has been loaded.");
						}
				}

				try
				{
					String root = null;

						///////////////////////////////////////////////
						//run the search
						///////////////////////////////////////////////
						root = handle == null ? document.Kg() : "/"; 

						// root is document.Kg() only when handle is still null, meaning the cached
						// document was reused; after a load it is "/". The xpath is joined to root
						// by XPathCombine.
						matches = YPP.M(document, XPathCombine(root, a.lJ("xpath")));
						a.Qi("_xml", document);

						try
						{
						//////////////////////////////
						//Iterate response
						//////////////////////////////
						for (index = 0; index < matches.P(); index++)
						{
							// Moving to each match before the push and back to root afterward
							// leaves the document positioned on the current match while that
							// output is handled.
							document.dH(matches.w(index));

							a.QB("xpath", matches.w(index));
							a.lJ();
							if (root != null)
								document.dH(root);
						}

						}
					 finally
						 {
						if (root != null)
							document.dH(root);
						// Restoring the previous "_xml" value means a nested search cannot leave
						// its own document behind for the caller.
						a.Qi("_xml", oldCachedCollection);
					}
					 }
				finally
				{
			//release the doc based on handle
					if (handle != null) YPP.F(handle);
				}
		}
		}
	
		/// <summary>
		/// Examples: ("/a", "b") gives "/a/b", ("/a/", "b") gives "/a/b" and ("/a", "/c") gives
		/// "/c". When oU.Pd holds for basePath, xpath is returned; when it holds for xpath,
		/// basePath is returned.
		/// </summary>
		private String XPathCombine(String basePath, String xpath)
		{
			String result;
    
			if(oU.Pd(basePath)) {
				result = xpath;
			} else if(oU.Pd(xpath)) {
				result = basePath;
			} else if (xpath.StartsWith("/")) {
				result = xpath;
			} else if (basePath.EndsWith("/") == false) {
				result = basePath + "/" + xpath;
			} else {
				result = basePath + xpath;
			}
			return result;
		}
	}
}
