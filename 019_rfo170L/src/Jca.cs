/*
 * Uploads documents either one file per call or as a batch. V picks the path from the request
 * inputs. In the batch path the KH call drives TO, which submits the gathered XMLBatchContent once
 * and collects returned ids that V then writes out as rows. In the single path TO stores each
 * response in S, and V reads the first entry and then clears S.
 */
using System;
using EvdeFen.Sql;


namespace rfo170L 
{
	/// <summary>
	/// Class that implements the UploadDocument method.
	/// </summary>
    internal class Jca : Joi, cm, Sk {
		/// <summary>
		/// Set before the batch KH call so that TO takes the batch branch for every response it
		/// receives during that call.
		/// </summary>
		private bool isBatch = false;
		/// <summary>
		/// Guards the batch submission so only the first batch response triggers the Jcl call;
		/// later responses only add their ids.
		/// </summary>
		private bool batchSubmitted = false;
		/// <summary>
		/// Comma-joined ids appended by TO, each followed by a trailing comma, and split back into
		/// rows by AddIdRows once the batch KH call returns.
		/// </summary>
		private string uploadedIds = "";

		/// <summary>
		/// The method called to upload documents.
		/// </summary>
		/// <param name="req"></param>
		public void V( cQo req ) {
			f( req );
			if(req.WD("folderid") > 1 || req.WD("folderpath") > 0){
				isBatch = true;
				((cQc)req).KH(new Jok(), req.Wp(), this);
				AddIdRows(req, uploadedIds, "id");
			} else {
				string b64Data;
				string fileName;
				if(po.eX(req.WY("base64data")) == false && po.eX(req.WY("name")) == false)
				{
					b64Data = req.WY("base64data");
					fileName = req.WY("name");
				} else {
					// Reached when po.eX is true for either base64data or name, so the file
					// content must then come from fullpath.
					if(po.eX(req.WY("fullpath")))
					{
						throw new mu("You must specify either the Base64Data and the FileName or the FullPath to the file.");
					}
					string filePath = req.WY("fullpath");
					crm documentFile = new crm(filePath);
					if(documentFile.U() == false)
					{
						throw new mu("Could not locate the file specified in the FullPath.");
					}
					if(po.eX(req.WY("name")))
					{
						// The start index is one past the last backslash, so for C:\docs\a.pdf it
						// is 8; with no backslash LastIndexOf gives -1 and the start is 0.
						fileName = crd.l( filePath, filePath.LastIndexOf('\\')+1, filePath.Length);
					} else {
						fileName = req.WY("name");
					}
					b64Data = po.aI(po.y(req, filePath));
				}
				string contentType = Jou.i(fileName);

				if(po.eX(req.WY("isBatchUpload")) == false && po.em(req.WY("isBatchUpload"), true)) 
				{
					req.TR("folderid", req.WY("folderid"));
					req.TR("name", fileName);
					req.TR("body", b64Data);
					req.TR("contenttype", contentType);
					req.WD();
				} else {
					G.TH("timeout", "0");
					G.TH("objectname", "Document");
					G.TH("new:folderid", req.WY("folderid"));
					G.TH("datatype:folderid", "String");
					G.TH("new:name", fileName);
					G.TH("datatype:name", "String");
					G.TH("new:body", b64Data);
					G.TH("datatype:body", "String");
					G.TH("new:contenttype", contentType);
					G.TH("datatype:contenttype", "String");
					((cQc)req).KH(new Jcl(), G, this);

					// Relies on the KH call above having invoked TO, which adds the response to S;
					// S is cleared afterwards so a later call does not read a stale entry.
					cQt t = (cQt) S.g(0);
					req.TR("id", t.g("id"));
					req.WD();
					S.Clear();
				}
			}
		}

		/// <summary>
		/// Writes one output row for each value of a comma-separated list.
		/// </summary>
		/// <param name="req"></param>
		/// <param name="values"></param>
		/// <param name="name"></param>
		private void AddIdRows( cQo req, string values, string name ) {
			if(po.eX(values) == false) {
				foreach(string s in po.eh(values, ","))
				{
					req.TR(name, s);
					req.WD();
				}
			}
		}

		/// <summary>
		/// Caching method override.  Stores batch responses.
		/// </summary>
		/// <param name="resps"></param>
		public void TO(cSp resps)
		{
			if(!isBatch){
				cQt resp = ((cSH)resps).q();
				S.Add(resp);
			} else {
				if(!batchSubmitted) {
					batchSubmitted = true;
					G.TH("timeout", "0");
					G.TH("objectname", "Document");
					G.TH("XMLBatchContent", resps.FO("XMLBatchContent"));
					((cQc)L).KH(new Jcl(), G, this);
				}
				uploadedIds = uploadedIds + resps.FO("id") + ",";
			}
		}

		/// <summary>
		/// override the default behaviour
		/// </summary>
		/// <returns></returns>
		public string R() {
			crZ sql = new crZ();

			sql.FV( "<rsb:info                     desc='Perform a TwitterOps operation.'>" );
			sql.FV( "<input name='*'               desc='Inputs may vary for various operations.' />" );
			sql.FV( "<output name='id'             desc='Id of the returned entity.' />" );
			sql.FV( "<output name='*'              desc='Entities may be returned with many values.' />" );
			sql.FV( "</rsb:info>" );

			string ret = sql.ToString();
			return ret;
		}
    }

}
