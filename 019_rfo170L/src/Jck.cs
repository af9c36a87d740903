/*
 * Uploads attachments either one at a time or as a batch. V chooses the path from the request
 * inputs. TO either stores each single response in S or, in batch mode, submits the
 * XMLBatchContent once and collects returned ids for V to emit as rows.
 */
using System;
using EvdeFen.Sql;
using Utils = rfo170L.Jhe;


namespace rfo170L 
{
    internal class Jck : Joi, cm, Sk {
		/// <summary>
		/// Decides which branch TO takes; it is set before the batch KH call so every response of
		/// that call goes to the batch branch.
		/// </summary>
		private bool isBatch = false;
		private bool batchSubmitted = false;
		private string uploadedIds = "";

		/// <summary>
		/// The method called to upload attachments.
		/// </summary>
		/// <param name="req"></param>
		public void V( cQo req ) {
			f( req );
			// The batch path is taken when req.WD exceeds 1 for objectid or fullpath, or exceeds 0
			// for folderpath.
			if(req.WD("objectid") > 1 || req.WD("folderpath") > 0 || req.WD("fullpath") > 1){
				isBatch = true;
				((cQc)req).KH(new Jou(), req.Wp(), this);
				if(po.eX(uploadedIds) == false) {
					foreach(string s in po.eh(uploadedIds, ","))
					{
						req.TR("id", s);
						req.WD();
					}
				}
			} else {
				string b64Data;
				string fileName;
				if(po.eX(req.WY("base64data")) == false && po.eX(req.WY("filename")) == false)
				{
					b64Data = req.WY("base64data");
					fileName = req.WY("filename");
				} else {
					// Reached when po.eX is true for either base64data or filename, so fullpath
					// must then supply the file.
					if(po.eX(req.WY("fullpath")))
					{
						throw new mu("You must specify either the Base64Data and the FileName or the FullPath to the file.");
					}
					string filePath = req.WY("fullpath");
					crm attachFile = new crm(filePath);
					if(attachFile.U() == false)
					{
						throw new mu("Could not locate the file specified in the FullPath.");
					}
                    if(po.eX(req.WY("filename")))
                    {
                        // Starts one past the last backslash; for C:\files\n.txt that is index 9,
                        // and 0 when no backslash is present.
                        fileName = crd.l( filePath, filePath.LastIndexOf('\\')+1, filePath.Length);
                    } else {
                        fileName = req.WY("filename");
                    }
					byte[] buffer = po.y(req, filePath);
					b64Data = po.aI(buffer);
				}
				string contentType = Jou.i(fileName);

				// This compares isBatchUpload with po.ey against the string true; when it holds,
				// the attachment fields are written as an output row and no upload call is made
				// here.
				if(po.eX(req.WY("isBatchUpload")) == false && po.ey(req.WY("isBatchUpload"), "true")) 
				{
					req.TR("objectid", req.WY("objectid"));
					req.TR("filename", fileName);
					req.TR("body", b64Data);
					req.TR("contenttype", contentType);
					req.WD();
				} else {
					G.TH("objectname", "Attachment");
					G.TH("new:parentid", req.WY("objectid"));
					G.TH("datatype:parentid", "String");
					G.TH("new:name", fileName);
					G.TH("datatype:name", "String");
					G.TH("new:body", b64Data);
					G.TH("datatype:body", "String");
					G.TH("new:contenttype", contentType);
					G.TH("datatype:contenttype", "String");
					((cQc)req).KH(new Jcl(), G, this);
					
					// Reads the response that TO stored in S during the KH call, then clears S for
					// the next call.
					cQt t = (cQt) S.g(0);
					req.TR("id", t.g("id"));
					req.WD();
					S.Clear();
				}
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
					G.TH("objectname", "Attachment");
					G.TH("XMLBatchContent", resps.FO("XMLBatchContent"));
					((cQc)L).KH(new Jcl(), G, this);
				}
				// Every batch response adds its id plus a trailing comma, whether or not it
				// triggered the submission.
				uploadedIds = uploadedIds + resps.FO("id") + ",";
			}
		}
    }

}
