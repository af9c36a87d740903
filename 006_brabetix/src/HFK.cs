/*
 * Reads an ExecuteResponse describing an entity and emits HJP records through FR, using one shared
 * _attribute. oX maps the previous state and an element's local name to the next state, and Un
 * stores each element's text on _attribute by state. Records are emitted when PrimaryIdAttribute
 * (16), AttributeMetadata (17) or EntityKeyMetadata (81) closes, and b() is called on _attribute
 * after each FR call. Only AttributeMetadata records pass through FinishAttribute, which settles
 * the schema name, read-only flag, numeric and text sizes and the allowed-values messages.
 */
using System;
using System.Data.CData.DynamicsCRM;

namespace brabetix {
  internal sealed class HFK : HFD {

    #region Fields

    /// <summary>
    /// Every value Un stores lands on this one object until it is passed to FR and b() is called on
    /// it.
    /// </summary>
    private HJP _attribute;
    /// <summary>
    /// _isOptionList and _isPartyList are set from AttributeType in state 21, and _isLookup is set
    /// in oC; together they decide where, or whether, option State text (55) and Targets strings
    /// (50) are kept.
    /// </summary>
    private bool _isOptionList = false;
    private bool _isPartyList = false;
    private bool _isLookup = false;
    #endregion

    #region Constructors

    public HFK(HHC config) : base(config) {
      _attribute = new HJP();
    }
    #endregion
    #region Element handlers

