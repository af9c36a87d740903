/*
 * Turns a RetrieveMultipleResponse into rows. oX maps each element to a numeric state, oC stores
 * u() in Type or InnerType in states 21 and 30, and Un keeps each element's text on _current. When
 * a key/value pair under Attributes closes, AddAttribute writes one or more columns to _row
 * according to that type, caches a copy and resets _current; when an Entity or the
 * RetrieveMultipleResult closes, FlushRow passes _row to FR and starts a new one. MoreRecords, the
 * paging cookie and each formatted value also go onto _row.
 */
using System;
using System.Data;
using System.Data.CData.DynamicsCRM;

namespace brabetix {
  internal sealed class HFN : HFD {

    #region Fields

    // Local row used to read new rows.
    private HJQ _row = null;

    // Local attribute value.
    private HFN.AttributeValue _current = null;

    // Map of elements to cache.
    private CDR _cache = new CDR();

    #endregion

    #region Constructors

    public HFN(HHC config) : base(config) {
      _row = new HJQ();
      _current = new HFN.AttributeValue();
      this._cache = new CDR();
    }

    #endregion

    #region Element handlers

    /// <summary>
    /// State 21 is the value of an attribute pair and 30 a Value element inside it; AddAttribute
    /// chooses how to write the column from the types stored here.
    /// </summary>
    protected internal override void oC(int currentstate, string localname){
      if (currentstate == 21){

        this._current.Type = u();

      }
      else if (currentstate == 30){

        //---------------------
        // Store the type of the inner value.
        //---------------------
        this._current.InnerType = u();

      }

    }

    protected internal override void Un(int currentstate, string localname, string value){
      // All states that read value get it after RO.wB.
      value = RO.wB(value);

      switch(currentstate){
      case 1:
        //----------------------
        // close of envelope
        //----------------------
      break;
      case 11:
        //----------------------
        // close of Entity
        this.FlushRow();

        //----------------------
      break;
      case 18:
        //----------------------
        // close of entity property
        this.AddAttribute();

        //----------------------
      break;
      // Closing the result flushes once more, handing FR the row created after the last Entity;
      // any MoreRecords (7) or PagingCookie (8) read after the last Entity sit on that row. With
      // no Entity at all this is the only FR call.
      case 4:

        this.FlushRow();
        //----------------------
        // close of the result
        //----------------------
      break;
      case 7:
        //----------------------
        // more records
        this._row.s = value;

        //----------------------
      break;
      // The cookie text comes from P, not from value, and passes through FixPagingCookie, RO.wB
      // and RO.wg in that order before it is kept in a.
      case 8:
        //----------------------
        // paging cookie
        string cookie = FixPagingCookie(P.ToString());
        this._row.a = RO.wB(cookie);
        this._row.a=RO.wg(this._row.a);

        //----------------------
      break;
      case 16:
        //----------------------
        // entity logical name
        //----------------------
        this._current.EntityName = value;
      break;
      case 20:
        //----------------------
        // key
        this._current.Name = value;

        //----------------------
      break;
      case 21:
        //----------------------
        // value
        this._current.RawValue = value;

        //----------------------
      break;
      case 30:
        //----------------------
        // value element of various properties when expressed as complex types
        //----------------------
        this._current.InnerValue = value;
      break;
      // AddAttribute reads the alias names only for aliasedvalue types and the Reference fields
      // only for entityreference types.
      case 25:
        //----------------------
        // close of attribute logical name
        //----------------------
        this._current.AliasAttributeName = value;
      break;
      case 26:
        //----------------------
        // close of entity logical name
        //----------------------
        this._current.AliasEntityName = value;
      break;
      case 27:
        //----------------------
        // close of Id
        //----------------------
        this._current.ReferenceId = value;
      break;
      case 29:
        //----------------------
        // close of name
        //----------------------
        this._current.ReferenceName = value;
      break;
      case 28:
        //----------------------
        // close of logical name
        //----------------------
        this._current.ReferenceLogicalName = value;
      break;
      // States 32 to 35 are children of a nested Value (30), and AddAttribute reads them only for
      // aliasedvalue types.
      case 35:
        //----------------------
        // value
        this._current.InnerPlainValue = value;
      break;
      case 32:
        //----------------------
        //id
        this._current.InnerId = value;
      break;
      case 34:
        //----------------------
        //name
        this._current.InnerName = value;
      break;
      case 33:
        //----------------------
        //logical name
        this._current.InnerLogicalName = value;
      break;
      case 38:
        //----------------------
        // key
        this._current.CollectionKey = value;

        //----------------------
      break;
      // Collection ids, names and logical names are kept only for pairs whose key matches HJO.Wt,
      // each followed by HJO.W; ids a then b give a, W, b, W, ending with a separator.
      case 40:
        //----------------------
        // close of entity ids
        if (RO.sQ(this._current.CollectionKey, HJO.Wt)){
          this._current.CollectionIds = this._current.CollectionIds + value + HJO.W;
        }

        //----------------------
      break;
      case 41:
        //----------------------
        // names
        if (RO.sQ(this._current.CollectionKey, HJO.Wt)){
          this._current.CollectionNames = this._current.CollectionNames + value + HJO.W;
        }

        //----------------------
      break;
      case 42:
        //----------------------
        //entity logical names
        if (RO.sQ(this._current.CollectionKey, HJO.Wt)){
          this._current.CollectionLogicalNames = this._current.CollectionLogicalNames + value + HJO.W;
        }

        //----------------------
      break;
      case 22:
        //----------------------
        // formatted value key
        this._current.FormattedKey = value;

        //----------------------
      break;
      case 23:
        //----------------------
        // formatted value
        this._current.FormattedValue = value;

        //----------------------
      break;
      // A closed FormattedValues pair goes straight to _row.A; FormattedKey and FormattedValue are
      // otherwise cleared only by Reset in AddAttribute.
      case 19:
        //----------------------
        // write out the formatted value
        this._row.A(this._current.FormattedKey, this._current.FormattedValue);

        //----------------------
      break;
      }
    }

