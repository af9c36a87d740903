using System;

namespace JsonParsing
{
  /// <summary>
  /// Set-up and entry point of JsonXmlWriter: the tokenizer g reads the text and calls back
  /// OpenToken, WriteValue and HandleToken, which gather the rows.
  /// </summary>
  internal partial class JsonXmlWriter
  {
    /// <summary>
    /// Each element under one of the repeat paths ("$.items" or "/items") becomes a row, its
    /// columns named after the paths below it; columnPaths maps a path to a column name (a path
    /// outside the repeat gives a value shared by every row). arrayMode is PushEachEntryOption,
    /// PushAsDelimitedOption or PushWithIndexOption. With batchSize &gt; 0 the rows go out in
    /// batches of that many, to rowSink when one is given; otherwise they are written to
    /// outputWriter at the end of the document.
    /// </summary>
    public JsonXmlWriter(riQ outputWriter, rn rowSink, string[] repeatPaths, StringMap<string, string> columnPaths, string arrayMode, int batchSize)
    {
      this.outputWriter = outputWriter;
      this.rowSink = rowSink;
      this.batchSize = batchSize;
      this.repeatPaths = new ruO();
      foreach (string path in repeatPaths)
      {
        // Repeat paths are stored in converted form, converted once here.
        this.repeatPaths.Add(ConvertPath(path));
      }
      this.columnPaths = new ruL();
      if (columnPaths != null)
      {
        rug keys = columnPaths.T();
        while (keys.XQ())
        {
          string key = (string) keys.Xf();
          // Keys are converted the same way as the repeat paths; the column names are kept as
          // given.
          this.columnPaths.C(ConvertPath(key), columnPaths.E(key));
        }
      }
      // A null or empty columnPaths leaves the map empty and this flag false.
      this.hasColumnPaths = this.columnPaths.i() > 0;
      if (PushAsDelimitedOption.Equals(arrayMode, StringComparison.OrdinalIgnoreCase))
      {
        this.arrayMode = ArrayModeDelimited;
      }
      else if (PushWithIndexOption.Equals(arrayMode, StringComparison.OrdinalIgnoreCase))
      {
        this.arrayMode = ArrayModeWithIndex;
      }
      else
      {
        // Any other or null arrayMode falls back to one entry each; the names are matched ignoring
        // case.
        this.arrayMode = ArrayModeEachEntry;
      }

      valueDelimiter = ",";
      pathSeparator = '.';
      autoDetectColumns = true;
      nestedFormat = NestedFormatJson;
      // Depths and indexes start at -1, below any real level or array position.
      maxDepth = -1;
      maxArrayItems = -1;
      skipFromDepth = -1;
      currentDepth = -1;
      previousDepth = -1;
      lastArrayIndex = -1;
      previousToken = lastToken = "";
      arrayBasePath = repeatBasePath = "";

      plainPathColumns = new ruL();
      concatPaths = new ruL();
      excludedConcatPaths = new ruL();
      sectionPaths = new ruO();
      wildcardPaths = new ruO();
      keyIndexMap = new ruL();
      columnMap = new ruL();
      detectedColumns = new ruL();
      sharedValues = new StringMap<string, ruX<string>>();
      arrayPaths = new StringMap<string, bool>();
      primaryValues = new StringMap<string, TextAccumulator>();
      secondaryValues = new StringMap<string, TextAccumulator>();
      tertiaryValues = new StringMap<string, TextAccumulator>();
      resultRows = new ruj();
      pendingRows = new ruj();
      currentRow = new ruj();
      arraySection = new ruj();
      openRowIndexes = new ruX<int>();
      valueBuffer = new TextAccumulator();
      pathBuilder = new TextAccumulator();
      indexedPathBuilder = new TextAccumulator();
      altPathBuilder = new TextAccumulator();
      indexBuilder = new TextAccumulator();
      tokenPathBuilder = new TextAccumulator();
      pathLengths = new int[16];
      indexedPathLengths = new int[16];
      altPathLengths = new int[16];
      // g only keeps this reader and calls back only from Read, so all the state above is ready by
      // then.
      tokenStack = new g(this);
    }

    /// <summary>
    /// Reads one JSON document into rows. Rows not yet handed out by a batch are written at the
    /// end; the first error met while writing is thrown.
    /// </summary>
    public void Write(string json)
    {
      tokenStack.Read(json);
      // Rows are flushed here only when batchSize is 0 or less and no error was recorded.
      if (lastError == null && batchSize <= 0)
      {
        FlushRows();
      }
      if (lastError != null)
      {
        // Errors raised by the tokenizer itself leave Read before this point; this throws the one
        // kept during the callbacks.
        throw lastError;
      }
    }
  }
}