    /// <summary>
    /// Any unlisted name gives 255, which has no case, so Un sees nothing of that element's subtree
    /// in a handled state.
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
      if (localname.Equals("ExecuteResponse")){
        newstate = 3;
      }
      break;
      case 3:
      if (localname.Equals("ExecuteResult")){
        newstate = 4;
      }
      break;
      case 4:
      if (localname.Equals("Results")){
        newstate = 5;
      }
      break;
      case 5:
      if (localname.Equals("KeyValuePairOfstringanyType")){
        newstate = 6;
      }
      break;
      case 6:
      if (localname.Equals("key")){
        newstate = 7;
      }
      else if (localname.Equals("value")){
        newstate = 8;
      }
      break;
      // A pair's value branches three ways: Attributes leads to AttributeMetadata (17),
      // PrimaryIdAttribute holds its text directly (16), and Keys leads to EntityKeyMetadata (81).
      case 8:
      if (localname.Equals("Attributes")){
        newstate = 9;
      }
      else if (localname.Equals("PrimaryIdAttribute")){
        newstate = 16;
      }
      else if (localname.Equals("Keys")){
        newstate = 80;
      }
      break;
      case 9:
      if (localname.Equals("AttributeMetadata")){
        newstate = 17;
      }
      break;
      case 80:
      if (localname.Equals("EntityKeyMetadata")){
        newstate = 81;
      }
      break;
      // Direct text children map to 18-25, 32-36 and 65; DateTimeBehavior, Description,
      // DisplayName, OptionSet and Targets only lead deeper to the element holding the text.
      case 17:
      if (localname.Equals("EntityLogicalName")){
        newstate = 18;
      }
      else if (localname.Equals("LogicalName")){
        newstate = 19;
      }
      else if (localname.Equals("SchemaName")){
        newstate = 20;
      }
      else if (localname.Equals("AttributeType")){
        newstate = 21;
      }
      else if (localname.Equals("IsValidForCreate")){
        newstate = 22;
      }
      else if (localname.Equals("IsValidForRead")){
        newstate = 23;
      }
      else if (localname.Equals("IsValidForUpdate")){
        newstate = 24;
      }
      else if (localname.Equals("Precision")){
        newstate = 25;
      }
      else if (localname.Equals("PrecisionSource")){
        newstate = 32;
      }
      else if (localname.Equals("MinValue")){
        newstate = 33;
      }
      else if (localname.Equals("MaxValue")){
        newstate = 34;
      }
      else if (localname.Equals("MaxLength")){
        newstate = 35;
      }
      else if (localname.Equals("AttributeOf")){
        newstate = 36;
      }
      else if (localname.Equals("Description")){
        newstate = 37;
      }
      else if (localname.Equals("DisplayName")){
        newstate = 38;
      }
      else if (localname.Equals("OptionSet")){
        newstate = 40;
      }
      else if (localname.Equals("Targets")){
        newstate = 39;
      }
      else if (localname.Equals("FormulaDefinition")){
        newstate = 65;
      }
      else if (localname.Equals("DateTimeBehavior")){
        newstate = 88;
      }
      break;
      // A key's LogicalName, SchemaName and EntityLogicalName go to the same Y, r and M fields an
      // attribute uses.
      case 81:
      if (localname.Equals("EntityKeyIndexStatus")){
        newstate = 85;
      }
      else if (localname.Equals("LogicalName")){
        newstate = 82;
      }
      else if (localname.Equals("SchemaName")){
        newstate = 83;
      }
      else if (localname.Equals("KeyAttributes")){
        newstate = 84;
      }
      else if (localname.Equals("EntityLogicalName")){
        newstate = 86;
      }
      break;
      case 88:
      if (localname.Equals("Value")){
        newstate = 89;
      }
      break;
      case 84:
      if (localname.Equals("string")){
        newstate = 87;
      }
      break;
      case 37:
      if (localname.Equals("UserLocalizedLabel")){
        newstate = 41;
      }
      break;
      case 38:
      if (localname.Equals("UserLocalizedLabel")){
        newstate = 48;
      }
      break;
      case 40:
      if (localname.Equals("Options")){
        newstate = 49;
      }
      break;
      case 39:
      if (localname.Equals("string")){
        newstate = 50;
      }
      break;
      case 41:
      if (localname.Equals("Label")){
        newstate = 51;
      }
      break;
      case 48:
      if (localname.Equals("Label")){
        newstate = 52;
      }
      break;
      case 49:
      if (localname.Equals("OptionMetadata")){
        newstate = 53;
      }
      break;
      case 53:
      if (localname.Equals("Value")){
        newstate = 54;
      }
      else if (localname.Equals("State")){
        newstate = 55;
      }
      else if (localname.Equals("Label")){
        newstate = 56;
      }
      break;
      case 56:
      if (localname.Equals("UserLocalizedLabel")){
        newstate = 57;
      }
      break;
      case 57:
      if (localname.Equals("Label")){
        newstate = 64;
      }
      break;
      default:
      newstate = 255;
      break;
      }
      return newstate;
    }

    /// <summary>
    /// _isLookup follows whether the u() value stored in bom matches LookupAttributeMetadata, and
    /// Un state 50 reads it to send Targets strings to j.
    /// </summary>
    protected internal override void oC(int currentstate, string localname){
      if (currentstate == 17){

      this._attribute.bom = this.u();

      if (RO.sQ(this._attribute.bom, "LookupAttributeMetadata")){
        this._isLookup = true;
      }
      else{
        this._isLookup = false;
      }
      }
    }

    protected internal override void Un(int currentstate, string localname, string value){
    switch(currentstate){
    // b() is called before i and D are set and again after FR, so the record FR gets holds i and D
    // on top of whatever b() leaves.
    case 16:
      this._attribute.b();
      this._attribute.i = true;
      this._attribute.D = value;

      this.FR(this._attribute);

      this._attribute.b();
    break;
    // Runs when AttributeMetadata closes, after its children are stored; FinishAttribute must come
    // before FR because it derives fields such as f, bop and O from the raw text.
    case 17:
    this.FinishAttribute();
      this.FR(this._attribute);

      this._attribute.b();
    break;
    // Key records skip FinishAttribute, so none of its derived fields are set for them.
    case 81:
      this.FR(this._attribute);

      this._attribute.b();
    break;
    case 18:
      this._attribute.M = value;
    break;
    case 19:
      this._attribute.Y = value;
    break;
    case 20:
      this._attribute.r = value;
    break;
    case 21:
      this._attribute.K = value;

      // These flags are cleared for each attribute and then set from its own type, so a picklist
      // or party list affects only that attribute.
      _isOptionList = false;
      _isPartyList = false;
      if (RO.sQ(this._attribute.K, "Picklist") || RO.sQ(this._attribute.K, "Status") || RO.sQ(this._attribute.K, "State")){
        _isOptionList = true;
      }
      else if (RO.sQ(this._attribute.K, "PartyList")){
        _isPartyList = true;
      }
    break;
    case 22:
      this._attribute.C = value;
    break;
    case 23:
      this._attribute.v = value;
    break;
    case 24:
      this._attribute.U = value;
    break;
    case 25:
      // FinishAttribute reads bop as the precision for money, Decimal and double and then
      // overwrites it with the computed size.
      this._attribute.bop = RO.x(value, 0);
    break;
    case 32:
      this._attribute.s = value;
    break;
    case 33:
      this._attribute.g = value;
    break;
    case 34:
      this._attribute.boq = value;
    break;
    case 35:
      this._attribute.L = value;
    break;
    case 36:
      this._attribute.J = value;
    break;
    case 65:
      this._attribute.x = value;
    break;
    case 50:
      // Targets strings go to bon and h for a party list, else to j for a lookup, and are dropped
      // when neither flag is set; the party-list test comes first, so it wins if both hold.
      if (this._isPartyList){
        if(this._attribute.bon.Q() > 0){
          this._attribute.bon.mI(",");
        }
        this._attribute.bon.mI(value);
        this._attribute.h.mI(value);
        this._attribute.h.mI("\t");
      }
      else if (this._isLookup){
        if(this._attribute.j.Q() > 0){
          this._attribute.j.mI(",");
        }
        this._attribute.j.mI(value);
      }
    break;
    case 51:
      this._attribute.t = value;
    break;
    case 52:
      this._attribute.w = value;
    break;
    case 53:
      this._attribute.h.mI("\n");
    break;
    case 55:
      // An option's State is kept only for Picklist, Status and State attribute types, and is
      // written to h after a tab.
      if (this._isOptionList){
        this._attribute.h.mI("\t");
        this._attribute.h.mI(value);
      }
    break;
    case 54:
      this._attribute.h.mI(value);
    break;
    case 64:
      // Each option label goes to bon, preceded by a comma only when bon.Q() is above zero, and to
      // h followed by a tab; bon.ToString() later fills the parentheses of the messages built in
      // FinishAttribute.
      if(this._attribute.bon.Q() > 0){
        this._attribute.bon.mI(",");
      }
      this._attribute.bon.mI(value);
      this._attribute.h.mI(value);
      this._attribute.h.mI("\t");
    break;
    case 85:
      this._attribute.E = value;
    break;
    case 86:
      this._attribute.M = value;
    break;
    case 82:
      this._attribute.Y = value;
    break;
    case 83:
      this._attribute.r = value;
    break;
    case 87:
      this._attribute.a = value;
    break;
    case 89:
      this._attribute.H = value;
    break;
    // These states hold no text that is kept; since the switch has no default, listing them acts
    // the same as leaving them out.
    case 26:
    break;
    case 27:
    break;
    case 28:
    break;
    case 29:
    break;
    case 30:
    break;
    case 31:
    break;
    case 37:
    break;
    case 38:
    break;
    case 39:
    break;
    case 40:
    break;
    case 41:
    break;
    case 42:
    break;
    case 43:
    break;
    case 44:
    break;
    case 45:
    break;
    case 46:
    break;
    case 47:
    break;
    case 48:
    break;
    case 49:
    break;
    case 84:
    break;
    case 88:
    break;
    }
  }
    #endregion

    #region Processing methods

    /// <summary>
    /// Called only from Un state 17, once all of the attribute's children are stored. The type
    /// tests read K, the AttributeType text, and at most one branch of the chain applies.
    /// </summary>
    private void FinishAttribute(){
      //--------------
      // Use the logical name as the schema name when the two differ.
      //--------------
      if (!RO.sQ(this._attribute.Y, this._attribute.r)){
        this._attribute.r = this._attribute.Y;
      }
      //-----------------
      // Mark the columns as being read-only or not.
      //------------------
      this._attribute.f = RO.sQ(this._attribute.C, "false") && RO.sQ(this._attribute.U, "false") ? "true" : "false";
      //--------------
      // If it is a decimal type then generate the proper type based on the parameters defined via the
      // crm describe entity output
      //--------------
      if (RO.sQ(this._attribute.K, "money") || RO.sQ(this._attribute.K, "Decimal") || RO.sQ(this._attribute.K, "double")){
        // boo comes from PrecisionSource (s): "0" or empty returns bop, the Precision value; "1"
        // or "2" return HHs.F; anything else gives 0.
        this._attribute.boo = this.ComputeScaleStep(this._attribute.bop, HHs.F, this._attribute.s);

        //--------------------------------------
        // Ensure that the max value isn't empty.
        //--------------------------------------
        if (RO.wX(this._attribute.boq)){
          this._attribute.boq = "1000000000";
        }
        //--------------------------------------
        // Ensure that the min value isn't empty.
        //--------------------------------------
        if (RO.wX(this._attribute.g)){
          this._attribute.g = "0";
        }
        // Example: Precision 2, PrecisionSource "0" and empty MaxValue and MinValue give boo 2,
        // boq "1000000000" (10 characters) and g "0" (1), so bop becomes 10 + 2 = 12.
        this._attribute.bop = this.ComputeScale(this._attribute.boq, this._attribute.g, this._attribute.boo);
      }
      else if (RO.sQ(this._attribute.K, "BigInt")){
        //--------------------------------------
        // Ensure that the max value isn't empty.
        //--------------------------------------
        if (RO.wX(this._attribute.boq)) {
          this._attribute.boq = "9223372036854775807";
        }
        //--------------------------------------
        // Ensure that the min value isn't empty.
        //--------------------------------------
        if (RO.wX(this._attribute.g)) {
          this._attribute.g = "-9223372036854775808";
        }
        // With both defaults the lengths are 19 and 19 once the minus sign is dropped, so bop is
        // 19 plus boo if positive; boo isn't set in this branch.
        this._attribute.bop = this.ComputeScale(this._attribute.boq, this._attribute.g, this._attribute.boo);
      }
      else if (RO.sQ(this._attribute.K, "Integer")) {
        //--------------------------------------
        // Ensure that the max value isn't empty.
        //--------------------------------------
        if (RO.wX(this._attribute.boq)) {
          this._attribute.boq = "2147483647";
        }
        //--------------------------------------
        // Ensure that the min value isn't empty.
        //--------------------------------------
        if (RO.wX(this._attribute.g)) {
          this._attribute.g = "-2147483648";
        }
        // With both defaults the lengths are 10 and 10 once the minus sign is dropped, so bop is
        // 10 plus any positive boo.
        this._attribute.bop = this.ComputeScale(this._attribute.boq, this._attribute.g, this._attribute.boo);
      }
      else if (RO.sQ(this._attribute.K, "Memo") || RO.sQ(this._attribute.K, "String")){
        if (!RO.wX(this._attribute.L)){
        this._attribute.O = RO.x(this._attribute.L, 0);
        }
      }
      else if (RO.sQ(this._attribute.K, "Uniqueidentifier") || RO.sQ(this._attribute.K, "PrimaryKey")){
        this._attribute.O = HHs.N;
      }
      else if (RO.sQ(this._attribute.K, "Status")){
        this._attribute.O = HHs.e;
        // Status and State set O from different HHs values but write the same message into t,
        // replacing the Description label state 51 stored there; Picklist does the same below
        // without touching O.
        this._attribute.t = " " + string.Format("The {0} column should have one of the following values ({1}).", this._attribute.r, this._attribute.bon.ToString());
      }
      else if (RO.sQ(this._attribute.K, "State")){
        this._attribute.O = HHs.V;
        this._attribute.t = " " + string.Format("The {0} column should have one of the following values ({1}).", this._attribute.r, this._attribute.bon.ToString());
      }
      else if (RO.sQ(this._attribute.K, "Owner") || RO.sQ(this._attribute.K, "Lookup") || RO.sQ(this._attribute.K, "Customer")){
        // The message goes to N and names the column r plus "_LogicalName", such as
        // "ownerid_LogicalName" when r is "ownerid".
        this._attribute.N = string.Format("The {0} column should have one of the following values ({1}).", this._attribute.r + "_LogicalName", this._attribute.bon.ToString());
      }
      else if (RO.sQ(this._attribute.K, "Picklist")){
        this._attribute.t = " " + string.Format("The {0} column should have one of the following values ({1}).", this._attribute.r, this._attribute.bon.ToString());
      }
    }
    //-------------------------------------------
    // This computes the scale step of the type.
    //
    // PARAMETERS
    //  val pticklengthformat - the tick length format of the value when the precision source is 0.
    //  val bestprecision - the best precision for the type.
    //  val crm - the crm precision source.
    //-------------------------------------------
    private int ComputeScaleStep(int pticklengthformat, int bestprecision, string crm){
    if (RO.wX(crm)) {
        return pticklengthformat;
      }
      else if (RO.sQ(this._attribute.s, "0")){
        return pticklengthformat;
      }
      else if (RO.sQ(this._attribute.s, "1")){
        return bestprecision;
      }
      else if (RO.sQ(this._attribute.s, "2")){
        return bestprecision;
      }
      else{
        return 0;
      }
    }
    //------------------------------------------
    // This computes the scale value.
    //------------------------------------------
    private int ComputeScale(string max, string min, int scale){
      int length = 0;
      if (max.StartsWith("-")){
      length = max.Length - 1;
      }
      else{
      length = max.Length;
      }
      if (min.StartsWith("-")) {
        if (min.Length - 1 > length) {
          length = min.Length - 1;
        }
      }
      else {
        if (min.Length > length) {
          length = min.Length;
        }
      }
      //--------------
      // If this isn't greater than zero
      // then we have issues with our calculations.
      //--------------
      if (length <= 0){
        throw HRQ.A("DescribeEntityException", "The scale for the type was invalid.", new object[0]);
      }
      if (scale > 0){
        length += scale;
      }
      return length;
    }
    #endregion
  }
}
