/*
 * Turns a stream of JSON reader events into table rows. OpenToken runs when a member or container
 * opens, WriteValue when a scalar arrives, and HandleToken when a member or container ends.
 * OpenToken keeps three path strings in step: a plain one with "[i]" markers, an indexed one with
 * real positions, and an alternate one for wildcard paths; it also switches into repeat, section
 * or nested-capture mode when a path matches the configured sets. HandleToken maps the current
 * path to a column, stores the buffered text through AddValue and SetCell, and lets CloseRow move
 * finished rows into resultRows. FlushRows copies values gathered outside repeat blocks into every
 * row, names the columns and passes the rows to outputWriter or rowSink; the three event methods
 * do nothing once lastError is set.
 */
using System;
using System.Threading;

namespace JsonParsing
{
  internal partial class JsonXmlWriter : JsonTokenReader
  {
    /// <summary>
    /// Compared with ArrayModeEachEntry, ArrayModeDelimited and ArrayModeWithIndex. It decides
    /// whether scalar array elements are kept as separate cells, joined into one cell at the
    /// closing bracket, or given a column each with the element index as a suffix.
    /// </summary>
    private int arrayMode;
    private ruL columnPaths;
    private ruL plainPathColumns;
    /// <summary>
    /// Values found outside a repeat block, keyed by the output column name. CollectSharedValue
    /// fills it, and ApplySharedValues later writes every list into every row in resultRows.
    /// </summary>
    private StringMap<string, ruX<string>> sharedValues;
    private ruO repeatPaths, sectionPaths, wildcardPaths;
    private ruL concatPaths;
    private string valueDelimiter;
    /// <summary>
    /// Maps a path to the column that receives a whole subtree as one captured value. OpenToken can
    /// add entries while running when maxDepth is exceeded, which also sets hasNestedPaths.
    /// </summary>
    private ruL nestedPaths;
    private int nestedFormat;
    private bool nestedJsonFlag, usesTransformedNames, autoDetectColumns;
    protected internal bool useIndexedPaths;
    private char pathSeparator;
    private string columnPrefix;
    /// <summary>
    /// stripLeadingIndexes removes leading "[n]" segments from relative column names.
    /// alignArrayIndexes turns cells into lists sized by the enclosing element position.
    /// collectArrayPaths records every array column name in arrayPaths, and trackElementOrder adds
    /// a "json:repeatElementOrder" cell beside each value.
    /// </summary>
    private bool stripLeadingIndexes, emitRepeatElements, alignArrayIndexes, collectArrayPaths, trackElementOrder, includeRepeatKey;
    private string repeatKeyColumn;
    /// <summary>
    /// A negative value turns off each limit. maxDepth is checked against currentDepth, and
    /// maxArrayItems sets skipFromDepth so that later array elements are dropped.
    /// </summary>
    private int maxDepth, maxArrayItems;
    private bool lowerCaseNames;
    private int batchSize;
    private bool keepBrackets, forceRowOutput, keepFirstValue, rawNestedStrings;
    /// <summary>
    /// Column key to cell position in every row. Positions are handed out by SetCell on first use
    /// and are shared by all rows, so a row created before a column existed can be shorter than the
    /// map.
    /// </summary>
    protected internal ruL keyIndexMap;
    /// <summary>
    /// resultRows holds finished rows until FlushRows. currentRow is the repeat-block row being
    /// built and arraySection is the section row being built. pendingRows holds finished section
    /// rows that CloseRow merges with currentRow when the repeat element closes.
    /// </summary>
    protected internal ruj resultRows, pendingRows, currentRow, arraySection;
    protected internal TextAccumulator valueBuffer;
    /// <summary>
    /// True when the next stored value should be null. WriteValue clears it for a non-null literal,
    /// and SetCell, OpenToken and HandleToken set it back to true after each value is used.
    /// </summary>
    protected internal bool valueIsNull;
    protected internal TextAccumulator indexedPathBuilder, pathBuilder, altPathBuilder;
    /// <summary>
    /// Slot n holds the builder length recorded just before path level n was appended. PopPath
    /// passes it back to undo that level, and GrowPathArrays enlarges the arrays when pathDepth
    /// reaches the last slot.
    /// </summary>
    protected internal int[] indexedPathLengths, pathLengths, altPathLengths;
    private int pathDepth;
    private ruL excludedConcatPaths;
    private string currentConcatPath;
    /// <summary>
    /// arrayBasePath is the plain path where the current repeat block began, and repeatBasePath is
    /// the path of the open section. pendingKey holds the wildcard path that started the block, if
    /// there is one.
    /// </summary>
    protected internal string arrayBasePath, repeatBasePath, pendingKey;
    protected internal bool inRepeatBlock;
    protected internal bool inSectionMode;
    /// <summary>
    /// Concatenated text per column. primaryValues is used outside repeat blocks and applied to
    /// every row by ApplySharedValues. secondaryValues is used inside a repeat block and
    /// tertiaryValues in section mode; CloseRow writes each of these when its element closes.
    /// </summary>
    internal StringMap<string, TextAccumulator> primaryValues, secondaryValues, tertiaryValues;
    private bool inNestedValue;
    private int nestedStartIndex;
    private bW nestedXmlWriter;
    private bk nestedJsonWriter;
    /// <summary>
    /// State kept from the previous HandleToken call. It is used to notice the same member name
    /// seen again at the same depth, and whether the last close was "]" or "}".
    /// </summary>
    private string previousToken, lastToken;
    private int previousDepth, lastArrayIndex, minIndexedPosition;
    private StringMap<string, bool> arrayPaths;
    private ruL detectedColumns;
    private int currentDepth;
    private string repeatKeyValue;
    /// <summary>
    /// Depth in tokenStack of the array whose elements are being limited; -1 means no limit is
    /// active. HandleToken drops values while the count at this depth is at or above maxArrayItems.
    /// </summary>
    private int skipFromDepth;
    /// <summary>
    /// Cached "has any entries" flags for the path maps. They let the hot paths skip map lookups,
    /// and sharedValuesApplied stops shared values being written twice into the same rows.
    /// </summary>
    private bool hasSectionPaths, hasWildcardPaths, hasColumnPaths, hasPlainPathColumns, hasNestedPaths, hasConcatPaths, sharedValuesApplied;
    /// <summary>
    /// Output column name to cell position. It is built up by BuildColumnMap and is never cleared
    /// there, so names chosen for earlier batches keep their positions.
    /// </summary>
    private ruL columnMap;
    protected internal riQ outputWriter;
    internal g tokenStack;
    protected internal rn rowSink;
    protected internal System.Exception lastError;
    internal rbD<rWj> completedRows;
    internal TextAccumulator indexBuilder, tokenPathBuilder;
    /// <summary>
    /// Positions in the current row whose first stored value was null. SetCell turns a later value
    /// for such a position into a two-element list of null and the value.
    /// </summary>
    internal ruX<int> openRowIndexes;

    public bool UsesTransformedNames()
    {
      bool result = usesTransformedNames;
      return result;
    }

