/*
 * Wraps a cell table so that reads and writes unwrap CzW field objects. ge hands back the field's
 * Q in place of the CzW itself. GetCellText turns any stored value into text, and Oe rewrites CzW
 * entries in the caller's values array after storing.
 */
namespace rxo180C
{
    /// <summary>
    /// 表单数据,取值时把字段对象转换为其值
    /// </summary>
    internal sealed class ExportCellTable : CMk
    {
        /// <summary>
        /// 获取表单数据
        /// </summary>
        /// <param name="row">行</param>
        /// <param name="column">列</param>
        /// <returns></returns>
        public override object ge(int row, int column)
        {
            object value = base.ge(row, column);
            // Only CzW values are unwrapped; every other value, null included, is returned exactly
            // as the base table holds it.
            if (value is CzW)
                return ((CzW)value).Q;
            return value;
        }

        /// <summary>
        /// 设置表单数据
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="columns"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public override bool Oe(int[] rows, int[] columns, object[] values)
        {
            // The base call runs first, so it receives the values array as passed, CzW objects
            // included. The loop below then changes only the caller's array, in place.
            bool result = base.Oe(rows, columns, values);
            
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] is CzW)
                    {
                        values[i]=((CzW)values[i]).Q;
                    }
                }
            }
            return result;
        }


        public string GetCellText(int row, int column)
        {
            object result = base.ge(row, column);
            // A null cell gives null rather than an empty string; other non-CzW values go through
            // Convert.ToString. A CzW gives its q() here, while ge gives its Q.
            if (!(result is CzW))
            {
                return result == null ? null : System.Convert.ToString(result);
            }
            else
            {
                return ((CzW)result).q();
            }
        }

        public ExportCellTable()
        {
        }
    }
}
