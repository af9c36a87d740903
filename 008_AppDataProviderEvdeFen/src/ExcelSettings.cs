/*
 * Holds one Excel connection's options as public fields with no logic: header and buffering flags,
 * the sheet, file and dimension names, culture, the bool and string caches, and value-reading
 * modes.
 */
namespace App.DataProvider.EvdeFen {
using System.Globalization;

//
// This class holds the state of the ExcelConnection object
//
internal class ExcelSettings {
    public bool HasHeader;
    public bool BufferChanges;
    public bool IsStream;
    public bool IsDocMode;
    public int rowScanDepth;
    public string sheetName;
    public string fileName;
    public string dimension;
    public string headerNames;
    public CultureInfo culture;
    public KeyValueMap< string, bool > boolCache;
    public KeyValueMap< string, string > stringCache;
    public object dataSource;
    public string version;
	public bool overwrite;
    public bool autoDetect;
    public bool readAsNull;
    public bool trimValues;
    public bool useRtf;

    public ExcelSettings () {
	}
}

}