    /// <summary>
    /// Unlisted names yield 255, which has no case, so their whole subtree is ignored; states with
    /// an empty case, such as 6 to 10, also yield 255 for any child.
    /// </summary>
    protected internal override int oX(int prevstate, string localname){
      int newstate = 255;
      switch(prevstate){
      case 0:
      if (localname.Equals("Envelope")){
        newstate = 1;
      }
      break;
      case 1:
      if (localname.Equals("Body")){
        newstate = 2;
      }
      break;
      case 2:
      if (localname.Equals("RetrieveMultipleResponse")){
        newstate = 3;
      }
      break;
      case 3:
      if (localname.Equals("RetrieveMultipleResult")){
        newstate = 4;
      }
      break;
      case 4:
      if (localname.Equals("Entities")){
        newstate = 5;
      }
      else if (localname.Equals("EntityName")){
        newstate = 6;
      }
      else if (localname.Equals("MoreRecords")){
        newstate = 7;
      }
      else if (localname.Equals("PagingCookie")){
        newstate = 8;
      }
      else if (localname.Equals("TotalRecordCount")){
        newstate = 9;
      }
      else if (localname.Equals("TotalRecordCountLimitExceeded")){
        newstate = 10;
      }
      break;
      case 5:
      if (localname.Equals("Entity")){
        newstate = 11;
      }
      break;
      case 11:
      if (localname.Equals("Attributes")){
        newstate = 12;
      }
      else if (localname.Equals("EntityState")){
        newstate = 13;
      }
      else if (localname.Equals("FormattedValues")){
        newstate = 14;
      }
      else if (localname.Equals("Id")){
        newstate = 15;
      }
      else if (localname.Equals("LogicalName")){
        newstate = 16;
      }
      else if (localname.Equals("RelatedEntities")){
        newstate = 17;
      }
      break;
      case 12:
      if (localname.Equals("KeyValuePairOfstringanyType")){
        newstate = 18;
      }
      break;
      case 14:
      if (localname.Equals("KeyValuePairOfstringstring")){
        newstate = 19;
      }
      break;
      case 18:
      if (localname.Equals("key")){
        newstate = 20;
      }
      else if (localname.Equals("value")){
        newstate = 21;
      }
      break;
      case 19:
      if (localname.Equals("key")){
        newstate = 22;
      }
      else if (localname.Equals("value")){
        newstate = 23;
      }
      break;
      // Children of an attribute's value: 25 to 29 hold alias or reference parts, 24 opens a
      // nested entity list, and 30 a Value element whose own children get 32 to 35.
      case 21:
      if (localname.Equals("AttributeLogicalName")){
        newstate = 25;
      }
      else if (localname.Equals("Entities")){
        newstate = 24;
      }
      else if (localname.Equals("EntityLogicalName")){
        newstate = 26;
      }
      else if (localname.Equals("Id")){
        newstate = 27;
      }
      else if (localname.Equals("LogicalName")){
        newstate = 28;
      }
      else if (localname.Equals("Name")){
        newstate = 29;
      }
      else if(localname.Equals("Value")) {
        newstate = 30;
      }
      break;
      // Nested entities go 24, 31, 36, 37, and their key and value become 38 and 39 rather than 20
      // and 21, so closing a nested pair (37) never calls AddAttribute.
      case 24:
      if (localname.Equals("Entity")){
        newstate = 31;
      }
      break;
      case 30:
      if (localname.Equals("Id")){
        newstate = 32;
      }
      else if (localname.Equals("Name")){
        newstate = 34;
      }
      else if (localname.Equals("Value")){
        newstate = 35;
      }
      else if (localname.Equals("LogicalName")){
        newstate = 33;
      }
      break;
      case 31:
      if (localname.Equals("Attributes")){
        newstate = 36;
      }
      break;
      case 36:
      if (localname.Equals("KeyValuePairOfstringanyType")){
        newstate = 37;
      }
      break;
      case 37:
      if (localname.Equals("key")){
        newstate = 38;
      }
      else if (localname.Equals("value")){
        newstate = 39;
      }
      break;
      case 39:
      if (localname.Equals("Id")){
        newstate = 40;
      }
      else if (localname.Equals("Name")){
        newstate = 41;
      }
      else if (localname.Equals("LogicalName")) {
        newstate = 42;
      }
      break;
      case 6:
      break;
      case 7:
      break;
      case 8:
      break;
      case 9:
      break;
      case 10:
      break;
      case 13:
      break;
      case 15:
      break;
      case 16:
      break;
      case 17:
      break;
      case 20:
      break;
      case 22:
      break;
      case 23:
      break;
      case 38:
      break;
      }
      return newstate;
    }
    #endregion