    /// <summary>
    /// Gives each key in keyIndexMap an output name. The name is taken from the first of
    /// columnPaths, plainPathColumns, nestedPaths, concatPaths and detectedColumns that has the
    /// key, or is the key itself. The name is then encoded, prefixed or lowercased, made unique,
    /// and stored in columnMap with the key's cell position.
    /// </summary>
    private ruL BuildColumnMap()
    {
      ruL lockTarget = default;
      rug keys = this.keyIndexMap.q();

      while (keys.XQ())
      {
        string key = (string) keys.Xf();
        int index = (int) this.keyIndexMap.J(key);
        string name;
        
        if (this.hasColumnPaths && this.columnPaths.ContainsKey((object) key))
        {
          name = (string) this.columnPaths.J(key);
        }
        else
        {
          if (this.hasPlainPathColumns && this.plainPathColumns.ContainsKey((object) key))
          {
            name = (string) this.plainPathColumns.J(key);
          }
          else
          {
            if (this.hasNestedPaths && this.nestedPaths.ContainsKey((object) key))
            {
              name = (string) this.nestedPaths.J(key);
            }
            else
            {
              if (this.hasConcatPaths && this.concatPaths.ContainsKey((object) key))
              {
                name = (string) this.concatPaths.J(key);
              }
              else
              {
                if (this.autoDetectColumns && this.detectedColumns.ContainsKey((object) key))
                {
                  name = (string) this.detectedColumns.J(key);
                }
                else
                {
                  name = key;
                }
              }
            }
          }
        }

        if (!this.UsesTransformedNames())
        {
          // Without transformed names every chosen name goes through EncodingHelper.nQ, and the
          // prefix and duplicate handling below work on that result.
          name = EncodingHelper.nQ(name);
        }

        // The prefix is added only to names without a colon. With prefix "p", "id" becomes "p:id",
        // while "ns:id" is left unchanged.
        if (! EncodingHelper.nw(this.columnPrefix) && name.IndexOf(':') < 0)
        {
          name = this.columnPrefix + ":" + name;
        }

        // Lowercasing happens only for transformed names. Encoded names keep their case.
        if (this.lowerCaseNames && this.UsesTransformedNames())
        {
          name = name.ToLower();
        }

        // When the name is already taken by a different cell position, "dupe:" is prepended until
        // it is free or matches this position. For example, with "id" at position 0, a key at
        // position 3 that is also named "id" becomes "dupe:id", and a third such key becomes
        // "dupe:dupe:id".
        while (columnMap.ContainsKey((object) name) && (int)columnMap.J(name) != index)
        {
          name = "dupe:" + name;
        }

        // A name that already maps to this same position is left as it is. Only new names are
        // inserted, and the insert is made while holding the monitor of columnMap.
        if (! columnMap.ContainsKey((object) name))
        {
          bool lockTaken = false;
          try
          {
            Monitor.Enter(lockTarget = this.columnMap, ref lockTaken);
            this.columnMap.C(name, (object) index);
          }
          finally
          {
            if (lockTaken)
            {
              Monitor.Exit(lockTarget);
            }
          }
        }
      }

      
      ruL result = this.columnMap;
      return result;
    }

    /// <summary>
    /// Writes every value in sharedValues, and every concatenated value in primaryValues, into each
    /// row of resultRows through SetCell. A shared column with several values therefore ends up as
    /// a list cell unless keepFirstValue keeps only the first. SetCell also resets valueBuffer and
    /// valueIsNull each time it is called.
    /// </summary>
    private void ApplySharedValues()
    {
      int rowIndex;
      rug keys;
      string key;

      // The flag stops the same shared values from being added twice to rows that already got
      // them. FlushRows sets it back to false only when batchSize is positive.
      if (this.sharedValuesApplied)
      {
        return;
      }

      for (rowIndex = 0; rowIndex < resultRows.D(); rowIndex++)
      {
        keys = sharedValues.T();
        while (keys.XQ())
        {
          key = (string) keys.Xf();
          foreach (string value in sharedValues.E(key))
          {
            SetCell((ruj) resultRows.E(rowIndex), key, value);
          }
        }
        
        if (hasConcatPaths)
        {
          keys = primaryValues.T();
          while (keys.XQ())
          {
            key = (string) keys.Xf();
            SetCell((ruj) resultRows.E(rowIndex), key, primaryValues.E(key).ToString());
          }
        }
      }

      this.sharedValuesApplied = true;
    }

    /// <summary>
    /// Sends every row in resultRows to the output. Batching is used only when there is a rowSink
    /// and a positive batchSize.
    /// </summary>
    private void FlushRows()
    {
      int batchFlag;
      if (rowSink != null && batchSize > 0)
      {
        batchFlag = 1;
      }
      else
      {
        batchFlag = 0;
      }
      bool batching = batchFlag != 0;
      // Shared values are applied before the column map is built because SetCell may add new keys
      // to keyIndexMap. Those keys must be present when BuildColumnMap names the columns.
      this.ApplySharedValues();
      ruL columns = BuildColumnMap();
      int rowIndex;
      rWj row, record;
      rug names;
      ruj values;
      int count;
      string name;
      int index;

      if (batching)
      {
        this.completedRows = new rbD<rWj>();
      }
      
      for (rowIndex = 0; rowIndex < resultRows.D(); rowIndex++)
      {
        if (batching)
        {
          row = this.outputWriter.ds();
        }
        else
        {
          row = this.outputWriter.dt();
        }
        // With transformed names the row gets the raw cell list and the whole column map.
        // Otherwise a record is filled name by name from the cells.
        if (this.UsesTransformedNames())
        {
          row.XV(true);
          row.Xd((ruj) resultRows.E(rowIndex));
          row.Xm(columns);
        }
        else
        {
          record = this.outputWriter.ds();
          names = columns.q();
          values = (ruj) this.resultRows.E(rowIndex);
          count = values.D();
          while (names.XQ())
          {
            name = (string) names.Xf();
            index = (int) columns.J(name);
            // Rows finished before a column was first used are shorter than that column's
            // position, so such names are skipped for this row rather than read past its end.
            if (index >= count)
            {
              continue;
            }
            // List cells, made by SetCell or by CloseRow merges, go through jm; single values are
            // cast to string and go through jj.
            if (values.E(index) is ruj)
            {
              record.jm(name, (ruj) values.E(index));
            }
            else
            {
              record.jj(name, (string) values.E(index));
            }
          }
          row.Xj(record);
        }

        // With no rowSink, outputWriter.dG is called once per row. A sink without batching
        // receives the writer once per row through P. In batching mode the rows are collected in
        // completedRows and handed over in a single H call after the loop.
        if (rowSink == null)
        {
          this.outputWriter.dG();
        }
        else
        {
          if (! batching)
          {
            rowSink.P(this.outputWriter);
          } else
          {
            completedRows.Add(row);
          }
        }
      }

      if (batching)
      {
        rowSink.H(completedRows);
      }
      
      // With a positive batchSize, sent rows are cleared and sharedValuesApplied is reset so the
      // next batch receives the shared values again. This happens even when there is no rowSink.
      if (batchSize > 0)
      {
        resultRows.Clear();
        this.sharedValuesApplied = false;
      }
    }

    /// <summary>
    /// Builds a column name from the current path, made relative to the section or repeat base. It
    /// falls back to "/", which becomes the single pathSeparator character.
    /// </summary>
    private string GetColumnName()
    {
      string path = "/";

      if (inSectionMode)
      {
        // In section mode the offset passed is arrayBasePath.Length + 1, one past the base path
        // and the slash that follows it.
        if (this.repeatBasePath.Length <= this.pathBuilder.b())
        {
          path = StringUtil.L(pathBuilder, arrayBasePath.Length + 1);
        }
      }
      else if (inRepeatBlock)
      {
        string fullPath = this.useIndexedPaths ? this.indexedPathBuilder.ToString() : this.pathBuilder.ToString();
        int baseSlash = this.arrayBasePath.LastIndexOf('/');
        int lastSlash = fullPath.LastIndexOf('/');
        // The relative part is found only when the path has a slash beyond the base path's last
        // slash and does not end in a slash. The first cut starts after the base's last slash, and
        // the second cut starts after the next slash in what remains.
        if (lastSlash > baseSlash && lastSlash != fullPath.Length - 1)
        {
          path = StringUtil.h(fullPath, baseSlash + 1);
          path = StringUtil.h(path, path.IndexOf('/') + 1);
          if (this.stripLeadingIndexes)
          {
            // Each leading "[n]" is cut off after its "]", together with one slash that follows
            // it, so "[0]/[1]/name" is reduced step by step to "name".
            while (path.IndexOf('[') == 0)
            {
              path = StringUtil.h(path, path.IndexOf(']') + 1);
              if (path.IndexOf('/') == 0)
              {
                path = StringUtil.h(path, 1);
              }
            }
          }
        }
      }

      // The output can never be longer than the input, so a char array of the path's length is
      // enough. Slashes become pathSeparator, a backslash is kept, and a slash or backslash right
      // after a kept backslash replaces it. With '_' as separator and keepBrackets false,
      // "items[2]/name" becomes "items_2_name", and "a\/b" becomes "a/b".
      char[] chars = new char [path.Length];
      int length = 0;
      int position = 0;

      while (position < path.Length)
      {
        char ch = path[position];
        if (ch == '/' || ch == '\\')
        {
          if (length != 0 && chars[length - 1] == '\\')
          {
            length -= 1;
            chars[length] = ch;
            length += 1;
          }
          else
          {
            chars[length] = ch == '\\' ? '\\' : this.pathSeparator;
            length += 1;
          }
        }
        else if (ch == '[' && !keepBrackets)
        {
          chars[length] = this.pathSeparator;
          length += 1;
        }
        else if (ch != ']' || keepBrackets)
        {
          chars[length] = ch;
          length += 1;
        }
        position += 1;
      }
      
      string result = new string(chars, 0, length);
      return result;
    }

