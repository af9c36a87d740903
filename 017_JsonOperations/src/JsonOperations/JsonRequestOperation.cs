/*
 * Runs a JSON request through the inherited HttpRequestHandler and turns the response into output
 * rows. Execute copies the command inputs into a DocumentParser, registers itself as the parser's
 * row processor, and then calls ExecuteRequest, which feeds the body into the parser. The parser
 * hands finished rows to PushRows, which copies each one into an output, optionally adds a running
 * row count and response headers, and pushes it through the stored Context. After the request, a
 * stored parse error is thrown, and then the result-code and error-message results are checked.
 */
using System;

namespace JsonOperations
{
	internal class JsonRequestOperation : HttpRequestHandler, ICommand, IRowProcessor
	{
		/// <summary>
		/// Set from pushrowsnext; when true, each row gets rows@next holding the running row count.
		/// </summary>
		internal bool PushRowsNext = false;
		/// <summary>
		/// True when at least one pushresponseheader input is given.
		/// </summary>
		internal bool PushResponseHeaders = false;
		/// <summary>
		/// Counts rows pushed by this instance across all PushRows batches; Execute never resets
		/// it.
		/// </summary>
		internal int RowCount = 0;
		/// <summary>
		/// Kept so that PushRows can read inputs and create and push outputs.
		/// </summary>
		internal ICommandContext Context;

		public string Describe()
		{
			string a = "<rsb:info desc='Get, put, or post a JSON file using the specified URI.'> <ns name=http://www.jsonops.example/ns?JsonOps/v2/>" + HttpRequestHandler.ConnectionInputs + HttpRequestHandler.OAuthInputs + "<input name=uri     desc='The URI of the JSON resource to retrieve and parse.'/><input name=text    desc='JSON text.'/><input name=user                       desc='The username used for authentication.' /><input name=password                   desc='The password used for authentication.' /><input name=authscheme                 desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' /><input name=kerberostoken              desc='The kerberos token used for authentication.' /><input name=paramname#                 desc='The name for each parameter to pass with the request.'/><input name=paramvalue#                desc='The value for each parameter to pass with the request.'/><input name=cookie:*                   desc='Any cookies that should be added to the request.' /><input name=method                     desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/><input name=data                       desc='Data to include in the put or the post. To post a file use a file:// URI.' default='' /><input name=contenttype                desc='The content type of the post. Relevant only if data is specified.' default='' /><input name=repeatelement#             desc='The path to the element that you want to use as a row that is repeated in the document (for example, /json/channel/item).' default='/' /><input name=subrepeatelement#          desc='The XPath of the sub-repeat element.'/><input name=indexparentnodes           desc='Multiple occurrences of the same element will be indexed if this is set to true.  If set to false, multiple occurrences will be combined into an array.' default='TRUE' values='TRUE, FALSE'/><input name=getallrepeatelementtags    desc='Whether to get all elements under repeatelement regardless of whether or not they are specified in the elementmap or elementarraymap.' default='TRUE' values='TRUE, FALSE'/><input name=pathdelimiter              desc='The delimiter to use when creating attributes to replace xpath and index chars (/ and [).'/><input name=elementmappath#            desc='The XPath to the subelement that you want to specify as columns within your chosen row. This can be relative to the item (for example, title) or absolute (for example, /rss/@version).'  default='' /><input name=elementmapname#            desc='The name of the chosen elementmappath. The elementmapname input can be used to give a name to the XPath chosen in elementmappath.'  default='' /><input name=elementarraymappath#       desc='The XPath to the element that you want to specify as an array.'/><input name=elementarraymapname#       desc='The name of the chosen elementarraymappath.  The elementarraymapname input can be used to give a name to the XPath chosen in elementarraymappath.'/><input name=aggregateformat            desc='The format to use with aggregate values.' values='json, xml' default='json'/><input name=aggregatepath#             desc='The XPath to the element that you want to return as an aggregate.'/><input name=aggregatename#             desc='The name of the chosen aggregate.  The aggregatename input can be used to give a name to the aggregate XPath chosen in aggregatexpath.'/><input name=delimitedpath#             desc='The XPath to the element that you want to return as a delimited list.'/><input name=delimitedname#             desc='The name of the chosen delimited list.  The delimitedname input can be used to give a name to the delimited list XPath chosen in delimitedxpath.'/><input name=fielddelimiter             desc='The field delimiter to use when creating a delimited list. default=','/><input name=primitivecollectionmode    desc='The collection mode for primitive types.' values='pusheachentry, pushasdelimited, pushwithindex' default='pusheachentry'/><input name=maxarraydepth              desc='Specifies the maximum depth within an array to push.' /><input name=pushprefix                 desc='The prefix to be prepended to each item attr that is pushed.'  default=''/><input name=resultcodexpath            desc='The XPath of the result code element in the response.'/><input name=resultsuccesscode          desc='The success code of the value located at resultcodexpath that is used to verify and identify the request as being successful.'/><input name=errormsgxpath              desc='The XPath of the error message returned in the response.'/><input name=usevectoritems             desc='Specifies whether to use vector items instead of hash items.'  default='FALSE' values='TRUE, FALSE'/><input name=trimstartingparentindexes  desc='Specifies whether to trim starting parent indexes.  Only valid when indexparentnodes is TRUE.  Specifically value when working with multi-dimensional arrays that are the repeat element.'  default='FALSE' values='TRUE, FALSE'/><input name=pushemptyarrayobjects      desc='Specifies whether to push empty objects within multi-dimensional arrays.'  default='FALSE' values='TRUE, FALSE'/><input name=pushmissingarrayelements   desc='Specifies whether to push a null value for elements that don't exist in one object of an array but exist in others.'  default='FALSE' values='TRUE, FALSE'/><input name=includezeroindexes         desc='Specifies whether to keep zero indexes, instead of stripping them out.'  default='FALSE' values='TRUE, FALSE'/><input name=flattenrepeatelementdepth  desc='Specifies the depth within the repeat element that the underlying elements will be flattened. Any depths greater will return the object or array.' /><input name=pushrepeatelementorder     desc='Specifies whether to push the repeat element order.'  default='FALSE' values='TRUE, FALSE'/><input name=parsedata                  desc='Specifies whether to parse the response data.  This is useful when performing a test connection.'  default='TRUE' values='TRUE, FALSE'/><input name=pagesize                   desc='Specifies the number of items to queue before pushing.' /><input name=pushrowsnext               desc='Specifies whether rows@next will be pushed in the output using the push count.' /><input name=pushRepeatElementName      desc='Specifies whether to push the repeatElementName attribute containing the name of the repeat element object name.' /><input name=pushRepeatElementAttrName  desc='The element name to use when pushRepeatElementName = true;' default='json:repeatElementName' /><input name=pushresponseheader#        desc='The name of the Response header to push to output.' /><output name='*'                     desc='Objects found.' /></rsb:info>";
			return a;
		}

