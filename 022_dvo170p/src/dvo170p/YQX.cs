using System;

namespace dvo170p
{
	internal class YQX: PN
	{
		public string p()
		{	//desc
			string r = "<rsb:info desc='Get values from an XML document.'><input name='uri' desc='An XML file URI. ' /><input name='handle' desc='The handle of the specified XML reader.' /><input name='map:*' desc='This set of inputs contains one or more mappings of an attribute name and an XPath that specifies the value or values to retrieve from the XML document. For example, the attribute name map:item that has a value of /rss/channel/item will push an attribute named item with the value or values of the items returned from the XPath.' required='true'/><input name='repeatelement#' desc='The XPath to an element that is repeated in the document (for example, /rss/channel/item).'/><input name='repeatmode' desc='The push mode.' values='ITEM,ARRAY' def='ITEM'/><output name='*' desc='The elements and the attributes found within each item element.' /></rsb:info>";
			return r;
		}
		public void e(PvS a)
		{
			YPo document = YPP.F(a, a.lJ("handle"));
			PAl maps = oU.FT(a.lO(), "map:*");
			PCZ<string> repeatElements = new PCZ<string>(); 
			
			// Each repeatelement XPath expands into all matching nodes; an empty one adds a single
			// "" entry, meaning paths are taken from the document root.
			if (a.li("repeatelement") > 0) {
				for (int index = 0; index < a.li("repeatelement"); index++) {
					string repeatElement = oU.nF(a.Qp("repeatelement", index), "");
					if(oU.Pd(repeatElement)) {
						repeatElements.Add("");
					} else {
						repeatElements.P(YPP.M(document, repeatElement));
					}
				}
			} else {
				repeatElements.Add("");
			}
			// Any repeatmode other than ITEM, including ARRAY, selects array mode.
			bool itemMode = oU.nB(oU.nF(a.lJ("repeatmode"), "ITEM"), "ITEM");
			//for each repeated element
			for(int i = 0; i < repeatElements.P(); i++) {
				//if the repeated element does not end with a forward slash, add one so we can append the xpath to it.
				string basePath = repeatElements.w(i);
				// A trailing slash is needed so "/rss/channel/item[1]" plus "title" becomes
				// "/rss/channel/item[1]/title".
				if (oU.Pd(basePath) == false && basePath.EndsWith("/") == false) {
					basePath += "/";
				}

				PAY enumerator = maps.u();
				while(enumerator.Kv()) {
					string name = (string)enumerator.KB();
					string xpath = (string)maps.s(name);
					string value = YPP.c(document, basePath+xpath);
					//if mode is ITEM
					if(itemMode) {	//just push the current value
						// In ITEM mode a missing value is skipped, but in ARRAY mode "" is stored
						// so every array stays aligned by element index.
						if(value != null) { a.QB(name, value);}
					} else {	//if mode is ARRAY, collect all values within the same element and push an array
						a.Bg(name, value == null?"":value, i);
					}
				}
				//if mode is ITEM, push the values of this element
				if(itemMode) {a.lJ();}
			}
			//if mode is ARRAY, push the collected arrays
			if(itemMode == false) {a.lJ();}
		}
	}
}