    /// <summary>
    /// Removes one pair of surrounding double quotes only when the text both starts and ends with
    /// one. Empty text and any other text come back unchanged.
    /// </summary>
    public string Unquote(string text)
    {
      string result;
      if (text.Length > 0 && text[0] == '\"' && text[text.Length - 1] == '\"')
      {
        result = StringUtil.b(text, 1, text.Length - 1);
      }
      else
      {
        result = text;
      }
      return result;
    }

    /// <summary>
    /// Adds one scalar token to valueBuffer. When the buffer already holds text, valueDelimiter is
    /// put first, so two calls with "a" and "b" and delimiter "," leave "a,b". The literal null
    /// stores nothing and sets valueIsNull, but a delimiter may still be added before it.
    /// </summary>
    public void WriteValue(string token)
    {
      string value;
      if (this.lastError != null)
      {
        return;
      }
      try
      {
        value = "";
        // During JSON nested capture the token is kept as written, quotes included, because it is
        // passed on to the nested JSON writer. XML capture goes through the normal branch below.
        if (this.inNestedValue && this.nestedFormat != NestedFormatXml)
        {
          if (this.nestedFormat == NestedFormatJson)
          {
            value = token;
          }
        }
        else
        {
          if (token.Equals("null"))
          {
            value = null;
            this.valueIsNull = true;
          }
          else
          {
            // When nested paths exist with a non-XML format, and raw nested strings are off, plain
            // values are passed through EncodingHelper.ge and then unquoted. Otherwise the token
            // is kept as it arrived.
            if (this.hasNestedPaths && this.nestedFormat != NestedFormatXml && !rawNestedStrings)
            {
              value = this.Unquote(EncodingHelper.ge(token));
            }
            else
            {
              value = token;
            }
            this.valueIsNull = false;
          }
        }
        if (this.valueBuffer.b() > 0)
        {
          this.valueBuffer.Xs(valueDelimiter);
        }
        if (value != null)
        {
          this.valueBuffer.Xs(value);
        }
      }
      catch (Exception ex)
      {
        lastError = ex;
      }
    }

