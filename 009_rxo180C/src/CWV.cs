/*
 * Builds error objects for the Excel operations and holds translations of their English message
 * templates. One shared instance, t, owns a table mapping each English template to its translated
 * text. E hands t, the error type, the template and the arguments to WG.E. k looks up the
 * translation when the requested language equals WG.H.
 */
namespace rxo180C
{
    using System;

    class CWV : NS
    {
        /// <summary>
        /// Keys are the exact templates passed to E, placeholders included, so a template changed
        /// at a call site no longer finds its entry.
        /// </summary>
        private NCD<string, string> translations = null;

        protected CWV()
        {
            translations = new NCD<string, string>();
            translations.o("You must specify a sheet", "シートを指定する必要があります");
            translations.o("The RowId [{0}] is invalid.", "無効なRowID[{0}]が見つかりました。");
            translations.o("This Excel file version is not supported.", "このバージョンのファイルはサポートされていません。");
            translations.o("The handle was not specified.", "接続IDを指定する必要があります。");
            translations.o("No cells specified", "\"excelUpdateRow\"で属性\"cell#\"が必要です。");
            translations.o("The cells and values must match.", "セルと値が一致する必要があります。");
            translations.o("Sheet is invalid: {0}", "シートは無効です：{0}");
            translations.o("The cell name cannot be null", "セル名をnullにすることはできません");
            translations.o("File exists and overwrite was set to false.", "ファイルが存在し、上書きがfalseに設定されました。");
            translations.o("The row count to delete from the document was not a positive integer.", "ドキュメントから削除する行数には、正の値を指定する必要があります。");
            translations.o("Enable SupportEnhancedSQL to support queries.", "クエリーをサポートするには、SupportEnhancedSQLを有効にしてください。");
            translations.o("The operation to execute was not specified.", "executeOperationに対して操作が指定されていませんでした。");
            translations.o("The operation [{0}] is not supported.", "操作[{0}]はサポートされていません。");
            translations.o("You must specify an Excel file: Set the ExcelFile property to an .xlsx file.", "接続するExcelファイルを指定する必要があります。");
            translations.o("Test connection failed: {0}", "接続テストに失敗しました:{0}");
            translations.o("The stream data could not be modified", "");
            translations.o("The creating ExcelDoc action is failed", "");
            translations.o("The retrieving columns operation is failed.", "");
            translations.o("The open operation is failed.", "");
            translations.o("The stream data could not be reopen.", "");
            translations.o("The \"BufferChanges\" should be true if the ExcelFile is stream.", "");
            translations.o("The cell[{0}:{1}] could not be accessed. Please use the Doc Mode.", "");
            translations.o("The \"{0}\" method is not supported.", "");
            translations.o("The \"{0}\" columnName is invalid.", "");
        }

        /// <summary>
        /// The single instance passed to WG.E by every E call; its table is built once, when this
        /// static field is initialized.
        /// </summary>
        public static CWV t = new CWV();

        public string k(string language, string message)
        {
            string text = message;
            // Only a language equal to WG.H is translated; any other language, or a template
            // missing from the table, returns the message unchanged.
            if (language.Equals(WG.H))
            {
                string translated = translations.w(message);
                if (translated != null)
                {
                    text = translated;
                }
            }
            string result = text;
            return result;
        }

        public static Ol E(string errorType, string message, params object[] args)
        {
            // The arguments go to WG.E as given, together with the shared translator instance.
            Ol error = WG.E(t, errorType, message, args);
            return error;
        }
    }
}
