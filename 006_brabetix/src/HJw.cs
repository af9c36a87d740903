/*
 * Registers a randomly generated device identity with the Windows Live login service. a() creates
 * a 24-character device name and password and can save them to a local XML file. It then posts the
 * XML request built by A() and writes success, devicename and devicepassword as outputs. T() only
 * returns the schema text. The device_name and device_password fields are shared, so A() must run
 * after a() has assigned them, as it does inside the request call.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Data.CData.DynamicsCRM;
using System.Security.Cryptography;
namespace brabetix
{
	///<summary>
	/// Information about the stored procedure that registers a device for the Windows Live ID authentication.
	/// </summary>
	internal class HJw : HHO, CJ
	{
		
		#region Schema
		///<summary>
		///Returns information about this stored procedure and its parameters.
		///</summary>
		///<returns>
		///Protocol information.
		///</returns>
		public string T() 
		{
			// Schema fragments are appended in order; the shared HJC.n and HJC.R blocks come
			// before the inputs listed here, and the outputs follow the inputs.
			CDB b = new CDB();
			b.mI("<rsb:info                     desc='Generate the device name and password which are used for the Windows Live ID authentication on Dynamic CRM online.'>");
			b.mI(HJC.n);
			b.mI(HJC.R);
			
			b.mI("<input name='devicecredentiallocation'       desc='The file path which is stored device name and device password. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.' />");
			b.mI("<input name='devicecredentialPassword'       desc='The password to encrypt device password. If the password is empty, the device password is not encrypted. This attribute only use in the Windows Live ID authentication in Dynamic CRM online.' />");

			b.mI("<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
			b.mI("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>");
			b.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			b.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			b.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			b.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
			b.mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");
			
			b.mI("");

			
			b.mI("<output name='devicename'     desc='The user-defined Windows Live Services Device ID.' />");
			b.mI("<output name='devicepassword' desc='The user-defined Windows Live Services Device Password.' />");
			b.mI("<output name='success'        desc='Whether or not registering is successful.' />");
			
			
			b.mI("</rsb:info>");
			
			string s = b.ToString();

			
			return s;
		}
		#endregion
		#region Goals
		///<summary>
		///Validates the input, makes the request and processes the response.
		///</summary>
		///<param name="inpt">
		///An input parameter accessor used to get input parameter values or metadata.
		///</param>
		///<exception cref="JI">
		///The request did not succeed.
		///</exception> 
		public void a (CvN inpt) 
		{
			i (inpt);
			// The name alphabet is digits and lowercase letters; the password alphabet adds
			// uppercase. Neither contains a space, so the space-avoidance logic in RandomString
			// never takes effect for these calls.
			device_name = RandomString("0123456789abcdefghijklmnopqrstuvwxyz", 24);
			device_password = RandomString("0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ", 24);
			
			

			// Saving runs before any network call. If the target file already exists, the
			// exception stops a() before the device is registered.
			this.StoreCredentials(inpt,device_name,device_password);//User Defined Devicename and password.
			
			// The request body comes from A(), which reads the fields assigned just above, so this
			// line must stay after them.
			string m_url = HLL.F(s, null, "https://login.live.com/ppsecure/DeviceAddCredential.srf", A(),null,null, s.Cn(HJO.Lt), RO.x(s.Cn(HJO.LY), 0));
			
			Hta ht=new Hta();
			ht.Lw(m_url);
			try
			{

				// Any exception while selecting or reading the success node is caught below and
				// reported as success=false instead of propagating.
				ht.K("/DeviceAddResponse/success"); 
				string result_value=ht.M();
				// The comparison lowercases first, so "True" and "TRUE" both count as success;
				// every other value gives false.
				if(result_value.ToLower().Equals("true"))
				{
					inpt.WU("success", "true");
				}
				else
				{
					inpt.WU("success", "false");
				}
			}
			catch(Exception)
			{
				inpt.WU("success", "false");
			}
			// The generated name and password are returned even when registration failed, so the
			// caller always sees the values that were attempted and possibly saved.
			inpt.WU("devicename", device_name);
			inpt.WU("devicepassword", device_password);
			inpt.CX();
		}

		protected internal string A()
		{
			string u=System.Guid.NewGuid().ToString();
			// The Membername is the literal "11" followed by the device name. For example, a name
			// "k3…" is sent as "11k3…". A fresh GUID is used as the client name on every call.
			string envBody = RO.so("<DeviceAddRequest>"+
				"  <ClientInfo name=\"{0}\" version=\"1.0\"/>"+
				"  <Authentication>"+
				"   <Membername>{1}{2}</Membername>"+
				"   <Password>{3}</Password>"+
				"  </Authentication>"+
				"</DeviceAddRequest>",u,"11",device_name,device_password);
			return envBody;
		}
		#region UDF_for_key_password
		/// <summary>  
		/// generate a random string of the given length from the allowable characters  
		/// </summary> 
		private static string RandomString(string allowable, int length)  
		{  
			char[] randomString = new char[length];  
			char[] chars = allowable.ToCharArray();  
			// work around for leading space issue in return value
			int move =-1; 
			//Validate incoming value for ' '
			for(int check=0;check<chars.Length;check++)
			{
				if(' ' == chars[check])
				{
					move = check;
				}
			}
			// A cryptographic generator is used and disposed once the whole string is filled.
			using (RandomNumberGenerator r = RandomNumberGenerator.Create())
			{
				for(int x=0; x<length; x++)  
				{  
					int range = chars.Length;
					// At the first and last positions the range shrinks by one, so the space
					// cannot be drawn there.
					if((-1 != move) && ((0 == x) || (length-1 == x)))
						range--;
					// When the range was shrunk, draws at or past the space's index are shifted up
					// by one. For allowable "ab c", move is 2, and at the ends a draw of 2 becomes
					// 3 ('c'). This keeps the result from starting or ending with a space.
					int number = NextIndex(r, range);
					//close the hole
					if((range != chars.Length) && (number >= move))
						number++;
					randomString[x] = chars[number];  
				}  
			}
			return new string(randomString);  
		}
		private static int NextIndex(RandomNumberGenerator r, int range)
		{
			// A non-positive range yields 0, so allowable must be non-empty for the indexing that
			// follows.
			if (range <= 0)
				return 0;
			byte[] buffer = new byte[4];
			// Rejection sampling keeps the modulo uniform. limit is the largest multiple of range
			// that fits in uint. For range 36 the remainder is 3, so limit is 4294967292 and only
			// the top four values are redrawn.
			uint limit = uint.MaxValue - (uint.MaxValue % (uint)range);
			uint value;
			do
			{
				r.GetBytes(buffer);
				value = BitConverter.ToUInt32(buffer, 0);
			} while (value >= limit);
			return (int)(value % (uint)range);
		}
		private void StoreCredentials(CvN inpt,string device_name, string device_password)
		{
			this.SaveCredentials(inpt,device_name, device_password);
		}
		//Save device information in local file.
		private void SaveCredentials(CvN inpt,string device_name, string device_password)
		{  
			//Get the file location for the device name and password.  
			string device_name_filelocal = inpt.CC(HJO.Lb);
			//Check whether DeviceName and DeviceName can saveed.
			if (RO.wX(device_name_filelocal))
				return ;
			// An empty location skips saving entirely. An existing file is never overwritten, and
			// registration fails instead.
			if(RO.A(device_name_filelocal))
			{
				throw HRQ.A("CoreException", "The device credentials could not be saved. The file already exists.");
			}
			string device_name_password_encrypt=inpt.CC(HJO.Ld);
			try
			{  
				// Without an encryption password the device password is written as plain text in
				// Pwd. Otherwise it is replaced by HCz.O applied to the encryption password and
				// RO.fk(device_password).
				if (RO.wX(device_name_password_encrypt))
				{
					RO.O(inpt, String.Format("<?xml version=\"1.0\"?>\n<Data version=\"1\">\n  <User username=\"{0}\" type=\"Logical\">\n    <Pwd>{1}</Pwd>\n  </User>\n</Data>",device_name, device_password),device_name_filelocal);
				}
				else
				{
					RO.O(inpt, String.Format("<?xml version=\"1.0\"?>\n<Data version=\"1\">\n  <User username=\"{0}\" type=\"Logical\">\n    <Pwd>{1}</Pwd>\n  </User>\n</Data>",device_name, HCz.O(device_name_password_encrypt,RO.fk(device_password))),device_name_filelocal);
				}
			}
			catch (Exception e)
			{
				// Any failure while formatting, encrypting or writing is rethrown as a
				// CoreException that carries RO.fM(e).
				throw HRQ.A("CoreException", "The device name and password could not be saved: {0}", RO.fM(e));
			}
		}
		#endregion
		#endregion

		#region Variables
		/// <summary>
		/// These fields hold the values generated by the latest a() call and are read by A() when
		/// building the request body.
		/// </summary>
		string device_name="";
		string device_password="";
		#endregion
	}
}