		public void Execute(ICommandContext a)
		{
			this.Context = a;
			// With parsedata false, the request runs without configuring a parser here, and the
			// error and result-code checks below are skipped.
			bool u = OperationUtils.ParseBool(a.GetInput("parsedata"), true);
			if (!u)
			{
				ExecuteRequest(a);
				return;
			}
			else
			{
				PushResponseHeaders = a.GetInputCount("pushresponseheader") > 0;
				PushRowsNext = OperationUtils.ParseBool(a.GetInput("pushrowsnext"), false);
				// The parser is built from the same context and is the object that the base
				// class's PushText and Complete feed.
				Processor = new DocumentParser(a);
				Processor.SetRowProcessor(this);
				// pagesize defaults to 1000; maxarraydepth and flattenrepeatelementdepth below
				// both default to -1.
				Processor.SetPageSize(OperationUtils.ParseInt(a.GetInput("pagesize"), 1000));
				Processor.SetUseVectorItems(OperationUtils.ParseBool(a.GetInput("usevectoritems"), false));
				Processor.SetPushPrefix(OperationUtils.DefaultIfEmpty(a.GetInput("pushprefix"), ""));
				Processor.SetPushRepeatElementOrder(OperationUtils.ParseBool(a.GetInput("pushrepeatelementorder"), false));
				// Only the first character of pathdelimiter is used, with '_' as the default; for
				// example, '::' gives ':'.
				Processor.SetPathDelimiter(OperationUtils.DefaultIfEmpty(a.GetInput("pathdelimiter"), "_")[0]);
				Processor.SetPushRepeatElementName(OperationUtils.ParseBool(a.GetInput("pushrepeatelementname"), false), OperationUtils.DefaultIfEmpty(a.GetInput("pushrepeatelementattrname"), "json:repeatElementName"));
				ObjectDictionary c = new ObjectDictionary();
				// Each path list must pair one-to-one with its name list, or the command fails
				// before any request is made. In each map the path is the key and the name is the
				// value.
				u = a.GetInputCount("elementmappath") == a.GetInputCount("elementmapname");
				if (!u)
				{
					throw new OperationException("JSONGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
				}

				int e;
				for(e = 0; e < a.GetInputs().GetCount("elementmappath"); e++)
				{
					c.Put(a.GetInputAt("elementmappath", e), a.GetInputAt("elementmapname", e));
				}

				ObjectDictionary i = new ObjectDictionary();
				u = a.GetInputCount("elementarraymappath") == a.GetInputCount("elementarraymapname");
				if (!u)
				{
					throw new OperationException("JSONGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
				}

				for(e = 0; e < a.GetInputCount("elementarraymappath"); e++)
				{
					i.Put(a.GetInputAt("elementarraymappath", e), a.GetInputAt("elementarraymapname", e));
				}

				// The array map goes to the parser directly, while the element map waits for
				// Configure.
				Processor.SetElementArrayMap(i);
				Processor.SetFlattenRepeatElementDepth(OperationUtils.ParseInt(a.GetInput("flattenrepeatelementdepth"), -1));
				ObjectDictionary k = new ObjectDictionary();
				u = a.GetInputCount("aggregatepath") == a.GetInputCount("aggregatename");
				if (!u)
				{
					throw new OperationException("JSONGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
				}

				for(e = 0; e < a.GetInputCount("aggregatepath"); e++)
				{
					k.Put(a.GetInputAt("aggregatepath", e), a.GetInputAt("aggregatename", e));
				}

				Processor.SetAggregateMap(k);
				// An empty aggregateformat falls back to the parser's own default.
				Processor.SetAggregateFormat(OperationUtils.DefaultIfEmpty(a.GetInput("aggregateformat"), DocumentParser.DefaultAggregateFormat));
				ObjectDictionary l = new ObjectDictionary();
				u = a.GetInputCount("delimitedpath") == a.GetInputCount("delimitedname");
				if (!u)
				{
					throw new OperationException("JSONGetOps", "You must specify an delimitedpath for each delimitedname, and vice versa.");
				}

				for(e = 0; e < a.GetInputCount("delimitedpath"); e++)
				{
					l.Put(a.GetInputAt("delimitedpath", e), a.GetInputAt("delimitedname", e));
				}

				Processor.SetDelimitedMap(l);
				Processor.SetFieldDelimiter(OperationUtils.DefaultIfEmpty(a.GetInput("fielddelimiter"), ","));
				Processor.SetMaxArrayDepth(OperationUtils.ParseInt(a.GetInput("maxarraydepth"), -1));
				Processor.SetIncludeZeroIndexes(OperationUtils.ParseBool(a.GetInput("includezeroindexes"), false));
				// The result code, success code and error message inputs join the element map
				// under fixed names, so their values come back under those keys in GetResults
				// below.
				u = OperationUtils.IsNullOrEmpty(a.GetInput("resultcodexpath"));
				if (!u)
				{
					c.Put(a.GetInput("resultcodexpath"), "resultcodexpath");
				}

				u = OperationUtils.IsNullOrEmpty(a.GetInput("resultsuccesscode"));
				if (!u)
				{
					c.Put(a.GetInput("resultsuccesscode"), "resultsuccesscode");
				}

				u = OperationUtils.IsNullOrEmpty(a.GetInput("errormsgxpath"));
				if (!u)
				{
					c.Put(a.GetInput("errormsgxpath"), "errormsgxpath");
				}

				// repeatelement and subrepeatelement entries are kept in input order, and empty
				// entries are added as they are.
				ItemList<string> n = new ItemList<string>();
				for(e = 0; e < a.GetInputs().GetCount("repeatelement"); e++)
				{
					n.Add(a.GetInputAt("repeatelement", e));
				}

				ItemList<string> o = new ItemList<string>();
				for(e = 0; e < a.GetInputs().GetCount("subrepeatelement"); e++)
				{
					o.Add(a.GetInputAt("subrepeatelement", e));
				}

				Processor.SetSubRepeatElements(o);
				Processor.SetIndexParentNodes(OperationUtils.ParseBool(a.GetInput("indexparentnodes"), true));
				Processor.SetTrimStartingParentIndexes(OperationUtils.ParseBool(a.GetInput("trimstartingparentindexes"), false));
				Processor.SetPushEmptyArrayObjects(OperationUtils.ParseBool(a.GetInput("pushemptyarrayobjects"), false));
				Processor.SetPushMissingArrayElements(OperationUtils.ParseBool(a.GetInput("pushmissingarrayelements"), false));
				u = OperationUtils.IsNullOrEmpty(a.GetInput("primitivecollectionmode"));
				if (!u)
				{
					Processor.SetPrimitiveCollectionMode(a.GetInput("primitivecollectionmode"));
				}

				// Configure receives the element map and repeat elements once every other parser
				// setting is in place.
				Processor.Configure(c, n, OperationUtils.ParseBool(a.GetInput("getallrepeatelementtags"), true));
				ExecuteRequest(a);
				// Errors that PushText or Complete stored are thrown here, after the request has
				// finished.
				u = LastError == null;
				if (!u)
				{
					throw LastError;
				}

				ResultMap<string, ColumnList<string>> q = Processor.GetResults();
				// If a result code was found, its first value must equal resultsuccesscode
				// ignoring case (OK and ok match); otherwise the first errormsgxpath value is
				// thrown. Without a result code, any errormsgxpath result counts as an error.
				u = !q.ContainsKey("resultcodexpath");
				if (!u)
				{
					u = q.Get("resultcodexpath").Get(0).ToLower().Equals(a.GetInput("resultsuccesscode").ToLower());
					if (!u)
					{
						throw new OperationException("JSONGetOps", q.Get("errormsgxpath").Get(0));
					}
				}
				else
				{
					u = !q.ContainsKey("errormsgxpath");
					if (!u)
					{
						throw new OperationException("JSONGetOps", q.Get("errormsgxpath").Get(0));
					}
				}
			}
		}

		public void Initialize(ICommandContext a)
		{
		}

		/// <summary>
		/// Receives batches of parsed rows from the parser it was registered with.
		/// </summary>
		public void PushRows(ItemList<DataRow2> a)
		{
			DataRow2 c, e;
			int i;
			string k;
			RowEnumerator<DataRow2> l = a.GetEnumerator();
			bool n;
			try
			{
				while(l.MoveNext())
				{
					c = l.Current;
					// RowCount keeps running across batches, so if the first batch held 1000 rows,
					// the first row of the second batch gets rows@next 1001.
					RowCount++;
					n = !PushRowsNext;
					if (!n)
					{
						c.SetValue("rows@next", OperationUtils.IntToString(RowCount));
					}

					e = Context.CreateOutput();
					// Each output's vector-item mode follows usevectoritems, the same input that
					// configured the parser.
					e.SetUseVectorItems(OperationUtils.ParseBool(Context.GetInput("usevectoritems"), false));
					e.SetName("*");
					e.CopyFrom(c);
					// Headers are added only when an HTTP request was made. Names are lowercased
					// for both the lookup and the output key, so Content-Type becomes
					// header:content-type.
					n = HttpClient == null || !PushResponseHeaders;
					if (!n)
					{
						for(i = 0; i < Context.GetInputCount("pushresponseheader"); i++)
						{
							k = Context.GetInputAt("pushresponseheader", i).ToLower();
							e.AddValue("header:" + k, (string)HttpClient.GetResponseHeaders().Get(k));
						}
					}

					Context.Push();
				}
			}
			finally
			{
				// The enumerator is disposed even when a push fails.
				n = l == null;
				if (!n)
				{
					((System.IDisposable) l).Dispose();
				}
			}
		}

		public JsonRequestOperation()
		{
		}
	}
}
