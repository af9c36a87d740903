using System;
using System.Runtime.Serialization.Json;
using log4net;
using Newtonsoft.Json;


namespace AddrCode.DataDecom
{
    /// <summary>
    /// データコンバート
    /// </summary>
    public static partial class DataDecom
    {
        /// <summary>
        /// Logger name comes from the declaring type via reflection, so it stays correct if the
        /// class is renamed.
        /// </summary>
        private static readonly ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public static int recPos;     //recPosレコード位置 
        public static UInt16 curRec;  //curRec読込バッファのレコード本数
        /// <summary>
        /// Starts as zero bytes, not null, sized for the 100 bytes CassProcess clears.
        /// </summary>
        public static Byte[] preSndxID = new Byte[100];
        public static Int16 preSndxNdx = 0;
    }
}
