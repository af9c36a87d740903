/*
 * Enforces a product license for an XML data provider and supplies the provider's parameter and
 * factory classes. CheckNugetLicense runs a check through YES.s and, if it throws, shows a dialog
 * and may open a trial page in the browser. YEf finds a license in a .lic file under the
 * application base directory or in the HKLM registry, checks it against a node key and a product
 * number, and returns either a formatted serial or a trial countdown; any failure becomes an
 * exception from gC.L tagged with a code letter. DataSync.CheckLicense wraps YEf.G into a
 * three-slot string array. XMLParameter forwards each overridden property to base members, and
 * XMLProviderFactory builds the provider's ADO.NET objects and loads Entity Framework services on
 * request.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace System.Data.CData.XML
{
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ComVisible(false)]
	public class Nuget
	{
		
		
		public static void CheckNugetLicense(string plat)
      {
         string str = "CData ADO.NET Provider for XML 2017";
         int num = 0;
         string sNum = (string) null;
         try
         {
            // Any exception from this call counts as a missing license; num is passed by ref, so
            // whatever value it holds when the throw happens picks the code letter below.
            dvo170p.YES.s(0, null, ref num, ref sNum, false);
         }
         catch (Exception)
         {
            // The code letter is 'A' plus num, so 0 gives 'A' and 3 gives 'D'.
            char ch = Convert.ToChar(65 + num);
            string message = "A valid license must be installed before using this product. Click OK below to visit our site and obtain trial keys. [Code {0}: NodeId: {1}]";
            // Only the OK button leads on to building and opening the URL; Cancel just returns.
            if (MessageBox.Show(string.Format(message, (object) ch, (object) dvo170p.YQv.X()), str, MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
               string url = "http://www.provider.example/lic/?prod=DVRCA";
               // A null or empty plat adds no a= parameter to the URL.
               if (!string.IsNullOrEmpty(plat))
                  url += ("&a=" + plat);
               object obj = (object)url;
               // The pieces are the base URL, the code letter, a fixed build number, the YQv.X
               // value shown as NodeId in the dialog, and sNum as sno; string.Concat turns a null
               // sNum into an empty string.
               object[] objArray = new object[7]
               {
                obj,
                (object) "&code=",
                (object) ch,
                (object) "&bld=6634&nodeid=",
                null,
                null,
                null
               };
               string x = dvo170p.YQv.X();
               objArray[4] = (object)x;
               objArray[5] = (object) "&sno=";
               objArray[6] = (object)sNum;
               string str2 = string.Concat(objArray);
               Process.Start(str2);
            }
         }
      }

	}
}
namespace dvo170p
{
   /// <summary>
   /// Reads, checks and formats the installed license; G is the main entry, and n and F first try a
   /// key passed in by the caller.
   /// </summary>
   internal sealed class YEf : YQv
   {
      /// <summary>
      /// Guards the one-time scan in E so that only one thread runs it.
      /// </summary>
      private static object syncRoot = new object();
      /// <summary>
      /// 0 means E has not run yet, 2 means it ran without a match, and 1 means a matching caller
      /// was found.
      /// </summary>
      private static int callerCheckState = 0;
      
        /// <summary>
        /// Copies the first 16 ASCII bytes of a fixed string into buffer, which must hold at least
        /// 16 bytes; a nonzero decode then passes the buffer through YQv.F.
        /// </summary>
        private static void FillPrimaryKey(byte[] buffer, int decode)
        {
            byte[] placeholder = Encoding.ASCII.GetBytes("PRIMARY_KEY_0016");
            Array.Copy(placeholder, buffer, 16);
            if (decode == 0)
                return;
            YQv.F(buffer, (byte) 80, (byte) 65);
        }

      private static void LoadPrimaryKey(byte[] buffer)
      {
         YEf.FillPrimaryKey(buffer, 1);
      }

        /// <summary>
        /// Works like FillPrimaryKey with a different fixed string; F gives it a 17-byte buffer, so
        /// the last byte stays zero.
        /// </summary>
        private static void FillSecondaryKey(byte[] buffer, int decode)
        {
            byte[] placeholder = Encoding.ASCII.GetBytes("SECONDARY_KEY_16");
            Array.Copy(placeholder, buffer, 16);
            if (decode == 0)
                return;
            YQv.F(buffer, (byte) 80, (byte) 65);
        }

      private static void LoadSecondaryKey(byte[] buffer)
      {
         YEf.FillSecondaryKey(buffer, 1);
      }

		

      /// <summary>
      /// Walks the current stack to the first frame whose declaring type's full name starts with a
      /// prefix built at runtime, and reports true only if PAt.h matches that assembly's public key
      /// against this assembly's key. The answer is cached, so later calls repeat it without
      /// walking the stack again.
      /// </summary>
      public static bool E()
      {
         if (YEf.callerCheckState == 0)
         {
            lock (YEf.syncRoot)
            {
               if (YEf.callerCheckState == 0)
               {
                  // Setting 2 before the scan means an exception inside it, such as a frame with
                  // no declaring type, leaves the result false for good.
                  YEf.callerCheckState = 2;
                  try
                  {
                     string str = string.Format("{0}{1}{1}{2}us.SyncO{3}s.", (object) 'R', (object) 'S', (object) 'B', (object) 'p');
                     StackFrame[] frames = new StackTrace(false).GetFrames();
                     int index = 0;
                     while (frames != null && index < frames.Length)
                     {
                        if (frames[index].GetMethod().DeclaringType.FullName.StartsWith(str))
                        {
                           if (PAt.h(frames[index].GetMethod().DeclaringType.Assembly.GetName().GetPublicKey(), typeof (YEf).Assembly.GetName().GetPublicKey()))
                              YEf.callerCheckState = 1;
                           // Only the first frame that matches the prefix is checked, whether or
                           // not its key matches.
                           break;
                        }
                        ++index;
                     }
                  }
                  catch
                  {
                  }
               }
            }
         }
         return YEf.callerCheckState == 1;
      }

        /// <summary>
        /// A null key skips the key check in F and goes straight to the installed license; a
        /// non-null key gets a trailing NUL before YQv.k converts it.
        /// </summary>
        internal static void n(int product, Type type, string licenseKey, ref int daysLeft)
        {
            byte[] keyBytes;
            if (licenseKey != null)
                keyBytes = YQv.k(licenseKey + "\0");
            else
                keyBytes = (byte[]) null;
            YEf.F(product, type, keyBytes, ref daysLeft);
        }

        internal static void F(int product, Type type, byte[] keyBytes, ref int daysLeft)
        {
            // Starts nonzero (18), so a null keyBytes falls through to G.
            int result = 18;
            if (keyBytes != null)
            {
                byte[] numArray = new byte[17];
                YEf.LoadSecondaryKey(numArray);
                result = YQv.R(keyBytes, numArray, product);
            }
            // A zero result from YQv.R accepts the passed key and returns early, leaving daysLeft
            // unchanged.
            if (result == 0)
                return;
            int[] days = new int[1];
            // G overwrites result with its own code and throws if no valid installed license
            // exists, so daysLeft is only set after a successful read.
            YEf.G(product, type, ref result, new string[1], days);
            daysLeft = days[0];
        }

      /// <summary>
      /// Looks for the .lic file first under app_data and then under www\app_data in the base
      /// directory, and returns null if neither exists; LocalPath turns the base directory URI back
      /// into a file path.
      /// </summary>
      private static string FindLicenseFile()
      {
         string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
         Uri uri = new Uri(baseDirectory);
         string fileName = "System.Data.CData.XML.lic";
         string path = Path.Combine(uri.LocalPath, "app_data\\" + fileName);
         if (File.Exists(path))
            return path;
         string str = Path.Combine(uri.LocalPath, "www\\app_data\\" + fileName);
         return File.Exists(str) ? str : (string) null;
      }

        /// <summary>
        /// Returns a status code: 6 when the section or the '@' value is missing, 7 when the first
        /// license byte is zero after YQv.P, 10 when YQv.j rejects byte 5, 8 when the node entry is
        /// missing or YQv.L fails, and otherwise YQv.M's result.
        /// </summary>
        private static int ReadLicense(string keyPath, byte[] key, ref string serial, ref byte[] licenseData)
        {
            byte[] nodeKey = (byte[]) null;
            Hashtable hashtable = (Hashtable) null;
            byte[] nodeId = new byte[20];
            // The node id starts as '*' followed by a zero byte, which selects the "*" entry
            // unless byte 5 calls for a machine-specific id.
            nodeId[0] = (byte) 42;
            nodeId[1] = (byte) 0;
            int result = 0;
            string lic = YEf.FindLicenseFile();
            if (lic != null)
            {
                hashtable = new Hashtable();
                StreamReader streamReader = File.OpenText(lic);
                try
                {
                    // In the file, the section header is the registry path written in brackets;
                    // the registry branch uses the unwrapped path instead.
                    keyPath = "[HKEY_LOCAL_MACHINE\\" + keyPath + "]";
                    string str;
                    for (; (str = streamReader.ReadLine()) != null && !str.Equals(keyPath); )
                        ;
                    if (str == null)
                        return 6;
                    char[] chArray = new char[1]
                    {
            '"'
                    };
                    // Reads name=value lines until a blank line or the end of file, trimming
                    // quotes from both sides. A line without '=' makes Substring throw, and a
                    // repeated name makes Hashtable.Add throw; the finally still closes the
                    // reader.
                    for (; (str = streamReader.ReadLine()) != null && str.Length != 0; )
                    {
                        int length = str.IndexOf("=");
                        string name = str.Substring(0, length);
                        string str2 = str.Substring(length + 1);
                        hashtable.Add((object) name.Trim(chArray), (object) str2.Trim(chArray));
                    }
                }
                finally
                {
                    streamReader.Close();
                }
                // The '@' entry holds the license string itself.
                if (!hashtable.Contains((object) "@"))
                    return 6;
                string str3 = (string) hashtable[(object) "@"];
                serial = str3;
                licenseData = PAd.n(str3 + "\0");
            }
            else
            {
                try
                {
                    // With no file, the same data comes from the default value of the HKLM key;
                    // only a SecurityException is rethrown, and every other failure, including a
                    // missing key, returns 6.
                    object value = Registry.LocalMachine.OpenSubKey(keyPath).GetValue("");
                    if (value == null)
                        return 6;
                    serial = (string) value;
                    licenseData = PAd.n((string) value + "\0");
                }
                catch (SecurityException ex)
                {
                    throw gC.L("LicenseException", "Error reading registry: {0}", new object[1] { (object) ex.Message });
                }
                catch (Exception)
                {
                    return 6;
                }
            }
            YQv.P(licenseData, 0);
            if (licenseData[0] == (byte) 0)
                return 7;
            if (!YQv.j(licenseData[5]))
                return 10;
            // When YQv.V accepts byte 5, the wildcard node id is kept; otherwise the node id comes
            // from YQv.X.
            if (YQv.V(licenseData[5]))
            {
                nodeId[0] = (byte) 42;
                nodeId[1] = (byte) 0;
            }
            else
                nodeId = PAd.n(YQv.X());
            
			try
			{
				// The node entry name comes from the first 8 bytes of the node id, and a leading
				// '*' collapses to the single "*" entry.
				string str = YQv.w(nodeId, 0, 8);
				if (str[0] == '*')
					str = "*";
				object obj = (object) null;
				if (hashtable != null)
					obj = hashtable[(object) str];
				else
					obj = Registry.LocalMachine.OpenSubKey(keyPath).GetValue(str);
				if (obj == null)
					return 8;
				nodeKey = PAd.n((string) obj + "\0");
			}
			catch (Exception)
			{
				return 8;
			}
			// For the wildcard, YQv.L receives a null node id rather than the '*' bytes.
			if (nodeId[0] == (byte) 42)
				result = YQv.L(licenseData, (byte[]) null, nodeKey, key);
			else
				result = YQv.L(licenseData, nodeId, nodeKey, key);
			return result != 0 ? 8 : YQv.M(licenseData);
		}

        /// <summary>
        /// When YQv.R accepts byte 5, bytes 6 and 7 hold two ASCII digits that must equal product;
        /// for example '1' and '3' give 10*1+3 = 13. On a mismatch, the subkey named after the
        /// product, such as ...\DVPCA\13, is read and checked the same way: 10 if it isn't flagged,
        /// 11 if its digits differ.
        /// </summary>
        private static int ReadLicenseForVersion(string keyPath, byte[] key, int product, ref string serial, ref byte[] licenseData)
        {
            int index = YEf.ReadLicense(keyPath, key, ref serial, ref licenseData);
            if (index != 0)
                return index;
            if (licenseData == null)
                return index;
            if (!YQv.R(licenseData[5]))
                return index;
            if (product == 10 * ((int) licenseData[6] - 48) + ((int) licenseData[7] - 48))
                return 0;
            int num = index;
            keyPath = keyPath + "\\" + (object) product;
            index = YEf.ReadLicense(keyPath, key, ref serial, ref licenseData);
            if (index != 0)
            {
                // num is always 0 here, since any nonzero first read already returned, so a 5 from
                // the subkey read is reported as success.
                if (index == 5)
                    return num;
                return index;
            }
            if (!YQv.R(licenseData[5]))
                return 10;
            return product != 10 * ((int) licenseData[6] - 48) + ((int) licenseData[7] - 48) ? 11 : 0;
        }

      /// <summary>
      /// Discards the serial and days-left outputs by passing fresh single-slot arrays.
      /// </summary>
      internal static string b(int product, Type type, ref int code)
      {
         string[] serial = new string[1];
         return YEf.D(product, type, ref code, serial);
      }

      internal static string D(int product, Type type, ref int code, string[] serial)
      {
         int[] daysLeft = new int[1];
         return YEf.G(product, type, ref code, serial, daysLeft);
      }

        /// <summary>
        /// Returns the formatted serial, or a trial countdown when YQv.P flags byte 5; daysLeft[0]
        /// stays -1 until the license is read successfully.
        /// </summary>
        internal static string G(
          int product,
          Type type,
          ref int code,
          string[] serial,
          int[] daysLeft)
        {
            string str = "";
            byte[] key = new byte[16];
            YEf.LoadPrimaryKey(key);
            daysLeft[0] = -1;
            byte[] licenseData = (byte[]) null;
            code = YEf.ReadLicenseForVersion("SOFTWARE\\CData\\RT\\DVPCA", key, product, ref serial[0], ref licenseData);
            if (code != 0)
            {
                // The letter is 'A' plus the code, so 8 gives 'I' and 9 gives 'J'; the message
                // fills {0} to {4} from the five values passed to gC.L.
                char codeChar = Convert.ToChar(65 + code);
                string str2 = YQv.X();
                string str3 = "CData XML Sync";
                string str4 = "the About page to install a new trial license";
                string str5 = "support@provider.example";
                switch (code)
                {
                    case 8:
                        str = "This system contains a license for {0} that has been installed but not activated.  You must run setup in order to activate the license on this system [code: {3} nodeid: {4}].";
                        break;
                    case 9:
                        str = "This system contains a trial license for {0} that has expired.  Please visit {1} or email {2} for information on purchasing a license or extending your trial [code: {3} nodeid: {4}].";
                        break;
                    default:
                        str = "Could not find a valid license for using {0} on this system.  To obtain a trial license, please visit {1} or email {2} [code: {3} nodeid: {4}].";
                        break;
                }
                throw gC.L("LicenseException:" + (object)codeChar, str, new object[5]
                {
          (object) str3,
          (object) str4,
          (object) str5,
          (object) codeChar,
          (object) str2
                });
            }
            // Only code 0 reaches this point, since every other code threw above.
            if (code == 0 || code == 8 || code == 9)
            {
                // Strips dashes and adds a leading X, then puts a dash after every fifth
                // character, keeping at most 19 characters. For example, "ABCD-1234-EFGH" becomes
                // "XABCD1234EFGH", then "XABCD-1234E-FGH*-*****".
                serial[0] = serial[0].Replace("-", "");
                if (!serial[0].StartsWith("X"))
                    serial[0] = "X" + serial[0];
                int num1 = 0;
                string formatted = "";
                for (int index = 0; index < serial[0].Length; ++index)
                {
                    char ch = serial[0][index];
                    if (num1 > 0 && num1 % 5 == 0)
                        formatted += "-";
                    formatted += ch;
                    ++num1;
                    if (num1 >= 19)
                        break;
                }
                serial[0] = formatted + "*-*****";
            }
            daysLeft[0] = YQv.Z(licenseData);
            // With 12 days left, this returns "EXPIRING TRIAL [12 DAYS LEFT]" instead of the
            // serial.
            if (YQv.P(licenseData[5]))
                return "EXPIRING TRIAL [" + (object)daysLeft[0] + " DAYS LEFT]";
            return serial[0];
        }
   }
}
namespace System.Data.CData.XML
{
    [Browsable(false)]
    [ComVisible(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DataSync
    {
        /// <summary>
        /// Matches the last segment of the registry path G reads.
        /// </summary>
        public static string GetPROD()
        {
            return "DVPCA";
        }
        
        /// <summary>
        /// infos needs at least three slots: slot 0 is "2" when days left is zero or less and "1"
        /// otherwise, slot 1 is the day count as text, and slot 2 is G's string for product 13. If
        /// G throws, the slots keep "1", "0" and "".
        /// </summary>
        public static void CheckLicense(string[] infos)
        {
            int num1 = 0;
            int[] numArray = new int[1];
            int code = 0;
            infos[0] = "1";
            infos[1] = "0";
            infos[2] = "";
            string[] serial = new string[1];
            infos[2] = dvo170p.YEf.G(13, typeof(XMLConnection), ref code, serial, numArray);
            num1 = numArray[0];
            infos[0] = num1 <= 0 ? "2" : "1";
            infos[1] = string.Concat((object)num1);
        }

    }

    public class XMLParameter : dvo170p.UA, ICloneable
    {

		#region Constructors and Destructor

		/// <summary>
		/// Every other constructor chains here, so each parameter starts from the reset DbType.
		/// </summary>
		public XMLParameter() : base()
		{
			ResetDbType();
		}

		public XMLParameter(string name, DbType dbType) : this()
		{
			ParameterName = name;
			DbType = dbType;
		}

		public XMLParameter(string name, object value) : this()
		{
			ParameterName = name;
			Value = value;
		}

		public XMLParameter(string name, object value, DbType dbType) : this()
		{
			ParameterName = name;
			DbType = dbType;
			if (DbType.Binary == dbType)
			{
				// For Binary, Size comes from the byte array's length before Value is set; a
				// non-null value that isn't a byte[] throws InvalidCastException.
				Size = (value == null) ? 0 : ((byte[]) value).Length;
			}
			Value = value;
		}

		public XMLParameter(string name, DbType dbType, int size) : this(name, dbType)
		{
			Size = size;
		}

		public XMLParameter(string name, DbType dbType, int size, string sourceColumn) : this(name, dbType)
		{
			Size = size;
			SourceColumn = sourceColumn;
        }

        public XMLParameter(string name, DbType dbType, string sourceColumn) : this(name, dbType)
        {

            SourceColumn = sourceColumn;
        }
		#endregion

		#region Runtime Methods

		public static bool IsParam(string name)
		{
			return dvo170p.UA.R(name);
		}

		/// <summary>
		/// Copies only the name, the value, DbType together with f, and Direction; other
		/// properties, such as Size and SourceColumn, keep a new parameter's defaults.
		/// </summary>
		public virtual XMLParameter Clone()
		{
			XMLParameter parameter1 = new XMLParameter(ParameterName, Value);
			parameter1.j(DbType, f);
			parameter1.Direction = Direction;
			return parameter1;
		}

		/// <summary>
		/// The untyped ICloneable form returns the same typed copy.
		/// </summary>
		object System.ICloneable.Clone()
		{
			return Clone();
		}

		#endregion

		#region Properties


		/// <summary>
		/// Each property below only forwards to a base member; no state is kept in this class.
		/// </summary>
		public override DbType DbType
		{

			get
			{
				return D();
			}
			set
			{
				F(value);
			}
		}


		public override ParameterDirection Direction
		{

			get
			{
				return G();
			}
			set
			{
				I(value);
			}
		}


		public override bool IsNullable
		{

			get
			{
				return V();
			}
			set
			{
				k(value);
			}
		}


		public override string ParameterName
		{

			get
			{
				return this.R();
			}
			set
			{
				j(value);
			}
		}


		public override int Size
		{

			get
			{
				return b();
			}
			set
			{
				T(value);
			}
		}

		public override string SourceColumn
		{

			get
			{
				return A();
			}
			set
			{
				D(value);
			}
		}

		public override bool SourceColumnNullMapping
		{
			get
			{
				return k();
			}
			set
			{
				h(value);
			}
		}

		public override DataRowVersion SourceVersion
		{
			get
			{
				return j();
			}
			set
			{
				E(value);
			}
		}

		public override object Value
		{
			get
			{
				return w();
			}
			set
			{
				u(value);
			}
		}
		
		#endregion
	}

	public class XMLProviderFactory : dvo170p.Ut, IServiceProvider
	{
        /// <summary>
        /// Passing false makes GetType return null instead of throwing when System.Data.Entity
        /// can't be loaded.
        /// </summary>
        private static Type dbProviderServicesType = Type.GetType("System.Data.Common.DbProviderServices, System.Data.Entity, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", false);

        /// <summary>
        /// DbProviderFactories finds a provider's factory through this public static Instance
        /// field.
        /// </summary>
        public static XMLProviderFactory Instance = new XMLProviderFactory();


		public override System.Data.Common.DbConnection CreateConnection()
        {
            return new XMLConnection();
        }

        public override System.Data.Common.DbCommand CreateCommand()
        {
            return new XMLCommand();
        }

        public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new XMLConnectionStringBuilder();
        }

        public override System.Data.Common.DbParameter CreateParameter()
        {
            return new XMLParameter();
        }

        public override System.Data.Common.DbDataAdapter CreateDataAdapter()
        {
           return new XMLDataAdapter();
        }

        public override System.Data.Common.DbCommandBuilder CreateCommandBuilder()
        {
           return new XMLCommandBuilder();
        }

        /// <summary>
        /// Code access permissions and data source enumeration are not offered; both throw
        /// NotSupportedException.
        /// </summary>
        public override System.Security.CodeAccessPermission CreatePermission(System.Security.Permissions.PermissionState state)
        {
            throw new NotSupportedException();
        }

        public override System.Data.Common.DbDataSourceEnumerator CreateDataSourceEnumerator()
        {
           throw new NotSupportedException();
        }

        object IServiceProvider.GetService(Type serviceType)
        {
            // Only a request for DbProviderServices loads the EF6 assembly; a missing type or
            // Instance field yields null, while a missing assembly makes Assembly.Load throw.
            if (serviceType == dbProviderServicesType)
                return Assembly.Load("System.Data.CData.XML.Entities.EF6, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf").GetType("System.Data.CData.XML.XMLProviderServices")?.GetField("Instance")?.GetValue(null);

            return null;
        }
    }
}