    /// <summary>
    /// Handles the start of a member name or a "{" / "[" container. It extends the path builders,
    /// switches repeat, section and nested-capture modes, and stores any buffered text when a
    /// container opens. The final push of each step must match a PopPath in HandleToken.
    /// </summary>
    public void OpenToken(string token)
    {
      string wildcardPath;
      int depth, index;
      string columnName;
      int i;

      if (this.lastError != null)
      {
        return;
      }
      
      try
      {
        // A full batch is flushed before a new repeat element starts, when resultRows holds
        // exactly batchSize rows.
        if (inRepeatBlock && batchSize > 0 && resultRows.D() == batchSize)
        {
          FlushRows();
        }

        wildcardPath = "";
        // The branches below can raise pathDepth by one before writing its slot, so the arrays are
        // grown while one free slot is still left.
        if (pathDepth == indexedPathLengths.Length - 1)
        {
          GrowPathArrays();
        }
        depth = tokenStack.x() - 1;
        // This token is an element of an array. In indexed mode a nested "[" pushes a level that
        // adds the real index to the indexed path and "[i]" to the plain path. A grandchild of an
        // array gets a slash first.
        if (IsArrayChild(depth))
        {
          index = tokenStack.L(depth - 1);
          if (useIndexedPaths)
          {
            if (token.Equals("["))
            {
              pathDepth += 1;
              indexedPathLengths[pathDepth] = indexedPathBuilder.b();
              pathLengths[pathDepth] = pathBuilder.b();
              if (hasWildcardPaths)
              {
                altPathLengths[pathDepth] = altPathBuilder.b();
              }
              if (IsArrayGrandchild(depth))
              {
                indexedPathBuilder.Xs("/");
                pathBuilder.Xs("/");
                if (hasWildcardPaths)
                {
                  altPathBuilder.Xs("/");
                }
              }

              indexedPathBuilder.Xs("[").Xs(index).Xs("]");
              pathBuilder.Xs("[i]");

              if (hasWildcardPaths)
              {
                altPathBuilder.Xs("[i]");
              }
            }
            else
            {
              if (IsArrayGrandchild(depth))
              {
                pathDepth += 1;
                indexedPathLengths[pathDepth] = indexedPathBuilder.b();
                indexedPathBuilder.Xs("/").Xs("[").Xs(index).Xs("]");
                pathLengths[pathDepth] = pathBuilder.b();
                pathBuilder.Xs("/[i]");

                if (hasWildcardPaths)
                {
                  altPathLengths[pathDepth] = altPathBuilder.b();
                  altPathBuilder.Xs("/[i]");
                }
              }
              else
              {
                // An object element pushes a level only from minIndexedPosition on and not at
                // arrayBasePath. At repeatBasePath the index is not appended, and the plain and
                // alternate lengths are recorded without text, so PopPath puts back what was
                // already there. HandleToken uses the same test before popping.
                if (index >= minIndexedPosition && !this.indexedPathBuilder.ToString().Equals(arrayBasePath))
                {
                  pathDepth += 1;
                  indexedPathLengths[pathDepth] = indexedPathBuilder.b();
                  if (! this.indexedPathBuilder.ToString().Equals(repeatBasePath))
                  {
                    indexedPathBuilder.Xs("[").Xs(index).Xs("]");
                  }
                  pathLengths[pathDepth] = pathBuilder.b();
                  if (hasWildcardPaths)
                  {
                    altPathLengths[pathDepth] = altPathBuilder.b();
                  }
                }
              }
            }
          }
          if (inRepeatBlock && token.Equals("["))
          {
            currentDepth += 1;
          }
          // The limit is tied first to the enclosing array at depth - 1. A nested "[" whose parent
          // array is still below maxArrayItems moves the limit to its own depth instead.
          if (maxArrayItems >= 0 && inRepeatBlock && ! arrayBasePath.Equals(pathBuilder.ToString()))
          {
            skipFromDepth = depth - 1;
            if (tokenStack.L(skipFromDepth) < maxArrayItems && token.Equals("["))
            {
              skipFromDepth = depth;
            }
          }
        }
        else
        {
          if (!token.Equals("{") && ! token.Equals("["))
          {
            if (hasWildcardPaths)
            {
              wildcardPath = (useIndexedPaths ? indexedPathBuilder : pathBuilder) + "/*";
            }
            pathDepth += 1;
            pathLengths[pathDepth] = pathBuilder.b();
            pathBuilder.Xs("/").Xs(token);
            if (useIndexedPaths)
            {
              indexedPathLengths[pathDepth] = indexedPathBuilder.b();
              indexedPathBuilder.Xs("/").Xs(token);
            }

            if (hasWildcardPaths)
            {
              altPathLengths[pathDepth] = altPathBuilder.b();
              altPathBuilder.Xs("/").Xs(token);
            }
            if (hasConcatPaths)
            {
              currentConcatPath = useIndexedPaths ? indexedPathBuilder.ToString() : pathBuilder.ToString();
            }
          }
          else
          {
            if (token.Equals("["))
            {
              if (maxArrayItems >= 0 && inRepeatBlock && !(skipFromDepth >= 0 && tokenStack.L(skipFromDepth) >= maxArrayItems) && !arrayBasePath.Equals(pathBuilder.ToString()))
              {
                skipFromDepth = depth;
              }
              // Each distinct array column name is recorded once, together with whether it lies
              // inside a repeat block. The root name, a single pathSeparator, is left out.
              if (collectArrayPaths)
              {
                columnName = GetColumnName();
                if (! arrayPaths.ContainsKey((object) columnName) && (columnName.Length != 1 || columnName[0] != pathSeparator))
                {
                  arrayPaths.b(columnName, inRepeatBlock);
                }
              }
            }
            if (inRepeatBlock && pathBuilder.b() >= arrayBasePath.Length)
            {
              currentDepth += 1;
            }
          }
        }
        // A repeat block can start only when none is open. A wildcard match is checked first; it
        // rebuilds altPathBuilder from the wildcard path and copies the indexed lengths into
        // altPathLengths, so that PopPath can undo levels pushed before the block.
        if (!inRepeatBlock)
        {
          if (hasWildcardPaths && wildcardPaths.Contains(wildcardPath))
          {
            pendingKey = wildcardPath;
            altPathBuilder.g(0);
            altPathLengths = new int[indexedPathLengths.Length];
            for (i = 0; i <= pathDepth; i++)
            {
              altPathLengths[i] = indexedPathLengths[i];
            }
            altPathBuilder.Xs(wildcardPath);
            arrayBasePath = pathBuilder.ToString();
            inRepeatBlock = true;
            repeatKeyValue = token;
            currentDepth = 0;
          }
          else
          {
            // For a repeatPaths match, indexedPathBuilder is refilled from pathBuilder and its
            // lengths are copied from pathLengths. Both builders then start the block with the
            // same text and the same saved lengths.
            if (repeatPaths.Contains(pathBuilder.ToString()) || (useIndexedPaths && repeatPaths.Contains(indexedPathBuilder.ToString())))
            {
              inRepeatBlock = true;
              repeatKeyValue = token;
              currentDepth = 0;
              arrayBasePath = pathBuilder.ToString();
              if (useIndexedPaths)
              {
                indexedPathBuilder.g(0);
                indexedPathBuilder.Xs(pathBuilder);
                indexedPathLengths = new int[pathLengths.Length];
                for (i = 0; i <= pathDepth; i++)
                {
                  indexedPathLengths[i] = pathLengths[i];
                }
              }
            }
          }
        }
        if (hasSectionPaths && sectionPaths.Contains(pathBuilder.ToString()))
        {
          inSectionMode = true;
          repeatBasePath = pathBuilder.ToString();
        }
        // One level past maxDepth, the current path is registered as a nested path while running.
        // Everything below it is then captured as one value instead of being split into columns.
        if (maxDepth >= 0 && currentDepth == maxDepth + 1 && ! inNestedValue)
        {
          if (nestedPaths == null)
          {
            nestedPaths = new ruL();
          }
          if (! nestedPaths.ContainsKey((object) pathBuilder.ToString()))
          {
            hasNestedPaths = true;
            tokenStack.F("StringProcessingOptions=0");
            nestedPaths.C(pathBuilder.ToString(), GetColumnName());
          }
        }

        // Capture starts only inside a repeat block, at a nested path reached by the plain or
        // wildcard path. nestedStartIndex is one level higher when the capture was started by the
        // maxDepth rule. An existing writer is reset and reused instead of being created again.
        if (hasNestedPaths && !inNestedValue && inRepeatBlock && (nestedPaths.ContainsKey((object) pathBuilder.ToString()) || nestedPaths.ContainsKey((object) altPathBuilder.ToString())))
        {
          inNestedValue = true;
          nestedStartIndex = depth;
          if (currentDepth == maxDepth + 1)
          {
            nestedStartIndex-=1;
          }
          if (nestedFormat == NestedFormatXml)
          {
            if (nestedXmlWriter == null)
            {
              nestedXmlWriter = new bW();
            } else
            {
              nestedXmlWriter.D();
            }
            nestedXmlWriter.p(false);
            nestedXmlWriter.i(true);
          } else
          {
            if (nestedFormat == NestedFormatJson)
            {
              if (nestedJsonWriter == null)
              {
                nestedJsonWriter = new bk();
              } else
              {
                nestedJsonWriter.q();
              }
              nestedJsonWriter.h(true);
              nestedJsonWriter.O(nestedJsonFlag);
            }
          }
        }
        // Text left in the buffer when a container opens is stored first. In indexed mode, when
        // the path ends with an index, the last separator segment is cut off, so "tags_2" is
        // stored as "tags".
        if (valueBuffer.b() > 0 && (token.Equals("{") || token.Equals("[")))
        {
          columnName = GetColumnName();
          if (useIndexedPaths && indexedPathBuilder.T(indexedPathBuilder.b() - 1) == ']')
          {
            columnName = StringUtil.b(columnName, 0, columnName.LastIndexOf(pathSeparator));
          }
          this.AddValue(columnName, valueBuffer.ToString());
        }
        this.valueIsNull = true;
      }
      catch (Exception ex)
      {
        lastError = ex;
      }
    }

