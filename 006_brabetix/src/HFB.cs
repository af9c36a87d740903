/*
 * Reads an ExecuteResponse through a numeric state machine and gathers each OptionSetMetadataBase
 * under Results into one reused HRJ object. oX turns the previous state and an element's local
 * name into the next state, oC stores u() in state 17, and Un stores element text by state. When
 * the OptionSetMetadataBase closes, Un builds the allowed-values message, hands the object to FR
 * and then calls e() on it. State numbers match those HFK gives the same element kinds, such as 53
 * for OptionMetadata and 64 for an option's label.
 */
using System;
using System.Data.CData.DynamicsCRM;

namespace brabetix {
  internal sealed class HFB : HFD {

    #region Fields

    /// <summary>
    /// Shared by all handlers for the current option set; Un state 17 passes it to FR and then
    /// calls e() on it before the next option set is read.
    /// </summary>
    private HRJ _optionSetValues;

    private bool _isStateOrStatus = false;

    private bool _isPartyList = false;

    private bool _isManager = false;

    #endregion
    #region Constructors

    public HFB(HHC config) : base(config){
      _optionSetValues = new HRJ();
    }

    #endregion

    #region Element handlers

    /// <summary>
    /// A recognised child name moves to a fixed next state; any other gives 255, and since 255 has
    /// no case, everything below an unknown element also stays at 255 and its text reaches no
    /// handled state in Un.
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
      // Only value (8) goes deeper; Un has no case for the key (7), so its text is dropped.
      case 6:
        if (localname.Equals("key")){
          newstate = 7;
        }
        else if (localname.Equals("value")){
          newstate = 8;
        }
        break;
      case 8:
        if (localname.Equals("OptionSetMetadataBase")){
          newstate = 17;
        }
        break;
      case 17:
        if (localname.Equals("Name")){
          newstate = 18;
        }
        else if (localname.Equals("IsGlobal")){
          newstate = 19;
        }
        else if (localname.Equals("OptionSetType")){
          newstate = 20;
        }
        else if (localname.Equals("Description")){
          newstate = 37;
        }
        else if (localname.Equals("DisplayName")){
          newstate = 38;
        }
        else if (localname.Equals("Options")){
          newstate = 49;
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
      case 39:
        if (localname.Equals("String")){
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
      case 80:
        if (localname.Equals("EntityKeyMetadata")){
          newstate = 81;
        }
        break;
      case 88:
        if (localname.Equals("Value")){
          newstate = 89;
        }
        break;
      case 84:
        if (localname.Equals("String")){
          newstate = 87;
        }
        break;
      // An option's Value gives 54 and its Label path goes 56, 57, 64; Un passes the 64 text to
      // both J and bow.
      case 53:
        if (localname.Equals("Value")){
          newstate = 54;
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

    protected internal override void oC(int currentstate, string localname){
      if (currentstate == 17){

      this._optionSetValues.n = this.u();

      if (RO.sQ(this._optionSetValues.n, "LookupAttributeMetadata")){
        this._isManager = true;
      }
      else{
        this._isManager = false;
      }
      }
    }

    /// <summary>
    /// handles the value of an element.
    /// </summary>
    /// <param name="currentstate">the int of the current state value.</param>
    /// <param name="localname">the string name of the element.</param>
    /// <param name="value">the value of this parameter.</param>
    protected internal override void Un(int currentstate, string localname, string value){
    switch(currentstate){
    case 17:
      // Runs as OptionSetMetadataBase closes, after Name (B) and the option labels (J) were read,
      // and overwrites any Description label that state 51 put in a. Example: B "industrycode" and
      // J giving "Retail,Services" make a " The industrycode column should have one of the
      // following values (Retail,Services)." with its leading space.
      this._optionSetValues.a = " " + string.Format("The {0} column should have one of the following values ({1}).", this._optionSetValues.B, this._optionSetValues.J.ToString());
      this.FR(this._optionSetValues);
      // e() comes only after FR, so FR sees this option set's values.
      this._optionSetValues.e();
      break;
    case 20:
      this._optionSetValues.S = value;

      if (RO.sQ(this._optionSetValues.S, "Picklist") || RO.sQ(this._optionSetValues.S, "Status") || RO.sQ(this._optionSetValues.S, "State")){
        _isStateOrStatus = true;
      }
      else if (RO.sQ(this._optionSetValues.S, "PartyList")){
        _isPartyList = true;
      }
    break;
    case 19:
      this._optionSetValues.t = value;
      break;
    case 51:
      this._optionSetValues.a = value;
    break;
    case 52:
      this._optionSetValues.Q = value;
    break;
    case 53:
      // Each closing OptionMetadata passes "\n" to bow after that option's value (54) and label
      // (64) text.
      this._optionSetValues.bow.mI("\n");
    break;
    case 55:
      if (_isStateOrStatus){
        this._optionSetValues.bow.mI("\t");
        this._optionSetValues.bow.mI(value);
      }
    break;
    case 54:
      this._optionSetValues.bow.mI(value);
    break;
    case 64:
      // The label goes to J, preceded by a comma only when J.Q() is above zero, and to bow
      // followed by a tab; J.ToString() later fills the parentheses of the state 17 message.
      if(this._optionSetValues.J.Q() > 0){
        this._optionSetValues.J.mI(",");
      }

      this._optionSetValues.J.mI(value);
      this._optionSetValues.bow.mI(value);
      this._optionSetValues.bow.mI("\t");
    break;
    case 18:
      this._optionSetValues.B = value;
    break;
    }
  }
    #endregion
    }
}