    /// <summary>
    /// When s contains "&amp;amp;;&amp;lt", it is passed through RO.d with that sequence and
    /// "&amp;gt;&amp;lt"; any other s comes back unchanged.
    /// </summary>
    private string FixPagingCookie(string s){
      string result;
      if (s.Contains("&amp;;&lt")) {
        s=RO.d(s,"&amp;;&lt", "&gt;&lt");
      }
      result = s;

      return result;
    }

    //-----------------
    // Replicates the Read Functionality to deal with logical name, name, and ID values returned from the server.
    //-----------------
    private void AddAttribute() {
      // Except for aliasedvalue, text from a nested Value (30) is copied into Value; RawValue, the
      // pair's own value text, is the fallback in the last branch.
      if (!RO.wX(this._current.InnerValue) && !RO.sQ(this._current.Type, "aliasedvalue")){
        this._current.Value = this._current.InnerValue;
      }
      // money and optionsetvalue write Value, which holds the nested Value text, under the key
      // itself.
      if (RO.sQ(this._current.Type, "money") || RO.sQ(this._current.Type, "optionsetvalue")){
        this._row.w(this._current.Name, this._current.Value, this._current.Type);
      } else if (RO.sQ(this._current.Type, "entityreference")){
        // Example: key "parentid" whose Type matches entityreference writes parentid_id,
        // parentid_name and parentid_logicalname from the Reference fields.
        this._row.w(this._current.Name + "_id", this._current.ReferenceId, this._current.Type);
        this._row.w(this._current.Name + "_name", this._current.ReferenceName, this._current.Type);
        this._row.w(this._current.Name + "_logicalname", this._current.ReferenceLogicalName, this._current.Type);
      } else if (RO.sQ(this._current.Type, "entitycollection")){
        this._row.w(this._current.Name + "_ids", this._current.CollectionIds, this._current.Type);
        this._row.w(this._current.Name + "_names", this._current.CollectionNames, this._current.Type);
        this._row.w(this._current.Name + "_logicalnames", this._current.CollectionLogicalNames, this._current.Type);
      } else if (RO.sQ(this._current.Type, "aliasedvalue")){
        // Aliased values go through M with the alias entity and attribute names, chosen by
        // InnerType: money and optionsetvalue take InnerPlainValue, references take the inner id,
        // name and logical name, a collection writes nothing, and any other type takes InnerValue.
        if (RO.sQ(this._current.InnerType, "money") || RO.sQ(this._current.InnerType, "optionsetvalue")) {
          this._row.M(this._current.Name, this._current.InnerPlainValue, this._current.InnerType, this._current.AliasEntityName, this._current.AliasAttributeName);
        } else if (RO.sQ(this._current.InnerType, "entityreference")){
          this._row.M(this._current.Name + "_id", this._current.InnerId, this._current.InnerType, this._current.AliasEntityName, this._current.AliasAttributeName);
          this._row.M(this._current.Name + "_name", this._current.InnerName, this._current.InnerType, this._current.AliasEntityName, this._current.AliasAttributeName);
          this._row.M(this._current.Name + "_logicalname", this._current.InnerLogicalName, this._current.InnerType, this._current.AliasEntityName, this._current.AliasAttributeName);
        } else if (!RO.sQ(this._current.InnerType, "entitycollection")){
          this._row.M(this._current.Name, this._current.InnerValue, this._current.InnerType, this._current.AliasEntityName, this._current.AliasAttributeName);
        }
      } else {
        // Any other type writes Value, or RawValue when RO.wX(Value) is true, so plain values come
        // from the value element's own text.
        this._row.w(this._current.Name, RO.wX(this._current.Value) ? this._current.RawValue : this._current.Value, this._current.Type);
      }

      // The cache gets a copy because _current is reset on the next line; it is cleared in
      // FlushRow, so it spans one entity's attributes.
      this._cache.h(this._current.Name, new HFN.AttributeValue(this._current));

      // Reset also clears EntityName and the formatted key and value, not just this pair's fields.
      this._current.Reset();
    }