    /// <summary>
    /// Handles the end of a member or container. The tokens "]", "}" and "json" close a container;
    /// any other token, or an empty token for an array element, ends a value. The value is mapped
    /// to a column and stored, and the path level is popped.
    /// </summary>
    public void HandleToken(string token)
    {
      int depth;
      bool skipping;
      string columnName;
      Exception error;
      string tokenName;
      bool arrayEnd;
      string path, lookupPath, orderName, column, detectedName;
      int parentIndex;
      string cellValue;

      if (lastError != null)
      {
        return;
      }
      depth = tokenStack.x() - 1;
      skipping = false;
      // While the limited array's count is at or above maxArrayItems, the buffer is thrown away
      // and nothing is stored. The limit ends when its own "]" closes at skipFromDepth.
      if (skipFromDepth >= 0)
      {
        if (tokenStack.L(skipFromDepth) >= maxArrayItems)
        {
          skipping = true;
          valueBuffer.g(0);
          this.valueIsNull = true;
        }
      
        if (token.Equals("]") && depth == skipFromDepth)
        {
          skipFromDepth = -1;
        }
      }

      if (token.Equals("]") || token.Equals("}") || token.Equals("json"))
      {
        if (IsArrayChild(depth))
        {
          try
          {
            // An object that closes right after its array's "[" is stored as a null cell under its
            // column name, with an order marker when trackElementOrder is on. A BsonException here
            // is ignored so the rest of the close still runs.
            if (this.emitRepeatElements && !skipping && token.Equals("}") && previousToken.Equals("["))
            {
              columnName = GetColumnName();
              this.AddValue(columnName, (string) null);
              if (trackElementOrder)
              {
                this.AddValue("json:repeatElementOrder", columnName);
              }
            }
          } catch (BsonException) {}
          if (this.useIndexedPaths && IsArrayGrandchild(depth))
          {
            if (inNestedValue)
            {
              try
              {
                this.WriteNestedValue((string) null, false);
              }
              catch (Exception ex)
              {
                error = ex;
                this.lastError = error;
              }
            }
            this.PopPath();
          }
          else
          {
            if (token.Equals("]"))
            {
              // In delimited mode, scalar elements were joined in valueBuffer by WriteValue, and
              // the joined text is stored once at the closing bracket. For example, ["a","b"] with
              // delimiter "," becomes the single cell "a,b".
              if (arrayMode == ArrayModeDelimited && EncodingHelper.nw(lastToken))
              {
                try
                {
                  this.AddValue(this.GetColumnName(), this.valueBuffer.ToString());
                }
                catch (Exception ex)
                {
                  error = ex;
                  lastError = error;
                }
              }
              if (inNestedValue && useIndexedPaths)
              {
                try
                {
                  this.WriteNestedValue((string) null, false);
                }
                catch (Exception ex)
                {
                  error = ex;
                  lastError = error;
                }
              }
            }
            
            // Rows are not closed while a nested capture is open, because the closing tokens
            // belong to the captured value.
            if (! inNestedValue)
            {
              try
              {
                if (CloseRow(token))
                {
                  valueIsNull = true;
                }
              }
              catch (Exception ex)
              {
                error = ex;
                lastError = error;
              }
            }

            // This matches the push made in OpenToken for array elements: always for a nested "[",
            // and for objects from minIndexedPosition on and outside arrayBasePath.
            if (useIndexedPaths && (token.Equals("]") ||
                  (tokenStack.L(depth - 1) >= minIndexedPosition &&
                  !indexedPathBuilder.ToString().Equals(arrayBasePath))))
            {
              PopPath();
            }
          } 
        }
        else if (depth == 0)
        {
          // Closing at depth 0 finishes any capture, closes the row, flushes a batch, and pops the
          // last level.
          try
          {
            if (inNestedValue)
            {
              try
              {
                this.WriteNestedValue((string) null, false);
              }
              catch (Exception ex)
              {
                error = ex;
                lastError = error;
              }
            }
            if (CloseRow(token))
            {
              valueIsNull = true;
            }
            if (batchSize > 0)
            {
              FlushRows();
            }
            PopPath();
          }
          catch (Exception ex)
          {
            error = ex;
            lastError = error;
          }
        }

        // currentDepth counts levels below the repeat base and is compared with maxDepth. It is
        // set to -1 outside a block.
        if (inRepeatBlock)
        {
          if (pathBuilder.b() >= arrayBasePath.Length && !(token.Equals("}") && IsArrayChild(depth)))
          {
            currentDepth -= 1;
          }
        }
        else
        {
          currentDepth = -1;
        }
        previousToken = depth > 0 ? tokenStack.W(depth - 1) : "";
        previousDepth = depth - 1;
        lastToken = token;
        if (token.Equals("]"))
        {
          lastArrayIndex = tokenStack.L(depth);
        }
        else
        {
          lastArrayIndex = -1;
        }
      }
      else
      {
        // An empty token stands for an array element, and its name is taken from the stack entry.
        // arrayEnd is true when that entry is "[", meaning the value is a scalar array element.
        tokenName = EncodingHelper.nw(token) ? tokenStack.W(depth) : token;
        arrayEnd = EncodingHelper.nw(token) && tokenName.Equals("[");
        path = pathBuilder.ToString();
        lookupPath = useIndexedPaths ? indexedPathBuilder.ToString() : path;
        orderName = "";

        if (skipping)
        {
          if (! arrayEnd)
          {
            PopPath();
            previousToken = tokenName;
            previousDepth = depth;
          }
          else
          {
            previousToken = depth > 0 ? tokenStack.W(depth - 1) : "";
            previousDepth = depth - 1;
          }
          lastToken = token;
        }
        else
        {
          try
          {
            // The column is chosen in this order: columnPaths on the lookup path,
            // plainPathColumns, concat paths, an index-specific columnPaths key, a section column,
            // the wildcard path, and finally auto-detection. A null column means no cell is
            // written here.
            column = null;
            if (this.hasColumnPaths && this.columnPaths.ContainsKey((object) lookupPath))
            {
              // In delimited mode array elements are skipped here, because the joined value is
              // stored at the closing bracket.
              if (arrayMode != ArrayModeDelimited || !EncodingHelper.nw(token))
              {
                column = this.CollectSharedValue(columnPaths, lookupPath, arrayEnd);

                if (this.trackElementOrder)
                {
                  orderName = (string) columnPaths.J(lookupPath);
                }
              }
            }
            else if (this.hasPlainPathColumns && this.plainPathColumns.ContainsKey((object) path))
            {
              // The same name at the same depth as the previous token is not collected again.
              if (previousDepth != depth || ! previousToken.Equals(token))
              {
                column = this.CollectSharedValue(this.plainPathColumns, path, arrayEnd);

                if (this.trackElementOrder)
                {
                  orderName = (string) this.plainPathColumns.J(path);
                }
              }
            }
            else if (this.hasConcatPaths && (this.concatPaths.ContainsKey((object) currentConcatPath) || (this.concatPaths.ContainsKey(path) && !excludedConcatPaths.ContainsKey(path))))
            {
              // Concat values are added to primary, secondary or tertiary text depending on mode,
              // joined by valueDelimiter. The column is then set to null, because CloseRow or
              // ApplySharedValues writes them later. When the concat entry's mapped name is empty,
              // the key is the plain path.
              if (previousDepth != depth || ! previousToken.Equals(token) || (arrayMode == ArrayModeDelimited && lastToken.Equals("]")))
              {
                column = currentConcatPath;
                if (EncodingHelper.nw((string) concatPaths.J(currentConcatPath)))
                {
                  column = path;
                }

                if (!(arrayEnd && arrayMode == ArrayModeDelimited))
                {
                  if (inSectionMode)
                  {
                    if (tertiaryValues.ContainsKey(column))
                    {
                      tertiaryValues.E(column).Xs(valueDelimiter).Xs(valueBuffer.ToString());
                    }
                    else
                    {
                      tertiaryValues.b(column, new TextAccumulator(valueBuffer.ToString()));
                    }
                  }
                  else if (inRepeatBlock)
                  {
                    if (secondaryValues.ContainsKey(column))
                    {
                      secondaryValues.E(column).Xs(valueDelimiter).Xs(valueBuffer.ToString());
                    }
                    else
                    {
                      secondaryValues.b(column, new TextAccumulator(valueBuffer.ToString()));
                    }
                  }
                  else if (primaryValues.ContainsKey(column))
                  {
                    primaryValues.E(column).Xs(valueDelimiter).Xs(valueBuffer.ToString());
                  }
                  else
                  {
                    primaryValues.b(column, new TextAccumulator(valueBuffer.ToString()));
                  }
                }

                column = null;
              }
            }
            else
            {
              // An array element can have its own column keyed by path plus its index, for example
              // "/tags" with index 1 gives "/tags[1]". The indexed path is tried before the plain
              // path.
              if (arrayEnd && hasColumnPaths && columnPaths.ContainsKey(lookupPath + "[" + tokenStack.L(depth) + "]"))
              {
                column = this.CollectSharedValue(columnPaths, lookupPath + "[" + tokenStack.L(depth) + "]", arrayEnd);

                if (this.trackElementOrder)
                {
                  orderName = (string) columnPaths.J(lookupPath + "[" + tokenStack.L(depth) + "]");
                }
              }
              else
              {
                if (arrayEnd && hasColumnPaths && columnPaths.ContainsKey(path + "[" + tokenStack.L(depth) + "]"))
                {
                  column = this.CollectSharedValue(columnPaths, path + "[" + tokenStack.L(depth) + "]", arrayEnd);

                  if (this.trackElementOrder)
                  {
                    orderName = (string) columnPaths.J(path + "[" + tokenStack.L(depth) + "]");
                  }
                }
                else
                {
                  if (inSectionMode && hasColumnPaths && columnPaths.ContainsKey(path))
                  {
                    column = path;

                    if (this.trackElementOrder)
                    {
                      orderName = (string) columnPaths.J(path);
                    }
                  }
                  else
                  {
                    if (inRepeatBlock && hasColumnPaths && ! EncodingHelper.nw(pendingKey) && columnPaths.ContainsKey(altPathBuilder.ToString()))
                    {
                      column = altPathBuilder.ToString();
                      if (this.trackElementOrder)
                      {
                        orderName = (string) columnPaths.J(altPathBuilder.ToString());
                      }
                    }
                    else
                    {
                      // Auto-detection runs only inside a repeat block outside nested capture. It
                      // does not run right after an object closed, unless the previous token was
                      // "[".
                      if (autoDetectColumns && inRepeatBlock && !inNestedValue && !(lastToken.Equals("}") && !previousToken.Equals("[")))
                      {
                        // With a single repeat path the key stays a path, and its display name is
                        // stored once in detectedColumns. With ArrayModeWithIndex each element
                        // gets its own key, and its name ends in the separator and the index.
                        if (repeatPaths.b() == 1)
                        {
                          column = lookupPath;
                          if (! useIndexedPaths || stripLeadingIndexes)
                          {
                            column = path;
                          }

                          if (!detectedColumns.ContainsKey(column) || (arrayEnd && arrayMode == ArrayModeWithIndex))
                          {
                            detectedName = "";
                            detectedName = GetColumnName();
                            if (!tokenName.Equals("["))
                            {
                              parentIndex = tokenStack.L(depth - 1);
                              // A trailing parent index is removed by cutting as many characters
                              // as the separator plus the index take up. With '_' and index 3, two
                              // characters are cut.
                              if (parentIndex > 0)
                              {
                                indexBuilder.g(0);
                                indexBuilder.Xs(pathSeparator).Xs(parentIndex);
                                detectedName = StringUtil.b(detectedName, 0, detectedName.Length - indexBuilder.b());
                              }
                            }
                            if (!this.UsesTransformedNames())
                            {
                              detectedName = EncodingHelper.nQ(detectedName);
                            }
                            if (arrayEnd && arrayMode == ArrayModeWithIndex)
                            {
                              detectedColumns.C(column + pathSeparator + tokenStack.L(depth), detectedName + pathSeparator + tokenStack.L(depth));
                            }
                            else
                            {
                              detectedColumns.C(column, detectedName);
                            }
                          }
                          if (trackElementOrder)
                          {
                            orderName = GetColumnName();
                            if (!this.UsesTransformedNames())
                            {
                              orderName = EncodingHelper.nQ(orderName);
                            }
                          }
                        }
                        else
                        {
                          // With several repeat paths the display name itself is the key, so the
                          // same relative name under different blocks shares one column.
                          column = GetColumnName();
                          if (!tokenName.Equals("["))
                          {
                            parentIndex = tokenStack.L(depth - 1);
                            if (parentIndex > 0)
                            {
                              indexBuilder.g(0);
                              indexBuilder.Xs(pathSeparator).Xs(parentIndex);
                              column = StringUtil.b(column, 0, column.Length - indexBuilder.b());
                            }
                          }
                          if (!this.UsesTransformedNames())
                          {
                            column = EncodingHelper.nQ(column);
                          }

                          if (this.trackElementOrder)
                          {
                            orderName = column;
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
            
            if (inNestedValue)
            {
              this.WriteNestedValue(token, arrayEnd);
            }
            else if (EncodingHelper.nw(column))
            {
            }
            else
            {
              if (arrayMode == ArrayModeDelimited)
              {
                if (!EncodingHelper.nw(token))
                {
                  // In delimited mode, a null value repeating the previous member name right after
                  // "]" is not stored again.
                  if (!(valueIsNull && previousDepth == depth && previousToken.Equals(token) && lastToken.Equals("]")))
                  {
                    this.AddValue(column, this.valueIsNull ? null : this.valueBuffer.ToString());
                    if (this.trackElementOrder)
                    {
                      this.AddValue("json:repeatElementOrder", orderName);
                    }
                  }
                }
              }
              else
              {
                if (arrayEnd && arrayMode == ArrayModeWithIndex)
                {
                  // In index mode the element index becomes part of the column, so "/tags" with
                  // separator '_' and element 2 is stored as "/tags_2".
                  column = column + pathSeparator + tokenStack.L(depth);
                  if (this.trackElementOrder)
                  {
                    orderName = orderName + pathSeparator + tokenStack.L(depth);
                  }
                }
                if (arrayEnd || previousDepth != depth || ! previousToken.Equals(token) || tokenName.Equals(lastToken))
                {
                  cellValue = this.valueIsNull ? null : this.valueBuffer.ToString();
                  // A null value for the section's own base member is not stored as a cell.
                  if (inSectionMode && cellValue == null && path.Equals(repeatBasePath) && path.EndsWith(token))
                  {
                    // do nothing
                  }
                  else
                  {
                    this.AddValue(column, this.valueIsNull ? null : this.valueBuffer.ToString());
                    if (trackElementOrder)
                    {
                      this.AddValue("json:repeatElementOrder", orderName);
                    }
                  }
                }
              }
            }

            // When the token is itself the name, the row may be closed here. CloseRow acts only
            // when the path equals a base path.
            if (tokenName.Equals(token))
            { 
              CloseRow(token);
            }
          }
          catch (Exception ex)
          {
            error = ex;
            this.lastError = error;
          }
          // The buffer is kept only for scalar array elements outside capture in the delimited and
          // with-index modes, so that their values build up.
          if (!(token.Equals("") && !inNestedValue && arrayMode != ArrayModeEachEntry))
          {
            valueBuffer.g(0);
            valueIsNull = true;
          }
          // Array elements were not pushed as a named level, so only named members pop one.
          if (!arrayEnd)
          {
            PopPath();
            previousToken = tokenName;
            previousDepth = depth;
          }
          else
          {
            previousToken = depth > 0 ? tokenStack.W(depth - 1) : "";
            previousDepth = depth - 1;
          }
          lastToken = token; 
        }
      }
    }

    /// <summary>
    /// Outside a repeat block the value is added under its mapped column in sharedValues, and null
    /// is returned so no cell is written now. A delimited array element first clears that column's
    /// list. Inside a block the path itself is returned as the column key.
    /// </summary>
    private string CollectSharedValue(ruL map, string path, bool arrayEnd)
    {
      string column, result;
      if (!inRepeatBlock)
      {
        column = (string) map.J(path);
        if (!sharedValues.ContainsKey((object )column))
        {
          sharedValues.b(column, new ruX<string>());
        }
        else
        {
          if (arrayEnd && arrayMode == ArrayModeDelimited)
          {
            sharedValues.E(column).Clear();
          }
        }
        sharedValues.E(column).Add(valueBuffer.ToString());
        result = null;
      }
      else
      {
        result = path;
      }
      return result;
    }

    /// <summary>
    /// True when the stack entry one level up is "[", which means the token at depth is an array
    /// element.
    /// </summary>
    private bool IsArrayChild(int depth)
    {
      bool result;
      if (depth >= 1 && tokenStack.W(depth - 1).Equals("["))
      {
        result = true;
      }
      else
      {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// True when the stack entry two levels up is "[", so the parent of the token at depth is an
    /// array element.
    /// </summary>
    private bool IsArrayGrandchild(int depth)
    {
      bool result;
      if (depth >= 2 && tokenStack.W(depth - 2).Equals("["))
      {
        result = true;
      }
      else
      {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Sends the value to the section row in section mode, and to the current repeat row otherwise.
    /// </summary>
    private void AddValue(string column, string value)
    {
      if (inSectionMode)
      {
        SetCell(arraySection, column, value);
      }
      else
      {
        SetCell(this.currentRow, column, value);
      }
    }

    /// <summary>
    /// Stores a value at the key's cell position, growing the row as needed. A second value for the
    /// same cell makes it a list, unless keepFirstValue is set, in which case the new value is
    /// dropped. On every path out it resets valueBuffer and valueIsNull.
    /// </summary>
    private void SetCell(ruj row, string column, string value)
    {
      object existingIndex = keyIndexMap.J(column);
      int index;
      object cell;
      bool pad;
      string name;
      int parentDepth;
      int count;
      ruj list;
      ruj existing;
      int pendingPosition;

      if (existingIndex == null)
      {
        index = keyIndexMap.i();
        keyIndexMap.C(column, (object) index);
      }
      else
      {
        index = (int) existingIndex;
      }
      if (index >= row.D())
      {
        row.b(index + 1);
      }
      cell = row.E(index);
      // With alignment on, a value inside an object that is itself an array element makes its cell
      // a list sized by that element's position. Values from later elements then line up with
      // their positions. The column's own member directly under the base path is not padded.
      if (this.alignArrayIndexes)
      {
        pad = true;
        name = column;
        if (this.autoDetectColumns && column[0] == '/')
        {
          name = GetColumnName();
        }
        if (this.inSectionMode)
        {
          if (pathBuilder.ToString().Equals(this.repeatBasePath + "/" + StringUtil.h(name, name.IndexOf(pathSeparator) + 1)))
          {
            pad = false;
          }
        }
        else
        {
          if (pathBuilder.ToString().Equals(arrayBasePath + "/" + name))
          {
            pad = false;
          }
        }

        if (pad)
        {
          parentDepth = this.tokenStack.x() - 2;
          if (parentDepth >= 0 && this.tokenStack.W(parentDepth).Equals("{") && IsArrayChild(parentDepth))
          {
            count = this.tokenStack.L(parentDepth - 1);
            if (cell == null)
            {
              if (count > 0)
              {
                list = new ruj();
                list.b(count);
                row.w(list, index);
                cell = list;
              }
            }
            else
            {
              if (cell is ruj)
              {
                existing = (ruj) cell;
                if (count > existing.D())
                {
                  existing.b(count);
                }
              }
              else
              {
                list = new ruj();
                list.Add((string) cell);
                if (count > list.D())
                {
                  list.b(count);
                }
                row.w(list, index);
                cell = list;
              }
            }
          }
        }
      }
      if (cell == null)
      {
        if (this.HasPendingIndexes)
        {
          pendingPosition = openRowIndexes.IndexOf((object)index);
        }
        else
        {
          pendingPosition = -1;
        }

        // A value arriving for a position that was stored as null earlier in this row becomes the
        // list [null, value]. The position is then no longer pending, and the flag is cleared when
        // none remain.
        if (pendingPosition >= 0)
        {
          list = new ruj();
          list.Add(null);
          list.Add(value);
          row.w(list, index);
          openRowIndexes.O(pendingPosition);
          if (openRowIndexes.M() == 0)
          {
            this.HasPendingIndexes = false;
          }
        }
        else
        {
          row.w(value, index);
          // A null first value is recorded as pending, so a later value can be told apart from an
          // ordinary second value.
          if (value == null)
          {
            this.openRowIndexes.Add(index);
            this.HasPendingIndexes = true;
          }
        }
      }
      else
      {
        if (cell is ruj)
        {
          ((ruj) cell).Add(value);
        }
        else if (this.keepFirstValue)
        {
          this.valueBuffer.g(0);
          this.valueIsNull = true;
          return;
        }
        else
        {
          list = new ruj();
          list.Add((string) cell);
          list.Add(value);
          row.w(list, index);
        }
      }

      this.valueBuffer.g(0);
      this.valueIsNull = true;
    }

    /// <summary>
    /// Finishes a repeat element or a section element when the current path equals its base path,
    /// and returns true in that case. Outside a repeat block, or at any other path, it returns
    /// false and nothing changes.
    /// </summary>
    private bool CloseRow(string token)
    {
      string path;
      rug keys;
      string key;
      int i;
      ruj merged, pending;
      int count, k;
      object cell;
      ruj list;
      bool result;

      if (!inRepeatBlock)
      {
        return false;
      }

      path = pathBuilder.ToString();
      if (path.Equals(arrayBasePath))
      {
        // Concatenated text gathered for this repeat element is stored now, before the row is
        // handed off.
        if (hasConcatPaths)
        {
          keys = secondaryValues.T();
          while (keys.XQ())
          {
            key = (string) keys.Xf();
            AddValue(key, secondaryValues.E(key).ToString());
          }
          secondaryValues.Clear();
        }

        // The block ends only when the closing token is the base path's own last name. Closing one
        // element inside the array leaves it open.
        if (path.EndsWith(token) && !EncodingHelper.nw(token))
        {
          this.inRepeatBlock = false;
        }

        if (this.pendingRows.D() > 0)
        {
          if (this.includeRepeatKey)
          {
            AddValue(repeatKeyColumn, repeatKeyValue);
          }
          // Each finished section row is merged with a copy of currentRow. An empty cell takes the
          // section value, and two values are joined into a list, so "A" and "x" become ["A","x"].
          // A list cell from currentRow is copied into a new list before it is extended, which
          // leaves the list held by currentRow for the next section row.
          for (i = 0; i < this.pendingRows.D(); i++)
          {
            merged = new ruj();
            pending = (ruj) this.pendingRows.E(i);

            merged.a(currentRow);
            count = pending.D();
            if (count > currentRow.D())
            {
              merged.b(count);
            }
            for (k = 0; k < count; k++)
            {
              if (merged.E(k) == null)
              {
                merged.w(pending.E(k), k);
              }
              else if (pending.E(k) != null)
              {
                cell = merged.E(k);
                if (cell is ruj)
                {
                  list = new ruj();
                  list.a((ruj) cell);
                  merged.w(list, k);
                  cell = list;
                  if (pending.E(k) is ruj)
                  {
                    ((ruj) cell).a((ruj) pending.E(k));
                  }
                  else
                  {
                    ((ruj) cell).Add((string) pending.E(k));
                  }
                }
                else
                {
                  list = new ruj();
                  list.Add((string) cell);
                  if (pending.E(k) is ruj)
                  {
                    list.a((ruj) pending.E(k));
                  }
                  else
                  {
                    list.Add((string) pending.E(k));
                  }
                  merged.w(list, k);
                }
              }
            }

            resultRows.Add(merged);
          }

          pendingRows = new ruj();
        }
        else
        {
          if (forceRowOutput || !hasSectionPaths)
          {
            if ((inRepeatBlock || currentRow.D() > 0 || token.Equals("]")) && (EncodingHelper.nw(pendingKey) || !(arrayBasePath + "/*").Equals(pendingKey)))
            {
              if (this.includeRepeatKey)
              {
                this.AddValue(this.repeatKeyColumn, this.repeatKeyValue);
              }
              this.resultRows.Add(currentRow);
            }
          }
        }
        // Each repeat element starts with a new row and no pending null positions.
        currentRow = new ruj();
        openRowIndexes.Clear();
        HasPendingIndexes = false;
        result = true;
      }
      else if (path.Equals(repeatBasePath))
      {
        if (hasConcatPaths)
        {
          keys = tertiaryValues.T();
          while (keys.XQ())
          {
            key = (string) keys.Xf();
            AddValue(key, tertiaryValues.E(key).ToString());
          }
          tertiaryValues.Clear();
        }

        if (path.EndsWith(token))
        {
          this.inSectionMode = false;
          this.repeatBasePath = "";
        }

        // The section row joins pendingRows when the section is still open or the row holds cells,
        // and CloseRow later merges it into the enclosing repeat row.
        if (inSectionMode || arraySection.D() > 0)
        {
          this.pendingRows.Add(arraySection);
          this.arraySection = new ruj();
          openRowIndexes.Clear();
          HasPendingIndexes = false;
        }
        result = true;
      }
      else
      {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Adds one value to the open nested capture and, when the capture's base path closes, stores
    /// the captured text as one cell. The path written is built from the stack, starting at
    /// nestedStartIndex.
    /// </summary>
    private void WriteNestedValue(string token, bool arrayEnd)
    {
      int depth = tokenStack.x() - 1;
      int i;
      string path, altPath, text;
      // A token repeated at the same depth after an indexed close is not written twice.
      if (token != null && (previousDepth != depth || !previousToken.Equals(token) || lastArrayIndex < 0))
      {
        tokenPathBuilder.g(0);
        // Object levels add nothing. Array levels add "/Row", except an innermost array whose
        // parent is not an array. Names add "/name", or "~empty~" when the name is empty, followed
        // by "[n]" when the position is above zero.
        for (i = nestedStartIndex; i <= depth; i++)
        {
          if (tokenStack.W(i).Equals("{"))
          {
            continue;
          }
          if (tokenStack.W(i).Equals("["))
          {
            if (!(i == depth && !tokenStack.W(i - 1).Equals("[")))
            {
              tokenPathBuilder.Xs("/Row");
            }
          }
          else
          {
            tokenPathBuilder.Xs("/");
            if (EncodingHelper.nw(tokenStack.W(i)))
            {
              tokenPathBuilder.Xs("~empty~");
            }
            else
            {
              tokenPathBuilder.Xs(tokenStack.W(i));
            }
          }
          if (tokenStack.L(i) > 0)
          {
            tokenPathBuilder.Xs("[").Xs(tokenStack.L(i)).Xs("]");
          }
        }
        if (nestedFormat == NestedFormatXml)
        {
          nestedXmlWriter.b(tokenPathBuilder.ToString(), valueBuffer.ToString());
        }
        else if (nestedFormat == NestedFormatJson)
        {
          if (arrayEnd)
          {
            // A scalar element of a JSON capture always has an index in its path, and "[0]" is
            // added when the path does not already end with one.
            if (!tokenPathBuilder.ToString().EndsWith("]"))
            {
              tokenPathBuilder.Xs("[0]");
            }
            nestedJsonWriter.g(tokenPathBuilder.ToString(), valueBuffer.ToString());
          }
          else
          {
            if (lastToken.Equals("]") && previousToken.Equals(token))
            {
              // A null value at the top level of the capture, with no second slash in the path, is
              // not written.
              if (!(this.valueIsNull && ! (tokenPathBuilder.ToString().IndexOf('/', 1) > 0)))
              {
                nestedJsonWriter.g(tokenPathBuilder.ToString() + "[0]", valueIsNull ? null : valueBuffer.ToString());
              }
            }
            else if (lastToken.Equals("}") && previousToken.Equals(token))
            {
              if (!(this.valueIsNull && ! (tokenPathBuilder.ToString().IndexOf('/', 1) > 0)))
              {
                nestedJsonWriter.g(tokenPathBuilder.ToString(), valueIsNull ? null : valueBuffer.ToString());
              }
            }
            else
            {
              nestedJsonWriter.g(tokenPathBuilder.ToString(), valueBuffer.ToString());
            }
          }
        }
      }
      path = pathBuilder.ToString();
      altPath = altPathBuilder.ToString();
      // The capture ends only for a member close, not an array element. The text is stored under
      // whichever of the plain or wildcard path is registered, and the literal "null" is stored as
      // a null cell.
      if (inRepeatBlock && ! arrayEnd)
      {
        if (nestedFormat == NestedFormatXml)
        {
          if (this.nestedPaths.ContainsKey(path))
          {
            text = nestedXmlWriter.ToString();
            nestedXmlWriter.D();
            AddValue(path, text.Equals("null") ? null : text);
            inNestedValue = false;
          }
          else
          {
            if (this.nestedPaths.ContainsKey(altPath))
            {
              text = nestedXmlWriter.ToString();
              nestedXmlWriter.D();
              AddValue(altPath, text.Equals("null") ? null : text);
              inNestedValue = false;
            }
          }
        }
        else if (nestedFormat == NestedFormatJson)
        {
          if (this.nestedPaths.ContainsKey(path))
          {
            text = nestedJsonWriter.ToString();
            nestedJsonWriter.q();
            AddValue(path, text.Equals("null") ? null : text);
            inNestedValue = false;
          }
          else
          {
            if (this.nestedPaths.ContainsKey(altPath))
            {
              text = nestedJsonWriter.ToString();
              nestedJsonWriter.q();
              AddValue(altPath, text.Equals("null") ? null : text);
              inNestedValue = false;
            }
          }
        }
      }
    }

    /// <summary>
    /// Undoes the last pushed level on every active builder by passing back the lengths saved when
    /// it was pushed. It also refreshes currentConcatPath so concat lookups follow the parent path.
    /// </summary>
    private void PopPath()
    {
      pathBuilder.g(pathLengths[pathDepth]);
      if (useIndexedPaths)
      {
        indexedPathBuilder.g(indexedPathLengths[pathDepth]);
      }

      if (hasWildcardPaths)
      {
        altPathBuilder.g(altPathLengths[pathDepth]);
      }
      pathDepth -= 1;
      if (hasConcatPaths)
      {
        currentConcatPath = useIndexedPaths ? indexedPathBuilder.ToString() : pathBuilder.ToString();
      }
    }

    /// <summary>
    /// Doubles all three length arrays together, for example from 8 to 16, and copies slots 0 to
    /// pathDepth. The three arrays always keep the same size.
    /// </summary>
    private void GrowPathArrays()
    {
      int size = indexedPathLengths.Length * 2;
      int[] indexed = new int [size];
      int[] plain = new int [size];
      int[] alt = new int [size];

      for (int i = 0; i <= pathDepth; i++)
      {
        indexed[i] = indexedPathLengths[i];
        plain[i] = pathLengths[i];
        alt[i] = altPathLengths[i];
      }
      indexedPathLengths = indexed;
      pathLengths = plain;
      altPathLengths = alt;
    }

    public static string ConvertPath(string path)
    {
      string result = ConvertPathWithMode(path, false);
      return result;
    }

    /// <summary>
    /// Converts a path that starts with "$" into the slash form used by the path builders. Any
    /// other path is returned unchanged. Dots become single slashes except inside quotes, and
    /// quoted bracket names become plain segments unless keepQuotedBrackets is set. For example,
    /// "$.a['b.c']" yields "/a/b.c".
    /// </summary>
    public static string ConvertPathWithMode(string path, bool keepQuotedBrackets)
    {
      if (path.IndexOf('$') == 0)
      {
        path = StringUtil.h(path, 1);
        TextAccumulator builder = new TextAccumulator("/");
        bool inQuotes = false;
        char previous = '/';
        for (int i = 0; i < path.Length; i++)
        {
          if (path[i] == '.')
          {
            if (inQuotes)
            {
              builder.Xs(".");
            }
            else
            {
              if (builder.T(builder.b() - 1) != '/')
              {
                builder.Xs("/");
              }
            }
          }
          else if (path[i] == '[')
          {
            if (path[i + 1] != '\'')
            {
              builder.Xs("[");
            }
            else
            {
              if (keepQuotedBrackets)
              {
                if (i > 1 && path[i - 1] == ']')
                {
                  builder.Xs("/");
                }
                builder.Xs("[");
              }
              else
              {
                if (builder.T(builder.b() - 1) != '/')
                {
                  builder.Xs("/");
                }
              }
            }
          }
          else if (path[i] == '\'')
          {
            if (inQuotes)
            {
              inQuotes = false;
            }
            else
            {
              inQuotes = true;
            }
          }
          else if (path[i] == ']')
          {
            // The "]" that closes a quoted name is dropped unless quoted brackets are kept. The
            // "]" after a numeric index is always kept.
            if (!(previous == '\'' && !keepQuotedBrackets))
            {
              builder.Xs(']');
            }
          }
          else
          {
            builder.Xs(path[i]);
          }
          previous = path[i];
        }

        return builder.ToString();
      }
      else
      {
        return path;
      }
    }

    /// <summary>
    /// Has no effect; the index and name passed in are not used.
    /// </summary>
    public void NotifyIndex(int index, string name)
    {
    }

    public void NotifyName(string name)
    {
    }

    public void NotifyEnd(string name)
    {
    }

    public static string XmlFormatName = "xml", JsonFormatName = "json";
    static int NestedFormatXml = 0, NestedFormatJson = 1;
    public static string PushEachEntryOption = "pusheachentry", PushAsDelimitedOption = "pushasdelimited", PushWithIndexOption = "pushwithindex";
    static int ArrayModeEachEntry = 0, ArrayModeDelimited = 1, ArrayModeWithIndex = 2; 
    internal static int[] PrimeTable = new int[] {11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401};
    /// <summary>
    /// True while openRowIndexes has entries. SetCell sets and clears it, and CloseRow clears it
    /// when a row or section closes.
    /// </summary>
    internal bool HasPendingIndexes;
  }
}
