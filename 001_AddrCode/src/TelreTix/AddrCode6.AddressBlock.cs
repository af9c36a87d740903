/*
 * Turns address values, passed in directly or parsed from JSON text, into the fixed byte fields of
 * an ACCU_INREC record, and reads processed results back out of an output byte record by dbfHdr
 * offsets. RetrieveJSONAddressInfo walks the JSON bytes one object per call and uses ExtracData to
 * copy each recognised value; RetrieveJSONAddressCount counts objects by their closing braces.
 * SetAddressFields then trims, compacts and copies the values into the caller's record.
 * AZSetAddressBlock_ForMultiThread does the same copying into a local record, then, under a static
 * lock, installs that record as the shared AddrMem.inData and runs CassProcess.AddrProcess into
 * the caller's buffer. The AZGetResult methods slice either the instance outRec or a buffer the
 * caller supplies.
 */
using System;
using System.Text;
using System.Security.AccessControl;
using System.Security.Principal;
using log4net;
using log4net.Config;
using AddrCode.AddrMem;
using AddrCode.CassProcess;
using AddrCode.DataLayout;
using AddrCode.ACommon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelreTix
{
    public partial class AddrCode6 : iAddrCode6
    {
        /// <summary>
        /// Static, so one lock serves every AddrCode6 instance; it guards the shared AddrMem.inData
        /// and the AddrProcess call made from the multi-thread entry point.
        /// </summary>
        private static readonly object multiThreadInDataLock = new object();

        /// <summary>
        /// True for null, empty or all-white-space text; Trim strips any Unicode white space, so
        /// "\t " counts as empty while "0" does not.
        /// </summary>
        public static bool IsEmpty(string s)
        {
            if (s == null) return true;
            return string.IsNullOrEmpty(s.Trim());
        }

        /// <summary>
        /// Fills inRec from the given values after resetting the shared AddrMem.inData. Every
        /// string except foreignid and icountry is read through Length and indexing, so those must
        /// be non-null; foreignid and icountry are skipped when null or blank. Each field is cut
        /// after its last character that is neither a space nor a NUL, then copied under a
        /// per-field limit, and the matching Len field records how many bytes are valid; bytes past
        /// that length are not cleared here.
        /// </summary>
        private void SetAddressFields(string addressLine1, string addressLine2, string addressLine3, string city, string state, string zipcode, string urbanization, string recordid, string foreignid, string icountry, ref AddrCode.DataLayout.DataLayout.ACCU_INREC inRec) {
		
			short   addressLine1Length;
			short   addressLine2Length;
			short   addressLine3Length;
			short   cityLength;
			short   stateLength;
			short   zipcodeLength;
			short   urbanizationLength;
			short   recordidLength;
			short started;
			short lastStarted;
			short doubleSpace;
			
			// The shared record is reset even though this method writes only to inRec.
			AddrCode.AddrMem.AddrMem.inData.Reset();
		
			addressLine1Length = 0;
			addressLine2Length = 0;
			addressLine3Length = 0;
			cityLength = 0;
			stateLength = 0;
			zipcodeLength = 0;
			urbanizationLength = 0;
			recordidLength = 0;
			started = 0;
			lastStarted = 0;
			doubleSpace = 0;

			// Short branch: trailing blanks are trimmed, then characters are appended one at a
			// time, dropping a space that follows a written space. Example: "12  Main St  " has
			// its last non-blank at index 10 and is written as "12 Main St", adding 10 to
			// iadl1Len.
			if(addressLine1.Length < 100) {
				addressLine1Length = (short)(addressLine1.Length - 1);
				// Walks back past spaces and NUL characters; an all-blank string leaves the index
				// at -1, so nothing is copied.
				while((addressLine1Length >= 0))	{
					if(((addressLine1[addressLine1Length] != ' ')) && (addressLine1[addressLine1Length] != 0))
						break;
					addressLine1Length--;					
				}
				started = 0;
				// Writes start at the current iadl1Len and advance it, so the text is appended
				// after any length the record already holds. A leading space is kept because the
				// first character is always written, and the (byte) cast keeps only the low 8 bits
				// of each char.
				while((started < (addressLine1Length + 1)))	{
					if(started > 0) {																
						// Compares against the last byte written rather than the previous source
						// character, which is what collapses a run of any length to one space.
						if((inRec.iadl1[inRec.iadl1Len - 1] == ' ') && (addressLine1[started] == ' '))
							lastStarted = 1;
						else															
							inRec.iadl1[inRec.iadl1Len++] = (byte)addressLine1[started];
					}
					else {						
						inRec.iadl1[inRec.iadl1Len++] = (byte)addressLine1[started];
					}
					started++;					
				}
			}
			else {
				// Long branch (100 or more characters): same trailing trim but no space
				// collapsing. A last non-blank index above 100 is cut to 99, so the first 100
				// characters are copied.
				addressLine1Length = (short)(addressLine1.Length - 1);
				while((addressLine1Length >= 0)) {
					if(((addressLine1[addressLine1Length] != ' ')) && (addressLine1[addressLine1Length] != 0)) {
						if(addressLine1Length > 100)
              addressLine1Length = 99;						
						break;
					}
					addressLine1Length--;
				}
        // Encoding.ASCII replaces any non-ASCII character with '?', unlike the byte cast in the
        // short branch. Here the length is set outright instead of appended.
        System.Text.Encoding.ASCII.GetBytes(addressLine1, 0, addressLine1Length + 1, inRec.iadl1, 0);
				inRec.iadl1Len = (short)(addressLine1Length + 1);									
			}
			if(addressLine2.Length < 100) {
				addressLine2Length = (short)(addressLine2.Length - 1);
				while((addressLine2Length >= 0))	{
					if(((addressLine2[addressLine2Length] != ' ')) && (addressLine2[addressLine2Length] != 0))
						break;
					addressLine2Length--;					
				}
				started = 0;
				while((started < (addressLine2Length + 1)))	{
					if(started > 0) {																
						if((inRec.iadl2[inRec.iadl2Len - 1] == ' ') && (addressLine2[started] == ' '))
							lastStarted = 1;
						else															
							inRec.iadl2[inRec.iadl2Len++] = (byte)addressLine2[started];
					}
					else {						
						inRec.iadl2[inRec.iadl2Len++] = (byte)addressLine2[started];
					}
					started++;
				}
			}
			else {
				addressLine2Length = (short)(addressLine2.Length - 1);
				while((addressLine2Length >= 0)) {
					if(((addressLine2[addressLine2Length] != ' ')) && (addressLine2[addressLine2Length] != 0)) {
						if(addressLine2Length > 100)
              addressLine2Length = 99;						
						break;
					}
					addressLine2Length--;
				}
        System.Text.Encoding.ASCII.GetBytes(addressLine2, 0, addressLine2Length + 1, inRec.iadl2, 0);
				inRec.iadl2Len = (short)(addressLine2Length + 1);									
			}
			// City, short branch: the trimmed text is first copied raw into ictyi, then compacted
			// in place while ictyiLen is rebuilt from zero.
			if(city.Length < 100) {
				cityLength = (short)(city.Length - 1);
				while((cityLength >= 0))	{
					if(((city[cityLength] != ' ')) && (city[cityLength] != 0))
						break;
					cityLength--;					
				}
        System.Text.Encoding.ASCII.GetBytes(city, 0, cityLength + 1, inRec.ictyi, 0);				
				inRec.ictyiLen = 0;				
				started = 0;
				lastStarted = 0;								
				// lastStarted is the write index here. It never passes started, so ictyi[started -
				// 1] still holds the original byte when it is read. A space at position 0 is
				// dropped, and so is any space that follows a space, which removes every leading
				// space and collapses inner runs. Example: " New  York" becomes "New York" with
				// ictyiLen 8.
				while((started < (cityLength + 1)))	{
					if(started > 0) {																
						if((inRec.ictyi[started - 1] == ' ') && (inRec.ictyi[started] == ' '))
							doubleSpace = 1;
						else {															
							inRec.ictyi[lastStarted++] = inRec.ictyi[started];														
							inRec.ictyiLen++;
						}
					}
					else {
						if(inRec.ictyi[started] != ' ') {
							inRec.ictyi[lastStarted++] = inRec.ictyi[started];
							inRec.ictyiLen++;				
						}
					}

					started++;
				}
			}
			else {
				// Long city: trailing trim only, cut to 100 characters when the last non-blank
				// index is above 100, with no compaction.
				cityLength = (short)(city.Length - 1);
				while((cityLength >= 0)) {
					if(((city[cityLength] != ' ')) && (city[cityLength] != 0)) {
						if(cityLength > 100)
              cityLength = 99;						
						break;
					}
					cityLength--;
				}
        System.Text.Encoding.ASCII.GetBytes(city, 0, cityLength + 1, inRec.ictyi, 0);
				inRec.ictyiLen = (short)(cityLength + 1);									
			}
			
			// State uses a limit of 20. Shorter values are trimmed and copied whole. For longer
			// ones, a last non-blank index above 20 is cut to 19, keeping 20 characters.
			if(state.Length < 20) {
				stateLength = (short)(state.Length - 1);
				while((stateLength >= 0))	{
					if(((state[stateLength] != ' ')) && (state[stateLength] != 0))
						break;
					stateLength--;					
				}
        System.Text.Encoding.ASCII.GetBytes(state, 0, stateLength + 1, inRec.istai, 0);							
				inRec.istaiLen = (short)(stateLength + 1);
			}
			else {
				stateLength = (short)(state.Length - 1);
				while((stateLength >= 0)) {
					if(((state[stateLength] != ' ')) && (state[stateLength] != 0)) {
						if(stateLength > 20)
              stateLength = 19;						
						break;
					}
					stateLength--;
				}
        System.Text.Encoding.ASCII.GetBytes(state, 0, stateLength + 1, inRec.istai, 0); 
				inRec.istaiLen = (short)(stateLength + 1);									
			}			
			// Zip codes under 20 characters are trimmed and copied whole. From 20 characters up, a
			// last non-blank index above 10 is cut to 9. Example: a 25-character zip whose last
			// non-blank index is 14 is stored as its first 10 characters, with izipcLen 10.
			if(zipcode.Length < 20) {
				zipcodeLength = (short)(zipcode.Length - 1);
				while((zipcodeLength >= 0))	{
					if(((zipcode[zipcodeLength] != ' ')) && (zipcode[zipcodeLength] != 0))
						break;
					zipcodeLength--;					
				}
        System.Text.Encoding.ASCII.GetBytes(zipcode, 0, zipcodeLength + 1, inRec.izipc, 0);
				inRec.izipcLen = (short)(zipcodeLength + 1);
			}
			else {
				zipcodeLength = (short)(zipcode.Length - 1);
				while((zipcodeLength >= 0)) {
					if(((zipcode[zipcodeLength] != ' ')) && (zipcode[zipcodeLength] != 0)) {
						if(zipcodeLength > 10)
              zipcodeLength = 9;						
						break;
					}
					zipcodeLength--;
				}
        System.Text.Encoding.ASCII.GetBytes(zipcode, 0, zipcodeLength + 1, inRec.izipc, 0);
				inRec.izipcLen = (short)(zipcodeLength + 1);												
			}						
			// Urbanization uses the same 100 limit as the address lines but is only trimmed, never
			// compacted.
			if(urbanization.Length < 100) {
				urbanizationLength = (short)(urbanization.Length - 1);
				while((urbanizationLength >= 0))	{
					if(((urbanization[urbanizationLength] != ' ')) && (urbanization[urbanizationLength] != 0))
						break;
					urbanizationLength--;					
				}

        System.Text.Encoding.ASCII.GetBytes(urbanization, 0, urbanizationLength + 1, inRec.iprurb, 0);
				inRec.iprurbLen = (short)(urbanizationLength + 1);
			}
			else {
				urbanizationLength = (short)(urbanization.Length - 1);
				while((urbanizationLength >= 0)) {
					if(((urbanization[urbanizationLength] != ' ')) && (urbanization[urbanizationLength] != 0)) {
						if(urbanizationLength > 100)
              urbanizationLength = 99;
						
						break;
					}
					urbanizationLength--;
				}
        System.Text.Encoding.ASCII.GetBytes(urbanization, 0, urbanizationLength + 1, inRec.iprurb, 0);
				inRec.iprurbLen = (short)(urbanizationLength + 1);												
			}			
			if(addressLine3.Length < 100) {
				addressLine3Length = (short)(addressLine3.Length - 1);
				while((addressLine3Length >= 0))	{
					if(((addressLine3[addressLine3Length] != ' ')) && (addressLine3[addressLine3Length] != 0))
						break;
					addressLine3Length--;					
				}
				started = 0;
				while((started < (addressLine3Length + 1)))	{
					if(started > 0) {																
						if((inRec.iadl3[inRec.iadl3Len - 1] == ' ') && (addressLine3[started] == ' '))
							lastStarted = 1;
						else															
							inRec.iadl3[inRec.iadl3Len++] = (byte)addressLine3[started];
					}
					else {						
						inRec.iadl3[inRec.iadl3Len++] = (byte)addressLine3[started];
					}
					started++;
				}
			}
			else {
				addressLine3Length = (short)(addressLine3.Length - 1);
				while((addressLine3Length >= 0)) {
					if(((addressLine3[addressLine3Length] != ' ')) && (addressLine3[addressLine3Length] != 0)) {
						if(addressLine3Length > 100)
              addressLine3Length = 99;
						
						break;
					}
					addressLine3Length--;
				}

        System.Text.Encoding.ASCII.GetBytes(addressLine3, 0, addressLine3Length + 1, inRec.iadl3, 0);                
				inRec.iadl3Len = (short)(addressLine3Length + 1);												
			}
			
			// A record id of 1 to 99 characters is trailing-trimmed and copied. An empty id, or
			// one of 100 or more characters, becomes the single byte '1'. An all-blank id trims to
			// nothing and leaves RecLen at 0.
			if(recordid.Length < 100 && recordid.Length > 0) {
				recordidLength = (short)(recordid.Length - 1);
				while((recordidLength >= 0))	{
					if(((recordid[recordidLength] != ' ')) && (recordid[recordidLength] != 0))
						break;
					recordidLength--;					
				}				
        System.Text.Encoding.ASCII.GetBytes(recordid, 0, recordidLength + 1, inRec.RecNumber, 0);
				inRec.RecLen = (short)(recordidLength + 1);
			}
			else {
				inRec.RecNumber[0] = (byte)'1';
				inRec.RecLen = 1;
			}

			// foreignid is copied as given, without trimming, up to dbfHdr.foreignidLen bytes. A
			// longer value is truncated to that length, and a null or blank one leaves the
			// record's foreign id as it was.
			if ( foreignid != null && foreignid.Trim().Length != 0) {
				if (foreignid.Length <= AddrCode.DataLayout.DataLayout.dbfHdr.foreignidLen) {
          System.Text.Encoding.ASCII.GetBytes(foreignid, 0, foreignid.Length, inRec.foreignid, 0);
					inRec.foreignidLen = (short) foreignid.Length;
				} 
				else {
           System.Text.Encoding.ASCII.GetBytes(foreignid, 0, AddrCode.DataLayout.DataLayout.dbfHdr.foreignidLen, inRec.foreignid, 0);
					inRec.foreignidLen = AddrCode.DataLayout.DataLayout.dbfHdr.foreignidLen;
				}					
			}

      // Country uses the same rule, with dbfHdr.icountryLen as the limit.
      if (icountry != null && icountry.Trim().Length != 0) {
				if (icountry.Length <= AddrCode.DataLayout.DataLayout.dbfHdr.icountryLen) {
					System.Text.Encoding.ASCII.GetBytes(icountry, 0, icountry.Length, inRec.icountry, 0); 
						inRec.icountryLen = (short) icountry.Length;
				} 
				else {
					System.Text.Encoding.ASCII.GetBytes(icountry, 0, AddrCode.DataLayout.DataLayout.dbfHdr.icountryLen, inRec.icountry, 0);
					inRec.icountryLen = AddrCode.DataLayout.DataLayout.dbfHdr.icountryLen;
				}			   
			}
		}

        /// <summary>
        /// Parses one address object from JSONInData starting at pos and leaves pos past it.
        /// moreAddresses is set to 1 when a comma follows the closing brace and to 0 when the text
        /// runs out, so repeated calls with the same pos walk through the objects in order. The
        /// seven address fields are blanked and recordid set to "1" on every call. foreignid,
        /// icountry and propercase keep any earlier value unless this object sets them.
        /// </summary>
        private void RetrieveJSONAddressInfo(
            ref string addressLine1,
            ref string addressLine2,
            ref string addressLine3,
            ref string city,
            ref string state,
            ref string zipcode,
            ref string urbanization,
            ref string recordid,
            ref int pos,
            string JSONInData,
            ref short moreAddresses,
            ref string foreignid,
            ref string icountry,
            ref string propercase
            )
        {

            // Encoding.ASCII, reached through UTF8Encoding, which inherits the static property,
            // gives one byte per character. Byte offsets therefore equal character offsets, and
            // non-ASCII characters become '?'.
            byte[] data = new byte[JSONInData.Length];
            UTF8Encoding.ASCII.GetBytes(JSONInData, 0, JSONInData.Length, data, 0);

            addressLine1 = "";
            addressLine2 = "";
            addressLine3 = "";
            city = "";
            state = "";
            zipcode = ""; 
            urbanization = "";
            recordid = "1";

            while (true)
            {

                // Running off the end of the text before a closing brace means no further record.
                if (pos >= data.Length)
                {
                    moreAddresses = 0;
                    return;
                }

                // Check if we changed address
                if (data[pos] == '}')
                {
                    // Any '}' byte ends this object, including one reached while the loop steps
                    // through a value's bytes.
                    if ((pos + 1) >= data.Length)
                    {
                        moreAddresses = 0;
                    }

                    // Starts on the brace itself, so moreAddresses becomes 1 only if a ',' appears
                    // before the last byte. After the increment below, pos sits just past that
                    // comma, or at the end of the text.
                    while (true)
                    {
                        if ( data[pos] == ',')
                        {
                            moreAddresses = 1;
                            break;
                        }

                        if ((pos + 1) >= data.Length)
                        {
                            moreAddresses = 0;
                            break;
                        }

                        pos++;
                    }

                    pos++;
                    return;
                }

                // A record that reaches the last byte without a closing brace also ends the scan.
                if ((pos + 1) >= data.Length)
                {
                    moreAddresses = 0;
                    return;
                }

                // Keys are found by content alone: the five letters AZSET in any case, then a
                // case-insensitive match of 16, 17, 19 or 21 bytes against the iadr.AZSetQuery_
                // patterns. A match moves pos one byte past the pattern and lets ExtracData locate
                // the value from there. ExtracData takes pos by value, so afterwards this loop
                // steps through the value's bytes one at a time.
                if ((pos + 6) < data.Length && (char.ToUpper((char)data[pos]) == 'A' && char.ToUpper((char)data[pos + 1]) == 'Z' &&
                    char.ToUpper((char)data[pos + 2]) == 'S' && char.ToUpper((char)data[pos + 3]) == 'E' &&
                    char.ToUpper((char)data[pos + 4]) == 'T')) { // Data should correspond to our variable.. so makes sure it's what we want

                    // Is it Address Line 1
                    if ((pos + 16) < data.Length && AddrCode.ACommon.CytaLixCommon.CompareBytesWithoutCase(data, pos, iadr.AZSetQuery_iadl1, 0, 16) == 0) {
                           
                        pos = pos + 17;
						ExtracData(data, pos, ref addressLine1);
			        }
                    else if ((pos + 16) < data.Length && AddrCode.ACommon.CytaLixCommon.CompareBytesWithoutCase(data, pos, iadr.AZSetQuery_iadl2, 0, 16) == 0)
                    { // Is it Address Line 2 - usually Address

                        pos = pos + 17;
        				ExtracData(data, pos, ref addressLine2);
                    }
                    else if ((pos +16) < data.Length && AddrCode.ACommon.CytaLixCommon.CompareBytesWithoutCase(data, pos, iadr.AZSetQuery_iadl3, 0, 16) == 0)
                    { // Is it Address Line 3

                        pos = pos + 17;
                        ExtracData(data, pos, ref addressLine3);
                    }
                    else if ((pos + 16) < data.Length && AddrCode.ACommon.CytaLixCommon.CompareBytesWithoutCase(data, pos, iadr.AZSetQuery_ictyi, 0, 16) == 0)
                    { // Is it City

                        pos = pos + 17;

			            ExtracData(data, pos, ref city);

                    }
                    else if ((pos + 16) < data.Length && AddrCode.ACommon.CytaLixCommon.CompareBytesWithoutCase(data, pos, iadr.AZSetQuery_istai, 0, 16) == 0)
                    { // Is it the State

                        pos = pos + 17;
                      
			            ExtracData(data, pos, ref state);
                
                    }
                    else if ((pos + 16) < data.Length && AddrCode.ACommon.CytaLixCommon.CompareBytesWithoutCase(data, pos, iadr.AZSetQuery_izipc, 0, 16) == 0)
                    { // Is it the zipcode

                        pos = pos + 17;
						ExtracData(data, pos, ref zipcode);

                    }
                    else if ((pos + 17) < data.Length && AddrCode.ACommon.CytaLixCommon.CompareBytesWithoutCase(data, pos, iadr.AZSetQuery_iprurb, 0, 17) == 0)
                    { // Is it the urbanization

                        // The urbanization and record id patterns are 17 bytes, so the bounds
                        // check and skip grow by one; foreign id and country use 21 and 19.
                        pos = pos + 18;
                            ExtracData(data, pos, ref urbanization);
                   } else if ((pos + 17) < data.Length && AddrCode.ACommon.CytaLixCommon.CompareBytesWithoutCase(data, pos, iadr.AZSetQuery_irecid, 0, 17) == 0)
                    { // Is it the recordid - this will be used if we pass an array of addresses (the id of each record)

                            pos = pos + 18;

                            // It might actually be null - this wil mess up the string given here (null) should be in double quote

                            if ((data.Length > pos + 4) && (data[pos + 1] == 'n' && data[pos + 2] == 'u' && data[pos + 3] == 'l')) {
                                // When the bytes after the skip spell "nul", the local byte copy
                                // is patched and recordid becomes the two characters space and
                                // double quote; ExtracData is not called. JSONInData itself is
                                // unchanged.
                                data[pos + 1] = (byte)' ';
                                data[pos + 2] = (byte)'"';
                                recordid = UTF8Encoding.ASCII.GetString(data, pos + 1, 2);
                            } else
						        ExtracData(data, pos, ref recordid);

                    } else if ((pos + 21) < data.Length && AddrCode.ACommon.CytaLixCommon.CompareBytesWithoutCase(data, pos, iadr.AZSetQuery_iforeignid, 0, 21) == 0)
                    { // foreignId

                            pos = pos + 22;
						    ExtracData(data, pos, ref foreignid);
				     } else if ((pos + 19) < data.Length && AddrCode.ACommon.CytaLixCommon.CompareBytesWithoutCase(data, pos, iadr.AZSetQuery_icountry, 0, 19) == 0)
				    { // is it the country

                            pos = pos + 20;
                            ExtracData(data, pos, ref icountry);
                    }
                 }
                 else if((pos + 9) < data.Length && (char.ToUpper((char)data[pos]) == 'M' && char.ToUpper((char)data[pos + 1]) == 'I' &&
                              char.ToUpper((char)data[pos + 2]) == 'X' && char.ToUpper((char)data[pos + 3]) == 'E' &&
                            char.ToUpper((char)data[pos + 4]) == 'D' && char.ToUpper((char)data[pos + 5]) == 'C' &&
                            char.ToUpper((char)data[pos + 6]) == 'A' && char.ToUpper((char)data[pos + 7]) == 'S' &&
                            char.ToUpper((char)data[pos + 8])  == 'E')) {
                      
                        //MIXEDCASE has different offset
                        ExtracData(data, pos + 10, ref propercase);
                        // MIXEDCASE has nine letters. Its value is read from ten bytes on, and pos
                        // moves to the last letter so that the increment below lands one past the
                        // key.
                        pos = pos + 9;                    
                }
              // Any byte that starts no recognised key is skipped one at a time.
              pos++;
            }
        }

        /// <summary>
        /// Counts every '}' byte in the text, so "[{...},{...}]" gives 2. Braces inside string
        /// values or nested objects are counted too, and empty text gives 0.
        /// </summary>
        private int RetrieveJSONAddressCount (string JSONInData) {


            byte[] data = new byte[JSONInData.Length];
            UTF8Encoding.ASCII.GetBytes(JSONInData, 0, JSONInData.Length, data, 0);

            int count = 0;
            int pos = 0;
            if (data.Length == 0)
                return count;
                // Find an address record
            while (true)
            {
                if (data[pos] == '}') {
                    count++;
                }


                pos++;
                if (pos >= data.Length)
                    return count;
            }
        }

        /// <summary>
        /// Copies one value into destData. The search starts at pos and tests bytes one at a time
        /// with extractData_regex, skipping those that do not match. A '}' or ',' met before any
        /// match, or reaching the last byte, leaves destData unchanged, as does a pos at or past
        /// the end.
        /// </summary>
        private void ExtracData(byte[] data, int pos, ref string destData)
        {

            // data will contain the string, we need to extract it

            int endpos;

            int currentpos = pos;

            bool jsonString = false;

            if (pos >= data.Length)
                return;

            // A value that begins with a double quote is treated as a JSON string from the start,
            // so commas inside it do not end it.
            if (data[pos] == 0x22)
                jsonString = true; // This is for a string in the json file !

            while (true) {

                    string oneByte = System.Convert.ToChar(data[pos]).ToString();
                    bool match = extractData_regex.IsMatch(oneByte);

                    if (match)
                    {
        
                        // We found one, let's see where it ends
                        endpos = 0;
                        // The first matching byte starts the value. If the byte just before it is
                        // a double quote, the value is also treated as a string. endpos counts the
                        // bytes taken from that start.
                        currentpos = pos;
                        if (data[pos - 1] == 0x22) // if starts and ends by " - to manage strings that could really include , { }
                            jsonString = true;

                        // The walk ends at an unquoted comma, at any '}', or at a double quote
                        // followed by ',' or '}'. Example: for the bytes Main St", with a regex
                        // that accepts M, it counts M through t (7 bytes), stops at the quote
                        // before the comma and yields Main St.
                        while (currentpos < data.Length){

                            // If we have a comma, delimitter and not a string ...
                            if ((data[currentpos] == ',') && (!jsonString) ) {
                                break;
                            }

                            // Not a string &  we need to account for }
                            if (data[currentpos] == '}')
                            {
                                // A ';' just before the brace takes one byte off the count, so it
                                // is left out of the copy.
                                if (data[currentpos - 1] == ';' && endpos > 0)
                                    endpos--;

                         

                                break;
                            }

                            // End of a string ...
                            if ( (data[currentpos] == 0x22) && ((currentpos + 1) < data.Length) && (data[currentpos + 1] == 0x2C) ) {
                                    break;
                            }

                            // End of a string ...
                            if ((data[currentpos] == 0x22) && ((currentpos + 1) < data.Length) && (data[currentpos + 1] == 0x7D))
                            {
                                break;
                            }

                            // Every byte except a comma is counted. A comma counts only when
                            // neither the byte before it nor the byte after it is a double quote.
                            // endpos is a length from the start, so an uncounted comma shortens
                            // the copy at its end rather than removing the comma itself.
                            if (data[currentpos] != 0x2C || ((data[currentpos - 1] != 0x22) && (data[currentpos] == 0x2C) && ((currentpos + 1) >= data.Length || data[currentpos + 1] != 0x22)))
                            {
                                    endpos++;
                            }

                            currentpos++;
                    }

                    // The counted bytes are decoded with Encoding.ASCII, one character per byte.
                    destData = UTF8Encoding.ASCII.GetString(data, pos, endpos);
                    break;
                }
                else // We should not test the opening { , } and , characters
                {
                    // Before any matching byte, these delimiters mean the key has no usable value.
                    if (data[pos] == '}')
                    {
                        pos++;
                        break;
                    }

                    if (data[pos] == ',')
                    {
                        pos++;
                        break;
                    }

                    if ((pos + 1) >= data.Length)
                    {
                        break;
                    }

                    pos++;
                }
             }

        }

       #region CYTALIX FUNCTIONS

		
		/// <summary>
		/// Builds the seven address fields in a local ACCU_INREC, so nothing shared is touched
		/// while trimming, then processes them into outputRec, which the _ForMultiThread getters
		/// read. Per-field rules match SetAddressFields: trailing blank and NUL trim, space
		/// collapsing for address lines, compaction for city, and the 100, 20 and 10 limits. There
		/// is no record id, foreign id or country. The method returns true whenever it finishes.
		/// </summary>
		public bool AZSetAddressBlock_ForMultiThread(string addressLine1, string addressLine2, string addressLine3, string city, string state, string zipcode, string urbanization, ref byte[] outputRec) {
		
			short   addressLine1Length;
			short   addressLine2Length;
			short   addressLine3Length;
			short   cityLength;
			short   stateLength;
			short   zipcodeLength;
			short   urbanizationLength;
			short   started;
			short lastStarted;
			short doubleSpace;
			AddrCode.DataLayout.DataLayout.ACCU_INREC inRec = new AddrCode.DataLayout.DataLayout.ACCU_INREC();

			// Init runs before Reset on the new record. The shared record below gets Init only
			// while its iadl1 buffer is null, then a Reset, all under the lock.
			inRec.Init();
			inRec.Reset();

            // we have tto call the Reset on inData since the old API did it.

            lock (multiThreadInDataLock) {
            if (AddrCode.AddrMem.AddrMem.inData.iadl1 == null)
                AddrCode.AddrMem.AddrMem.inData.Init();
            AddrCode.AddrMem.AddrMem.inData.Reset();
            }
		
			addressLine1Length = 0;
			addressLine2Length = 0;
			addressLine3Length = 0;
			cityLength = 0;
			stateLength = 0;
			zipcodeLength = 0;
			urbanizationLength = 0;
			started = 0;
			lastStarted = 0;
			doubleSpace = 0;


			// Field handling from here to the second lock mirrors SetAddressFields and uses only
			// the local inRec, so it runs outside the lock.
			if(addressLine1.Length < 100) {
				addressLine1Length = (short)(addressLine1.Length - 1);
				while((addressLine1Length >= 0))	{
					if(((addressLine1[addressLine1Length] != ' ')) && (addressLine1[addressLine1Length] != 0))
						break;
					addressLine1Length--;					
				}
				started = 0;
				while((started < (addressLine1Length + 1)))	{
					if(started > 0) {																
						if((inRec.iadl1[inRec.iadl1Len - 1] == ' ') && (addressLine1[started] == ' '))
							lastStarted = 1;
						else															
							inRec.iadl1[inRec.iadl1Len++] = (byte)addressLine1[started];
					}
					else {						
						inRec.iadl1[inRec.iadl1Len++] = (byte)addressLine1[started];
					}
					started++;					
				}
			}
			else {
				addressLine1Length = (short)(addressLine1.Length - 1);
				while((addressLine1Length >= 0)) {
					if(((addressLine1[addressLine1Length] != ' ')) && (addressLine1[addressLine1Length] != 0)) {
						if(addressLine1Length > 100)
              addressLine1Length = 99;						
						break;
					}
					addressLine1Length--;
				}
              // Long address lines keep the first 100 characters when the last non-blank index is
              // above 100.
              System.Text.Encoding.ASCII.GetBytes(addressLine1, 0, addressLine1Length + 1, inRec.iadl1, 0);
				inRec.iadl1Len = (short)(addressLine1Length + 1);
									
			}
			if(addressLine2.Length < 100) {
				addressLine2Length = (short)(addressLine2.Length - 1);
				while((addressLine2Length >= 0))	{
					if(((addressLine2[addressLine2Length] != ' ')) && (addressLine2[addressLine2Length] != 0))
						break;
					addressLine2Length--;					
				}
				started = 0;
				while((started < (addressLine2Length + 1)))	{
					if(started > 0) {																
						if((inRec.iadl2[inRec.iadl2Len - 1] == ' ') && (addressLine2[started] == ' '))
							lastStarted = 1;
						else															
							inRec.iadl2[inRec.iadl2Len++] = (byte)addressLine2[started];
					}
					else {						
						inRec.iadl2[inRec.iadl2Len++] = (byte)addressLine2[started];
					}
					started++;
				}
			}
			else {
				addressLine2Length = (short)(addressLine2.Length - 1);
				while((addressLine2Length >= 0)) {
					if(((addressLine2[addressLine2Length] != ' ')) && (addressLine2[addressLine2Length] != 0)) {
						if(addressLine2Length > 100)
              addressLine2Length = 99;						
						break;
					}
					addressLine2Length--;
				}
                              System.Text.Encoding.ASCII.GetBytes(addressLine2, 0, addressLine2Length + 1, inRec.iadl2, 0);
				inRec.iadl2Len = (short)(addressLine2Length + 1);									
			}
			if(city.Length < 100) {
				cityLength = (short)(city.Length - 1);
				while((cityLength >= 0))	{
					if(((city[cityLength] != ' ')) && (city[cityLength] != 0))
						break;
					cityLength--;					
				}
                // City is copied raw, then compacted in place, dropping leading spaces and
                // collapsing runs exactly as in SetAddressFields.
                System.Text.Encoding.ASCII.GetBytes(city, 0, cityLength + 1, inRec.ictyi, 0);				
				inRec.ictyiLen = 0;				
				started = 0;
				lastStarted = 0;								
				while((started < (cityLength + 1)))	{
					if(started > 0) {																
						if((inRec.ictyi[started - 1] == ' ') && (inRec.ictyi[started] == ' '))
							doubleSpace = 1;
						else {															
							inRec.ictyi[lastStarted++] = inRec.ictyi[started];														
							inRec.ictyiLen++;
						}
					}
					else {
						if(inRec.ictyi[started] != ' ') {
							inRec.ictyi[lastStarted++] = inRec.ictyi[started];
							inRec.ictyiLen++;				
						}
					}

					started++;
				}
			}
			else {
				cityLength = (short)(city.Length - 1);
				while((cityLength >= 0)) {
					if(((city[cityLength] != ' ')) && (city[cityLength] != 0)) {
						if(cityLength > 100)
              cityLength = 99;						
						break;
					}
					cityLength--;
				}
                System.Text.Encoding.ASCII.GetBytes(city, 0, cityLength + 1, inRec.ictyi, 0);
				inRec.ictyiLen = (short)(cityLength + 1);									
			}
			
			// State keeps the limit of 20, and zip code below keeps 10 characters once its input
			// reaches 20.
			if(state.Length < 20) {
				stateLength = (short)(state.Length - 1);
				while((stateLength >= 0))	{
					if(((state[stateLength] != ' ')) && (state[stateLength] != 0))
						break;
					stateLength--;					
				}
				System.Text.Encoding.ASCII.GetBytes(state, 0, stateLength + 1, inRec.istai, 0);                
                inRec.istaiLen = (short)(stateLength + 1);
			}
			else {
				stateLength = (short)(state.Length - 1);
				while((stateLength >= 0)) {
					if(((state[stateLength] != ' ')) && (state[stateLength] != 0)) {
						if(stateLength > 20)
              stateLength = 19;						
						break;
					}
					stateLength--;
				}
				System.Text.Encoding.ASCII.GetBytes(state, 0, stateLength + 1, inRec.istai, 0);
                inRec.istaiLen = (short)(stateLength + 1);									
			}			
			if(zipcode.Length < 20) {
				zipcodeLength = (short)(zipcode.Length - 1);
				while((zipcodeLength >= 0))	{
					if(((zipcode[zipcodeLength] != ' ')) && (zipcode[zipcodeLength] != 0))
						break;
					zipcodeLength--;					
				}
                              System.Text.Encoding.ASCII.GetBytes(zipcode, 0, zipcodeLength + 1, inRec.izipc, 0);
				inRec.izipcLen = (short)(zipcodeLength + 1);
			}
			else {
				zipcodeLength = (short)(zipcode.Length - 1);
				while((zipcodeLength >= 0)) {
					if(((zipcode[zipcodeLength] != ' ')) && (zipcode[zipcodeLength] != 0)) {
						if(zipcodeLength > 10)
              zipcodeLength = 9;						
						break;
					}
					zipcodeLength--;
				}
                              System.Text.Encoding.ASCII.GetBytes(zipcode, 0, zipcodeLength + 1, inRec.izipc, 0);
				inRec.izipcLen = (short)(zipcodeLength + 1);												
			}						
			if(urbanization.Length < 100) {
				urbanizationLength = (short)(urbanization.Length - 1);
				while((urbanizationLength >= 0))	{
					if(((urbanization[urbanizationLength] != ' ')) && (urbanization[urbanizationLength] != 0))
						break;
					urbanizationLength--;					
				}

                System.Text.Encoding.ASCII.GetBytes(urbanization, 0, urbanizationLength + 1, inRec.iprurb, 0);
				inRec.iprurbLen = (short)(urbanizationLength + 1);
			}
			else {
				urbanizationLength = (short)(urbanization.Length - 1);
				while((urbanizationLength >= 0)) {
					if(((urbanization[urbanizationLength] != ' ')) && (urbanization[urbanizationLength] != 0)) {
						if(urbanizationLength > 100)
              urbanizationLength = 99;
						
						break;
					}
					urbanizationLength--;
				}
                System.Text.Encoding.ASCII.GetBytes(urbanization, 0, urbanizationLength + 1, inRec.iprurb, 0);
				inRec.iprurbLen = (short)(urbanizationLength + 1);												
			}			
			if(addressLine3.Length < 100) {
				addressLine3Length = (short)(addressLine3.Length - 1);
				while((addressLine3Length >= 0))	{
					if(((addressLine3[addressLine3Length] != ' ')) && (addressLine3[addressLine3Length] != 0))
						break;
					addressLine3Length--;					
				}
				started = 0;
				while((started < (addressLine3Length + 1)))	{
					if(started > 0) {																
						if((inRec.iadl3[inRec.iadl3Len - 1] == ' ') && (addressLine3[started] == ' '))
							lastStarted = 1;
						else															
							inRec.iadl3[inRec.iadl3Len++] = (byte)addressLine3[started];
					}
					else {						
						inRec.iadl3[inRec.iadl3Len++] = (byte)addressLine3[started];
					}
					started++;
				}
			}
			else {
				addressLine3Length = (short)(addressLine3.Length - 1);
				while((addressLine3Length >= 0)) {
					if(((addressLine3[addressLine3Length] != ' ')) && (addressLine3[addressLine3Length] != 0)) {
						if(addressLine3Length > 100)
              addressLine3Length = 99;
						
						break;
					}
					addressLine3Length--;
				}
											System.Text.Encoding.ASCII.GetBytes(addressLine3, 0, addressLine3Length + 1, inRec.iadl3, 0);                
				inRec.iadl3Len = (short)(addressLine3Length + 1);												
			}			
			
			// Init_Rec, installing inRec as AddrMem.inData, and AddrProcess all run under the same
			// lock, so one caller's record stays in place until its processing has written
			// outputRec.
			lock (multiThreadInDataLock) {
			Init_Rec();
			AddrCode.AddrMem.AddrMem.inData = inRec;
            AddrCode.CassProcess.CassProcess.AddrProcess(ref outputRec);
			}
		    return true;
		}

			
		public void AZGetResult_iadl1(ref string siadl1) {		
            siadl1 = UTF8Encoding.ASCII.GetString(outRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iadl1Loc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iadl1Len).Trim();
		}
		/// <summary>
		/// Same slice, taken from the buffer passed in, such as the outputRec filled by
		/// AZSetAddressBlock_ForMultiThread; the instance outRec is not read.
		/// </summary>
		public void AZGetResult_iadl1_ForMultiThread(ref string siadl1, byte[] outputRec) {		
      siadl1 = UTF8Encoding.ASCII.GetString(outputRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iadl1Loc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iadl1Len).Trim();
		}
		/// <summary>
		/// Returns the value instead of setting a ref parameter; otherwise identical to
		/// AZGetResult_iadl1.
		/// </summary>
		public string AZGetResult_iadl1_AX() {
			string siadl1 = UTF8Encoding.ASCII.GetString(outRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iadl1Loc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iadl1Len).Trim();
			return siadl1;
		}
		public void AZGetResult_iadl2(ref string siadl2) {		
      siadl2 = UTF8Encoding.ASCII.GetString(outRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iadl2Loc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iadl2Len).Trim();
		}
		public void AZGetResult_iadl2_ForMultiThread(ref string siadl2, byte[] outputRec) {		
      siadl2 = UTF8Encoding.ASCII.GetString(outputRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iadl2Loc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iadl2Len).Trim();
		}
		public string AZGetResult_iadl2_AX() {
			string siadl2 = UTF8Encoding.ASCII.GetString(outRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iadl2Loc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iadl2Len).Trim();
			return siadl2;
		}
		/// <summary>
		/// City getters slice dbfHdr.ictyiLoc for ictyiLen bytes.
		/// </summary>
		public void AZGetResult_ictyi(ref string sictyi) {		
            sictyi = UTF8Encoding.ASCII.GetString(outRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.ictyiLoc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.ictyiLen).Trim();
		}
		public void AZGetResult_ictyi_ForMultiThread(ref string sictyi, byte[] outputRec) {		
            sictyi = UTF8Encoding.ASCII.GetString(outputRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.ictyiLoc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.ictyiLen).Trim();
		}
		public string AZGetResult_ictyi_AX() {
			string sictyi = UTF8Encoding.ASCII.GetString(outRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.ictyiLoc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.ictyiLen).Trim();
			return sictyi;
		}
		/// <summary>
		/// State getters slice dbfHdr.istaiLoc for istaiLen bytes.
		/// </summary>
		public void AZGetResult_istai(ref string sistai) {		
			 sistai = UTF8Encoding.ASCII.GetString(outRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.istaiLoc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.istaiLen).Trim();			
		}
		public void AZGetResult_istai_ForMultiThread(ref string sistai, byte[] outputRec) {		
			 sistai = UTF8Encoding.ASCII.GetString(outputRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.istaiLoc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.istaiLen).Trim();			
		}
		public string AZGetResult_istai_AX() {
			string sistai = UTF8Encoding.ASCII.GetString(outRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.istaiLoc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.istaiLen).Trim();
			return sistai;
		}		
		/// <summary>
		/// Zip getters slice dbfHdr.izipcLoc for izipcLen bytes.
		/// </summary>
		public void AZGetResult_izipc(ref string sizipc) {		
			sizipc = UTF8Encoding.ASCII.GetString(outRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.izipcLoc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.izipcLen).Trim();
		}
		public void AZGetResult_izipc_ForMultiThread(ref string sizipc, byte[] outputRec) {		
			sizipc = UTF8Encoding.ASCII.GetString(outputRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.izipcLoc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.izipcLen).Trim();
		}
		public string AZGetResult_izipc_AX() {
			string sizipc = UTF8Encoding.ASCII.GetString(outRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.izipcLoc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.izipcLen).Trim();
			return sizipc;
		}
		/// <summary>
		/// Urbanization has the ref and _ForMultiThread forms, slicing dbfHdr.iprurbLoc for
		/// iprurbLen bytes.
		/// </summary>
		public void AZGetResult_iprurb(ref string siprurb) {	
			siprurb = UTF8Encoding.ASCII.GetString(outRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iprurbLoc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iprurbLen).Trim();
		}
		public void AZGetResult_iprurb_ForMultiThread(ref string siprurb, byte[] outputRec) {	
			siprurb = UTF8Encoding.ASCII.GetString(outputRec, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iprurbLoc, (int)AddrCode.DataLayout.DataLayout.dbfHdr.iprurbLen).Trim();
		}
        #endregion

    }
}
