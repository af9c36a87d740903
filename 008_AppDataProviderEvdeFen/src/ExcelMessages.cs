namespace App.DataProvider.EvdeFen {
using System;
using System.IO;

/// <summary>
///      A simple container class that relates strings to their
///      internationalized counterparts.
/// </summary>
internal class ExcelMessages : ResourceBase {
    /// <summary>
    ///    Create an instance of this catalog.
    /// </summary>
    protected ExcelMessages() {
        // store list of strings.
        translations = new KeyValueMap<string, string>();
        // Keys are the English messages exactly as passed to CreateException, so a key must match
        // the caller's text character for character or the lookup falls back to English.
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
        // An empty translation is still a non-null lookup result, so Localize returns an empty
        // string for these keys rather than the English text.
        translations.o("The stream data could not be modified", "");
        translations.o("The creating ExcelDoc action is failed", "");
        translations.o("The retrieving columns operation is failed.", "");
        translations.o("The open operation is failed.", "");
        translations.o("The stream data could not be reopen.", "");
        translations.o("The \"BufferChanges\" should be true if the ExcelFile is stream.", "");
        translations.o("The cell[{0}:{1}] could not be accessed. Please use the Doc Mode.", "");
        translations.o("The \"{0}\" method is not supported.", "");
		translations.o ("The \"{0}\" columnName is invalid.", "");
        translations.o("The selected range is out of the index.", "The selected range is out of the index.");
	}

    /// <summary>
    ///   Translate the string provided into a requested
    ///   language.
    /// </summary>
    /// <p>
    ///   If there is no defined translation, then the English string
    ///   is given back.
    /// </p>   
    /// <param name="language">The spoken language.</param>
    /// <param name="s">The string to translate into spoken language.</param>
    /// <returns>A translated string.</returns>
    public string Localize(string language, string s) {
        string translated = s;
        // Only the one language matched by Qd.Q is translated; every other language gets the
        // English string unchanged.
        if (language.Equals(Qd.Q)) {
            // check for resource string...
            string tstr = translations.d(s);
            // A missing key leaves the English string in place, so an untranslated message never
            // comes back null.
            if (tstr != null) {
                translated = tstr;
            }
        }
        return translated;
    }


    /// <summary>
    ///   Create an exception for the English message.
    /// </summary>
    /// <param name="kind">The kind of exception.</param>
    /// <param name="message">The English message.</param>
    /// <param name="args">The message arguments.</param>
    /// <returns>The exception.</returns>
    public static ExcelException CreateException(string kind, string message, params object[] args) {
		ExcelException exception = Qd.V(Instance, kind, message, args);
		return exception;
    }
		
    /// <summary>
    /// Built once at type load; the constructor is protected so callers share this instance.
    /// </summary>
    public static ExcelMessages Instance = new ExcelMessages();

    /// <summary>
    ///    The internal dictionary of English strings and their
    ///    translations.
    /// </summary>
    private KeyValueMap<string, string> translations = null;
}
}