    /// <summary>
    /// E takes _current.EntityName just before FR. If anything in the try throws, the message goes
    /// into bpa and the remaining steps are skipped, so the cache isn't cleared and the same _row
    /// keeps collecting values.
    /// </summary>
    private void FlushRow(){
        try {
        this._row.E = this._current.EntityName;
        this.FR(this._row);

        this._cache.Clear();
        this._row = new HJQ();
      } catch (System.Exception e) {
        this.bpa = RO.so("The XML could not be parsed: {0}", new string[] { RO.fM(e) });
      }
    }

    /// <summary>
    /// Holds the parts of one attribute pair as strings, each starting and reset as empty.
    /// </summary>
    private sealed class AttributeValue {
    /// <summary>
    /// Called after each pair is written in AddAttribute; every field, including EntityName,
    /// becomes empty.
    /// </summary>
    public void Reset(){
      this.Name = "";
      this.Type = "";
      this.RawValue = "";
      this.Value = "";
      this.EntityName = "";
      this.ReferenceId = "";
      this.ReferenceName = "";
      this.ReferenceLogicalName = "";
      this.CollectionKey = "";
      this.CollectionIds = "";
      this.CollectionNames = "";
      this.CollectionLogicalNames = "";
      this.AliasEntityName = "";
      this.AliasAttributeName = "";
      this.Extra = "";
      this.InnerValue = "";
      this.InnerType = "";
      this.InnerPlainValue = "";
      this.InnerId = "";
      this.InnerName = "";
      this.InnerLogicalName = "";
      this.FormattedKey = "";
      this.FormattedValue = "";
    }
    public string Name = "", Type = "", RawValue = "", Value = "", EntityName = "", ReferenceId = "", ReferenceName = "",
    ReferenceLogicalName = "", CollectionKey = "", CollectionIds = "", CollectionNames = "", CollectionLogicalNames = "",
    AliasEntityName = "", AliasAttributeName = "", Extra = "", InnerValue = "", InnerType = "", InnerPlainValue = "",
    InnerId = "", InnerName = "", InnerLogicalName = "", FormattedKey = "", FormattedValue = "";
      /// <summary>
      /// Field initializers already set every field empty, so Reset here gives the same result.
      /// </summary>
      public AttributeValue() {
        this.Reset();
      }

      /// <summary>
      /// Copies every field except EntityName, which stays empty in the copy.
      /// </summary>
      public AttributeValue(HFN.AttributeValue from) {
        Name = from.Name;
        Type = from.Type;
        RawValue = from.RawValue;
        Value = from.Value;
        ReferenceId = from.ReferenceId;
        ReferenceName = from.ReferenceName;
        ReferenceLogicalName = from.ReferenceLogicalName;
        CollectionIds = from.CollectionIds;
        CollectionKey = from.CollectionKey;
        CollectionNames = from.CollectionNames;
        CollectionLogicalNames = from.CollectionLogicalNames;
        AliasEntityName = from.AliasEntityName;
        AliasAttributeName = from.AliasAttributeName;
        Extra = from.Extra;
        InnerType = from.InnerType;
        InnerValue = from.InnerValue;
        InnerPlainValue = from.InnerPlainValue;
        InnerId = from.InnerId;
        InnerName = from.InnerName;
        InnerLogicalName = from.InnerLogicalName;
        FormattedKey = from.FormattedKey;
        FormattedValue = from.FormattedValue;
      }
    }
  }
}
