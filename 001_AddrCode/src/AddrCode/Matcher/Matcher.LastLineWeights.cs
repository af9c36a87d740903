/*
 * Scores how well a candidate address record's last line (city, state and zip) agrees with the
 * parsed input and returns a weight: Weight1_Perfect or a fixed value such as 95, 90, 85, 80, 60,
 * 40, 21, 20 or 0. WeighLastLine picks one of three scoring routines by inputData.sLLMId. Each
 * routine compares the input zip, state and finance with m_RecordDataWork. It finds the record's
 * city among the AddrMem.Get_ZipCode_Struct entries through FindCityName, using the record's
 * 6-byte last-line key, and tests the record's zip against the 4-byte
 * AccuCityStateParse.cityZipCode records with CheckZipCode or CheckZipClassificationCode. All of
 * this reads static state filled elsewhere (the zip structure table, the parser's
 * m_rAccuAddrRecord, AccuCityStateParse flags and the sndxInfo last-line keys), so that state must
 * describe the current input before any weigher runs. FindSuffixName separately tests whether a
 * tail of the last word of a 28-byte street is a suffix equal to the parser's psuf1.
 */
using System;
using System.Text;
using AddrCode.DataLayout;
using AddrCode.CAccuTools;
using AddrCode.ACommon;
using AddrCode.Parser;

namespace AddrCode.Matcher
{
    /// <summary>
    /// Weight the companent perfect match
    /// </summary>
    partial class Matcher
    {
        ///<summary>
        ///WeighLastLine - weights the last line (LastField "contains" InLastLine) 
        /// </summary>
        private static int WeighLastLine ( ref DataLayout.DataLayout.RecordData inputData, ref AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC stack_record, int nAddrWeight, int nComponentMatch, int index, AddrCode.DataLayout.DataLayout.AccuInputData inDataInfo)
        {


            // The result stays 0 when sLLMId is anything other than 1, 2 or 3; the three tests are
            // independent, but only one id can hold, so at most one weigher runs.
            int nAddrWerror=0;
 
            if (inputData.sLLMId==1)
            {
                  nAddrWerror=WeighZipCityAgree(ref inputData,ref stack_record,nAddrWeight,nComponentMatch,index,inDataInfo);
            }
                  
            if (inputData.sLLMId==2)
            {
                  // WeighZipCitySameFinance takes no nComponentMatch, and its result can drop
                  // below zero through its key penalty.
                  nAddrWerror=WeighZipCitySameFinance(ref inputData,ref stack_record,nAddrWeight,index,inDataInfo);
            }

           if (inputData.sLLMId==3)  
           {
                  nAddrWerror=WeighZipCityDiffFinance(ref inputData,ref stack_record,nAddrWeight,nComponentMatch,index,inDataInfo);
           }
            return(nAddrWerror);
        }

        ///<summary>
        ///WeighZipCityAgree - matches the inpt zipcode and data of city registered with zipcode 
        /// </summary>
        private static int WeighZipCityAgree(ref DataLayout.DataLayout.RecordData inputData, ref AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC stack_record, int nAddrWeight, int nComponentMatch, int index, AddrCode.DataLayout.DataLayout.AccuInputData inDataInfo)                                      
        {
             // Works as a ladder. First comes a zip-move shortcut, then a perfect score for an
             // input with no city whose zip matches, then a city lookup. When the city is found,
             // the address weight is at least 60 and the states agree, Condition1 to Condition10
             // are tried in order and the first that holds sets the score. Otherwise the
             // OthCondition fallbacks score on zip, state and finance alone, and 0 means none
             // held.
             int nErr = 0;
            bool nFoundFlag = false;
            bool nConditionFlag = false;
            short pos = 0;
            
            short item = 0;
            byte[] tempZipcode = new byte[4];
            // Parses the record's first five zip bytes as an ASCII integer and keeps its four
            // bytes in the machine's byte order; Int32.Parse throws a FormatException if they do
            // not parse. This binary form is what output_zipcode and cityZipCode are compared
            // against.
            tempZipcode = BitConverter.GetBytes(Int32.Parse(System.Text.Encoding.ASCII.GetString(stack_record.zip_code,0,5)));
            // With the parser's zipmove flag set, a record whose converted zip equals all four
            // bytes of entry 0's output_zipcode wins outright, before any city or state test.
            if(CAccuParser.m_rAccuAddrRecord.zipmove == true)
                    {
                        if (CytaLixCommon.CompareBytes( tempZipcode,0, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_zipcode,0,4) == 0)
                        {
                            return(Weight1_Perfect);
                        }
                    } 
            // Example: an input with no city whose zip equals m_RecordDataWork.sZipCode
            // case-insensitively scores Weight1_Perfect if the address already did. With a lower
            // address weight, the same input finds no city, skips the chain and scores 80 in the
            // fallback.
            if (nAddrWeight == Weight1_Perfect && inputData.sCity == "" && String.Compare(inputData.sZipCode, m_RecordDataWork.sZipCode, true) == 0)
            {
                nErr = Weight1_Perfect;
            }
            else
            {
                // Find City in Get_ZipCode_Struct
                if (inputData.sCity != "")
                {
                    // Only entry 0's city length is checked as a guard; FindCityName scans the
                    // table itself and writes the matching index into item. If no city is found,
                    // item stays 0, but nFoundFlag is then false and the chain that reads item is
                    // skipped.
                    if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[pos].output_citylen > 0)
                    {
                        if ((FindCityName(stack_record, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[pos].output_cityst, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[pos].output_citylen, ref item, inputData) == true))
                        {
                            nFoundFlag = true;
                        }
                    }
                }
                // nConditionFlag records that the chain below chose a score, and the final else
                // clears it so the fallbacks run. A chain branch that sets 0, as Condition10 can,
                // still counts as chosen and keeps the fallbacks from overriding it.
                if (nAddrWeight >= 60 && nFoundFlag == true
                     && String.Compare(inputData.sState, m_RecordDataWork.sState, true) == 0)
                {
                    nConditionFlag = true;
        #region Condition1
                    // Condition1 to Condition4 and Condition6 need the record's 6-byte last-line
                    // key to equal the found entry's output_prfdctyst. Here the entry's
                    // output_LevDis must also reach Weight1_Perfect, and the input zip must equal
                    // the work record's.
                    if ((AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_LevDis >= Weight1_Perfect) &&
                        CytaLixCommon.CompareBytes(stack_record.last_line, 0, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_prfdctyst, 0, 6) == 0 &&
                        String.Compare(inputData.sZipCode, m_RecordDataWork.sZipCode, true) == 0 )
                        
                        
                    {
                        nErr = Weight1_Perfect;
                    }
        #endregion
        #region Condition2
                    else if ((AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_LevDis >= 60) &&
                    CytaLixCommon.CompareBytes(stack_record.last_line, 0, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_prfdctyst, 0, 6) == 0 
                        && String.Compare(inputData.sZipCode, m_RecordDataWork.sZipCode, true) == 0 )
                    {
                        // Key and zip match but Condition1's output_LevDis test failed while the
                        // value is still at least 60. A non-mailing city at exactly 90 is lifted
                        // to Weight1_Perfect; any other case scores 95.
                        if ((AccuCityStateParse.AccuCityStateParse.nonMailingCity == 1) && (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_LevDis == 90))
                        {
                            nErr = Weight1_Perfect;
                        }
                        else
                        {
                            nErr = 95;
                        }

                    }
        #endregion
        #region Condition3
                    else if ((AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_citytype==67 || AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_citytype==80) &&
                       CytaLixCommon.CompareBytes(stack_record.last_line, 0, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_prfdctyst, 0, 6) == 0
                          && String.Compare(inputData.sZipCode, m_RecordDataWork.sZipCode, true) == 0 )
                    {
                        // Reached only for entries with output_citytype 67 or 80 whose key and zip
                        // match but whose output_LevDis is below 60, since Condition2 takes every
                        // such case from 60 up. The AccuCityStateParse flags, the address weight
                        // and InputCity_InputZipcode_PLL_SAME then choose between Weight1_Perfect
                        // and 90.
                        if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_LevDis == Weight1_Perfect &&AccuCityStateParse.AccuCityStateParse.nonMailingCity == 0 && AccuCityStateParse.AccuCityStateParse.PefectCityMatch == 1)
                            nErr = Weight1_Perfect;
                        else
                        {
                            // Example: output_LevDis 0, citytype 67 and nonMailingCity 1 fail the
                            // first two tests, and the third gives 90. With citytype 80 instead,
                            // the PLL_SAME test decides: 0 gives 90, anything else
                            // Weight1_Perfect.
                            if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_LevDis <= Weight1_Perfect && AccuCityStateParse.AccuCityStateParse.nonMailingCity == 0 &&
                            nAddrWeight == Weight1_Perfect)
                            {
                                nErr = Weight1_Perfect;
                            }
                            else if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_LevDis == 0 && (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_citytype==67))
                                    {
                                        nErr = 90;
                                    }
                            else if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].InputCity_InputZipcode_PLL_SAME == 0)
                            {
                                nErr = 90;
                            }
                            else
                            {
                                nErr = Weight1_Perfect;
                            }
                        }
                    }
        #endregion
        #region Condition4
                    else if (CytaLixCommon.CompareBytes(stack_record.last_line, 0, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_prfdctyst, 0, 6) == 0 && String.Compare(inputData.sZipCode, m_RecordDataWork.sZipCode, true) == 0)
                    {
                        // Key and zip match, but neither output_LevDis nor citytype qualified
                        // above, so the score is 90.
                        nErr = 90;
                      
                    }
        #endregion
        #region Condition5
                    else if (stack_record.rec_type[0] == 0x50 && CheckZipClassificationCode(tempZipcode) &&
                            AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_LevDis != 0 &&
                            CytaLixCommon.CompareBytes(stack_record.last_line, 0, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_prfdctyst, 0, 6) == 0)
                        {
                            // Reached only when the zip differs from the work record's, since a
                            // matching key with a matching zip stops at Condition4. Record type
                            // byte 0x50, cityZipCode flag bit 1 on for the zip, a nonzero
                            // output_LevDis and a matching key together give 90.
                            nErr = 90;
                            
                        }
        #endregion
        #region Condition6
                    else if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_LevDis != 0 &&
                        AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_LevDis > 80   &&
                        CytaLixCommon.CompareBytes(stack_record.last_line, 0, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_prfdctyst, 0, 6) == 0)
                    {
                        // Key matches but zip differs; an output_LevDis above 80 scores 85.
                        nErr = 85;
                    
                    }
        #endregion
        #region Condition7
                    else if	(String.Compare(inputData.sZipCode, m_RecordDataWork.sZipCode, true) == 0)
                    {
                        // The zip agrees but the key does not match the found entry, otherwise
                        // Condition4 would have taken it, so 80.
                        nErr = 80;
                   }
        #endregion
        #region Condition8
                    else if (inputData.sZipCode == "")
                    {
                        // An input with no zip at all scores 60 once city and state were found.
                        nErr = 60;
                    }
        #endregion
        #region Condition9
                    else if (nFoundFlag == true && CheckZipCode(tempZipcode) && String.Compare(inputData.sState, m_RecordDataWork.sState, true) == 0)
                    {
                        // nFoundFlag and state equality already hold to enter the chain, so this
                        // effectively tests whether the record's zip appears in cityZipCode.
                        nErr = 60;
                    }
        #endregion
        #region Condition10
                    else if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_citytype==80 && AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].Input_City_Data == 1 &&
                       CytaLixCommon.CompareBytes(stack_record.last_line, 0, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].output_prfdctyst, 0, 6) == 0)
                    {
                        // For a citytype 80 entry with Input_City_Data 1 and a matching key,
                        // InputCity_InputZipcode_PLL_SAME chooses between 60 and 0. The 0 is final
                        // because nConditionFlag stays true.
                        if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[item].InputCity_InputZipcode_PLL_SAME == 1)
                        {
                            nErr = 60;
                        }
                        else
                        {
                            nErr = 0;
                        }
                    }       
        
        #endregion
                    else
                    {
                        nConditionFlag = false;
                    }
                }
                if (!nConditionFlag)
                {
                // Fallbacks apply when the city was not found, the address weight was under 60,
                // the states differ, or no chain condition held. A matching zip gives 80 whatever
                // the state.
                if (String.Compare(inputData.sZipCode, m_RecordDataWork.sZipCode, true) == 0)
                {
                 #region OthCondition1
                    if (String.Compare(inputData.sState, m_RecordDataWork.sState, true) != 0 )
                        {
                        nErr = 80;
                    }
                #endregion
                #region OthCondition2
                    else
                    {
                        nErr = 80;
                    }
                
                }
                #endregion
                else if (CheckZipCode(tempZipcode) == true && String.Compare(inputData.sState, m_RecordDataWork.sState, true) == 0)
                    { 
                    #region OthCondition3
                                // The zip is in cityZipCode and the states agree: a non-mailing
                                // city scores 0, anything else 60.
                                if (AccuCityStateParse.AccuCityStateParse.nonMailingCity == 1)
                                {
                                    nErr = 0;
                                }
                                else
                                {
                                    nErr = 60;
                                }
                     #endregion
                }
                else if (nFoundFlag == true && String.Compare(inputData.sState, m_RecordDataWork.sState, true) == 0)
                    {                       
                     #region OthCondition4
                            // City found and states agree, but the zip neither matches nor appears
                            // in cityZipCode.
                            nErr = 40;
                     #endregion
                }
                else if (nAddrWeight == Weight1_Perfect && String.Compare(inputData.sFinance, m_RecordDataWork.sFinance, true) == 0)
                {
                    #region OthCondition5
                            // Last resort: only a perfect address weight with the same finance
                            // number earns 20; every other case leaves 0.
                            nErr = 20;
                  #endregion
                }
                }

            }
            return(nErr);
        }
        
        ///<summary>
        ///WeighZipCitySameFinance - matches the inpt zipcode and data of city registered with zipcode ,disregarding finance no(PO Boxes, Rural Route String etc:.)
        /// </summary>
        private static int WeighZipCitySameFinance ( ref DataLayout.DataLayout.RecordData inputData, ref AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC stack_record, int nAddrWeight, int index, AddrCode.DataLayout.DataLayout.AccuInputData inDataInfo)
        {
            // Scores with one of two ladders, chosen by the Input_City_Data byte of the found
            // entry, or of entry 0 when no city was found. With 0, zip equality dominates;
            // otherwise the entry's output_LevDis and cityZipCode membership decide. The result
            // then loses 20 if the record's key is not among the input's PLL keys. It is
            // overwritten with Weight1_Perfect when the zip-move flag is set.
            int nErr=0;
            short pos=0;
            bool nFoundFlag=false;
            bool flag;


            short item;
            byte[] tempZipcode = new byte[4];
            tempZipcode = BitConverter.GetBytes(Int32.Parse(System.Text.Encoding.ASCII.GetString(stack_record.zip_code,0,5)));
             // Find City in Get_ZipCode_Struct

            if (inputData.sCity != "")
            {
                // FindCityName writes the matching entry index into pos; when the city is empty or
                // not found, pos stays 0 and entry 0 is used below.
                if (FindCityName(stack_record, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_cityst, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_citylen,  ref pos, inputData))
                    {
                    nFoundFlag = true;
                }
            }
            if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[pos].Input_City_Data == (byte)0)
            {
                // Example: perfect address weight, same zip, city found, same state and entry 0's
                // Input_City_Data 0 give Weight1_Perfect. The same input with a different state
                // falls to the next branch and scores 80.
                if (nAddrWeight>=Weight1_Perfect
                        && AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].Input_City_Data==(byte)0
                        && String.Compare( inputData.sZipCode,m_RecordDataWork.sZipCode,true) == 0 && nFoundFlag!=false
                       && String.Compare( inputData.sState,m_RecordDataWork.sState,true) ==0 )
                {
                        nErr=Weight1_Perfect;
                }
                else if(nAddrWeight>=Weight1_Perfect && String.Compare( inputData.sZipCode,m_RecordDataWork.sZipCode,true) ==0)
                {
                        nErr=80 ; 
                }
                else if (nFoundFlag!=false && String.Compare( inputData.sZipCode,m_RecordDataWork.sZipCode,true) ==0 && String.Compare( inputData.sState,m_RecordDataWork.sState,true) ==0)
                {
                    nErr=60;
                }

                else if (String.Compare( inputData.sZipCode,m_RecordDataWork.sZipCode,true) ==0)
                {
                    nErr=40;
                }
                else if(nAddrWeight>=Weight1_Perfect && String.Compare(inputData.sFinance, m_RecordDataWork.sFinance, true) == 0)
                {
                    nErr=20;
                }
            }
            else
            {
                // The found entry carries city data. With a perfect address weight, a found city
                // and the same state, an output_LevDis equal to Weight1_Perfect scores
                // Weight1_Perfect. At 60 or more it also needs the zip in cityZipCode and scores
                // 90.
                if (nAddrWeight>=Weight1_Perfect&&
                       nFoundFlag!=false  &&  AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[pos].output_LevDis == Weight1_Perfect  && 
                       String.Compare( inputData.sState,m_RecordDataWork.sState,true) ==0)
                {
                        nErr=Weight1_Perfect;
                }
                else if(nAddrWeight>=Weight1_Perfect &&  nFoundFlag!=false && 
                         AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[pos].output_LevDis >= 60 &&
                         CheckZipCode(tempZipcode) && String.Compare(inputData.sState,m_RecordDataWork.sState,true) ==0 )
                    {
                        nErr= 90 ;
                }
                else if (nAddrWeight>=Weight1_Perfect && String.Compare(inputData.sZipCode,m_RecordDataWork.sZipCode,true) ==0 )
                {
                        nErr=80;
                }
                else if (nFoundFlag!=false && CheckZipCode(tempZipcode) && String.Compare( inputData.sState,m_RecordDataWork.sState,true) ==0)
                {
                   // A found city with its zip in cityZipCode and the same state scores 85 for a
                   // perfect address weight and 60 below it.
                   if (nAddrWeight<Weight1_Perfect)
                        nErr=60;
                   else
                        nErr=85; 
                }
                else if(String.Compare(inputData.sZipCode,m_RecordDataWork.sZipCode,true) ==0)
                {
                        nErr=40;
                }
                else if (nAddrWeight>=Weight1_Perfect && String.Compare(inputData.sFinance,m_RecordDataWork.sFinance,true) ==0)
                {
                        nErr=20;
                }
            }

                flag=false;
                item=0;
                // sndxInfo.inPLLKey holds inPLLKeyCnt 6-byte keys packed back to back, key n
                // starting at byte n*6; the loop stops at the first key equal to the record's
                // last_line prefix.
                for(item=0;item<AddrCode.DataLayout.DataLayout.sndxInfo.inPLLKeyCnt;item++)
                {                
                   if(CytaLixCommon.CompareBytes(stack_record.last_line,0,AddrCode.DataLayout.DataLayout.sndxInfo.inPLLKey,item*6,6)==0)
                   {
                      flag=true;
                        break;
                   }
                }
                // With keys present and none matching, 20 is taken off, so 80 becomes 60 and 0
                // becomes -20; with no keys nothing changes.
                if(flag==false && AddrCode.DataLayout.DataLayout.sndxInfo.inPLLKeyCnt>0)
                    nErr-=20;
                
                // The zip-move flag overrides every score above, including the key penalty.
                if(CAccuParser.m_rAccuAddrRecord.zipmove==true)
                {
                    nErr=Weight1_Perfect;
                }
            
            return(nErr);
        }
 
        ///<summary>
        ///WeighZipCityDiffFinance - matches the inpt zipcode and data of city registered with zipcode ,disregarding finance no,but zip code is the same(PO Boxes, Rural Route String etc:.)
        /// </summary>
       private static int WeighZipCityDiffFinance(ref DataLayout.DataLayout.RecordData inputData, ref AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC stack_record, int nAddrWeight, int nComponentMatch, int index, AddrCode.DataLayout.DataLayout.AccuInputData inDataInfo)
       {           
           // Finds the city first in the zip structure table, then in cityZipCode by zip prefix. A
           // ladder then scores on the found entry's output_LevDis, the state and the zip. In its
           // last branch, entries without city data at index and found cities in the same state
           // return early. Otherwise a matching zip gives 20, and the record's last-line key and
           // finance number are checked against sndxInfo.
           int nErr=0; 
           int item=0;	short pos=0;
           bool nCityMatchFlag=false;
           bool flag=false;
           bool lastLineFlag=false;
           byte[] temp=new byte[4];
           byte[] tempFinance=new byte[4];

           byte[] convZipcode =new byte[4];
           // The zip is converted the same way as in the other weighers; a non-numeric zip throws
           // here.
           convZipcode= BitConverter.GetBytes(Int32.Parse(System.Text.Encoding.ASCII.GetString(stack_record.zip_code,0,5)));
	   if (inputData.sCity != "")	{
		// Entry 0's city length guards the lookup. pos starts at 0, so entry 0's city fields are
		// passed, and on success pos becomes the found entry's index.
		if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_citylen > 0) {
			if (FindCityName(
					 stack_record
				,AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[(int)pos].output_cityst
				,AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[(int)pos].output_citylen
				,ref pos
                ,inputData) ) {
				nCityMatchFlag = true;
			}
		}

		if (!nCityMatchFlag)	{
			// Fallback city match: each cityZipCode record is three zip bytes and a flag byte. A
			// record whose first three bytes equal the converted zip's and whose flag bit 3 is on
			// counts as a city match.
			while (item < AddrCode.AccuCityStateParse.AccuCityStateParse.cityZipCodeCount)	{
				if ( CytaLixCommon.CompareBytes(convZipcode,0,AddrCode.AccuCityStateParse.AccuCityStateParse.cityZipCode,4 * item ,3) ==0)	{
                    tempFinance[0] = AddrCode.AccuCityStateParse.AccuCityStateParse.cityZipCode[4 * item + 3];
                    if (CytaLixCommon.BitIsOn(tempFinance, 3))
                    {
						nCityMatchFlag = true;
                        // pos 88 marks this kind of match; the ladder tests pos==88 and also reads
                        // Get_ZipCode_Struct[88] through pos.
                        pos = 88;
                        break;
					}
				}
                item++;
			}	
		}

	}

            

        // Example: a perfect address weight, a city found in an entry whose output_LevDis equals
        // Weight1_Perfect, and the same state give Weight1_Perfect.
        if (nAddrWeight>=Weight1_Perfect&&
                  nCityMatchFlag!=false  &&  AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[(int)pos].output_LevDis == Weight1_Perfect  &&
                  String.Compare (inputData.sState,m_RecordDataWork.sState,true) ==0)
        {
            nErr=Weight1_Perfect;
        }
        else if (nAddrWeight>=Weight1_Perfect&&
                  nCityMatchFlag!=false &&
                  AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[(int)pos].output_LevDis >= 60 &&
                  String.Compare( inputData.sState,m_RecordDataWork.sState,true) ==0)
        {
            // With output_LevDis of 60 or more, the same zip gives Weight1_Perfect. Otherwise the
            // entry's output_LevDis itself becomes the score if the zip is in cityZipCode or
            // AccuCityStateParse.inAbbrCity is non-empty. If none of these holds, the score stays
            // 0.
            if (String.Compare( inputData.sZipCode,m_RecordDataWork.sZipCode,true) ==0)
                nErr=Weight1_Perfect;
            else if (CheckZipCode(convZipcode))
                nErr=AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[(int)pos].output_LevDis ;
            else if (AccuCityStateParse.AccuCityStateParse.inAbbrCity[0]!=0)
                nErr=AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[(int)pos].output_LevDis ;

        }
        else if (nAddrWeight>=Weight1_Perfect && pos==88)
        {
            // A cityZipCode flag match (pos 88) with a perfect address weight scores
            // Weight1_Perfect when the earlier branches did not apply.
            nErr=Weight1_Perfect;
        }
        else if (AccuCityStateParse.AccuCityStateParse.inCity[0]==0)
            {

                // Taken when AccuCityStateParse.inCity starts with a zero byte; flg1 needs no
                // input city and the same zip, and without it the score is 80.
                bool flg1= (inputData.sCity=="" && String.Compare( inputData.sZipCode,m_RecordDataWork.sZipCode,true) ==0);
                  if (flg1)
                {
                    if (nAddrWeight>=Weight1_Perfect && nComponentMatch==0)
                    {
                        nErr=Weight1_Perfect;
                        // stack_record is passed by reference, so the caller sees this mark; it is
                        // set only for a perfect address weight with nComponentMatch 0.
                        stack_record.perfectMatchWithInputZipcode=1;
                    }
                    else
                        nErr=80;
                }
                else
                    nErr=80;
         }
         else 
            {
                // Reads the entry at the caller's index, not pos. With no city data there, two
                // cases score and return at once, skipping the key check below: a found city with
                // the same zip, or a missing city with the same zip. Other cases fall through.
                if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[index].Input_City_Data==0)
                {
                    if (nCityMatchFlag!=false &&  String.Compare    (inputData.sZipCode,m_RecordDataWork.sZipCode,true) ==0)
                    { 
                        // Compares the entry's output_cityst over output_citylen bytes with
                        // AddrMem.inData.ictyi. With a perfect address weight, equal bytes give
                        // Weight1_Perfect and unequal bytes with an input city give 95; a lower
                        // weight gives 60.
                        if (nAddrWeight>=Weight1_Perfect &&
                               CytaLixCommon.CompareBytes(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[index].output_cityst,0,
                                             AddrCode.AddrMem.AddrMem.inData.ictyi, 0,AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[index].output_citylen) ==0 )
                            nErr=Weight1_Perfect;
                        else if (nAddrWeight>=Weight1_Perfect && inputData.sCity!="")
                            nErr=95;
        		        else if (nAddrWeight>=Weight1_Perfect)
        			    	nErr=Weight1_Perfect;
            			else nErr=60;
                        return(nErr);
                    }
                    else if (inputData.sCity=="" && String.Compare(inputData.sZipCode,m_RecordDataWork.sZipCode,true) ==0)
                    {
                        if (nAddrWeight>=Weight1_Perfect)
                            nErr=Weight1_Perfect;
                        else
                            nErr=80;
                        return(nErr);
                    }
                }
                else
                {
                if (nCityMatchFlag!=false &&  String.Compare    (inputData.sState,m_RecordDataWork.sState,true) ==0)
                {
                    if (pos==99)
                    {
                        nErr=20;
                    }
                    else
                    {
                        // With city data at index, a found city in the same state is scored here
                        // and returned. A record type byte of 71 with output_LevDis 0 at pos
                        // scores 0.
                        if(stack_record.rec_type[0] ==71	&& AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[(int)pos].output_LevDis  ==0)
                        {
                           
                            nErr=0;
                          
                        }
                        else
                        {
                            // Otherwise output_LevDis of exactly 100 with an address weight of at
                            // least 60 gives Weight1_Perfect. A zip in cityZipCode gives 80 for a
                            // perfect address weight and 60 below it.
                            if (nAddrWeight>=60 && AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[(int)pos].output_LevDis == 100 )
                                nErr=Weight1_Perfect;
                            else if (CheckZipCode(convZipcode))
                            {
                                if (nAddrWeight==Weight1_Perfect)
                                    nErr=80;
                                else
                                    nErr=60;
                            }
                            else if (nAddrWeight==Weight1_Perfect && nComponentMatch==0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.financeCnt==1 )
                            {
                                // Last case: perfect address weight, nComponentMatch 0 and exactly
                                // one finance number in the parser's record. The score becomes 21
                                // only when bits 0, 1 and 2 of the first compress byte of the
                                // entry at index are all off; otherwise it stays 0.
                                temp[0]=AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[index].output_compressbytes[0];
                                if (!CytaLixCommon.BitIsOn( temp,0) && !CytaLixCommon.BitIsOn(temp,1) && !CytaLixCommon.BitIsOn(temp,2))
                                    nErr=21;
                            }
                        }
                    }
                    return(nErr);
                }
                }

                // Reached when no early return fired, so the score is still 0; a perfect address
                // weight with the same zip raises it to 20 before the key check.
                if (nAddrWeight>=Weight1_Perfect && String.Compare(inputData.sZipCode,m_RecordDataWork.sZipCode,true) ==0)
                {
                        nErr=20;
                }
                    
                flag=false;
                item=0;
                // A hit needs both of these: the record's 6-byte last-line key equals one of the
                // packed PLL keys, and the record's 6-byte finance equals sndxInfo.finNum.
                for(item=0;item<AddrCode.DataLayout.DataLayout.sndxInfo.inPLLKeyCnt;item++)
                   {                
                         if(CytaLixCommon.CompareBytes(stack_record.last_line,0,AddrCode.DataLayout.DataLayout.sndxInfo.inPLLKey,item*6,6)==0    &&
                             CytaLixCommon.CompareBytes(stack_record.finance,0,AddrCode.DataLayout.DataLayout.sndxInfo.finNum,0,6)==0)
                         {
                            // Entering the loop the score is 0 or 20, and a hit keeps 0. For 20,
                            // an output_LevDis at pos of 60 or more leaves lastLineFlag false and
                            // lifts the score to Weight1_Perfect; for example, output_LevDis 75
                            // turns 20 into Weight1_Perfect.
                            if (nErr == Weight1_Perfect || nErr == 0) 
                            {
                                lastLineFlag=true;
                            }
                            else
                            {
                                lastLineFlag = (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[(int)pos].output_LevDis<60 )? true:false;
                                                   
                            }
                            if (!lastLineFlag)
                                    nErr = Weight1_Perfect;
                            flag=true; 
                            break;
                         }
                   }
                // With keys present but no hit, the score falls to 0, erasing a 20 from above;
                // with no keys the score stands.
                if (!flag && !lastLineFlag && AddrCode.DataLayout.DataLayout.sndxInfo.inPLLKeyCnt>0) nErr=0;

                }   
                return(nErr);
        }
                



        public static bool CheckZipCode(byte[] zpcode)
        {
            // Scans the cityZipCodeCount 4-byte cityZipCode records and returns true as soon as
            // one's first three bytes equal zpcode[0..2], ignoring the flag byte; zpcode needs at
            // least three bytes.
            int i;
            for(i=0;i<AccuCityStateParse.AccuCityStateParse.cityZipCodeCount;i++)
            {           
                if (zpcode[0]==AddrCode.AccuCityStateParse.AccuCityStateParse.cityZipCode[(4*i)+0] &&
                    zpcode[1]==AddrCode.AccuCityStateParse.AccuCityStateParse.cityZipCode[(4*i)+1] &&
                    zpcode[2]==AddrCode.AccuCityStateParse.AccuCityStateParse.cityZipCode[(4*i)+2])
                {
                    return(true);
                }
            }
        return false;
        }

        public static bool CheckZipClassificationCode(byte[] zpcode)
        {
        // Same scan as CheckZipCode, but it stops at the first record whose three zip bytes match
        // and returns whether bit 1 of its flag byte is on. A later matching record is never
        // looked at, and false is returned when no record matches.
        int i;
        byte[] zipCodeFlag=new byte[1];
            for(i=0;i<AccuCityStateParse.AccuCityStateParse.cityZipCodeCount;i++)
            {
                if (zpcode[0]==AddrCode.AccuCityStateParse.AccuCityStateParse.cityZipCode[(4*i)+0] &&
                   zpcode[1]==AddrCode.AccuCityStateParse.AccuCityStateParse.cityZipCode[(4*i)+1] &&
                   zpcode[2]==AddrCode.AccuCityStateParse.AccuCityStateParse.cityZipCode[(4*i)+2])
                {
                    zipCodeFlag[0]=AddrCode.AccuCityStateParse.AccuCityStateParse.cityZipCode[(4*i)+3];
                    if (CytaLixCommon.BitIsOn(zipCodeFlag,1)) return(true);
                    return(false);
                }
            }
        return(false);
        }
        private static bool FindCityNameByZipCode(AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC record, ref short ctyindex)
        {
            // Walks the parser's cityName buffer as variable-length records: a type byte, a length
            // byte, that many name bytes, then a 6-byte last-line key. Returns true when any key
            // equals the first six bytes of record.last_line.
            short i;
            for (i=0 ; i < AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.cityNameLen ; )
            {
                if (CytaLixCommon.CompareBytes(record.last_line, 0, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.cityName, i + 2 + AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.cityName[ i+1], 6) == 0)
                {
                    return(true);
                }
                // Example: a record at offset 0 with length byte 7 has its key at offset 9 and the
                // next record at offset 15.
                i += (short)(2 + AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.cityName[ i+1] + 6 );	/* count of (ptype+plen), len of cityname, len of lastlinekey */
            }
            return(false);
        }

        private static bool FindCityName ( AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC stack_record, byte[] lkpCity, int len, ref short ctyindex, AddrCode.DataLayout.DataLayout.RecordData inputData )               
        {
	    // Scans at most 45 zip structure entries, judging only those whose output_prfdctyst equals
	    // the record's 6-byte last-line key. On acceptance, the chosen index goes into ctyindex
	    // and true is returned. Some tests return false at once, ending the scan even if later
	    // entries could match.
	    short i;
     	byte[] compbits=new byte[1];byte[] ctymatbits=new byte[1];
        short locate;
        byte [] cvtZipCode = new byte[4];

        // The converted zip's first three bytes are compared with each entry's output_zipcode.
        cvtZipCode = BitConverter.GetBytes(Int32.Parse(System.Text.Encoding.ASCII.GetString(stack_record.zip_code,0,5)));
	    for (i=0;i<45;i++)
	    {
                           
            if( CytaLixCommon.CompareBytes(stack_record.last_line,0,AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].output_prfdctyst,0,6) ==0)
            {		
			    compbits[0]=AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].output_compressbytes[0];
                ctymatbits[0]=AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].output_compressbytes[1];
                // Direct acceptance: city data 1 with output_LevDis of 60 or more. For sLLMId 1, 2
                // or 3, city data 1 or 2 also qualifies when bit 3 of the first compress byte is
                // on and bit 2 of the second is off.
                if ((AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].Input_City_Data == (byte)1 && AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].output_LevDis >= 60 ) ||
                     (inputData.sLLMId==2 && (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].Input_City_Data == (byte)1 ||
                      AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].Input_City_Data==(byte)2) &&
                      (CytaLixCommon.BitIsOn(compbits, 3) && !CytaLixCommon.BitIsOn(ctymatbits,2)))
                     || (inputData.sLLMId == 1 && (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].Input_City_Data == (byte)1  || AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].Input_City_Data==(byte)2) &&
                      (CytaLixCommon.BitIsOn(compbits, 3) && !CytaLixCommon.BitIsOn(ctymatbits,2)))
                     || (inputData.sLLMId==3 && (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].Input_City_Data == (byte)1  || AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].Input_City_Data==(byte)2) && 
                    (CytaLixCommon.BitIsOn(compbits, 3) && !CytaLixCommon.BitIsOn(ctymatbits,2))))
                {
                    ctyindex = i;
                    return(true);
                }
                else
                {
                    // For sLLMId 1, an entry with city data 1 that failed the test above decides
                    // the whole search by zip alone: the first three zip bytes must equal the
                    // entry's output_zipcode, or the search fails.
                    if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].Input_City_Data == (byte)1  && inputData.sLLMId==1)
                    {
                    
                        if (CytaLixCommon.CompareBytes( cvtZipCode,0,AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].output_zipcode,0,3)==0)	
                        {
                            ctyindex = i;
                            return(true);
                        }
                        else return(false);
                    } 
                    else
                    {
                        // Entries with city data 2, or 1 under other sLLMId values, that failed
                        // direct acceptance are skipped and the scan continues.
                        if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].Input_City_Data ==(byte)0)
                        {
                           
                            if (inputData.sLLMId==1)
                            {
                                // With no city data and sLLMId 1, FindZipClassification on the raw
                                // zip must hold, or the search fails. When it holds, any entry
                                // from 0 to i with the same three zip bytes accepts entry i; if
                                // none does, the scan moves on.
                                if (FindZipClassification(stack_record.zip_code))
                                {
                                    for (locate=0;locate<=i;locate++)
                                        if (CytaLixCommon.CompareBytes( cvtZipCode,0,AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[locate].output_zipcode,0,3)==0)
                                        {
                                            ctyindex=i;
                                            return(true);         
                                       }
                                }
                                else return(false);

                            }
                            else
                            {
                                // For other sLLMId values, a zip match among entries 0 to i
                                // accepts. ctyindex points at the zip-matching entry only when the
                                // input zip starts with a blank or zero byte and that entry's
                                // output_LevDis is at least 80; otherwise it points at entry i.
                                for (locate=0;locate<=i;locate++)
                                   if (CytaLixCommon.CompareBytes( cvtZipCode,0,AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[locate].output_zipcode,0,3)==0)
                                   {
                                        if ((AccuCityStateParse.AccuCityStateParse.inZipCode[0]==' ' || AccuCityStateParse.AccuCityStateParse.inZipCode[0]==0) && AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].Input_City_Data==0 && AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[locate].output_LevDis>=80)
                                        {
                                            ctyindex=locate;
                                        }
                                        else ctyindex=i;
                                        return(true);         
                                   }
                            }

                        }
                    }
                }
            }

            else if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[i].output_citylen==0)
            {
                // An entry with zero city length ends the scan; entries with a different key but a
                // city length are passed over.
                break;
            }
            }


		return(false);
	}		/* findcityname */

   #region 'Find street name suffix matches of input recs'
        /*****************************************************************************/
        /*  Function Name :	FindSuffixName												 */
        /*  Description   : Is this street name suffix match?	                     */
        /*  Return value  : TRUE - for a match of street suffix						  */
        /*******************************************************************************/        
        public static bool FindSuffixName ( byte[] street )
        {
            // Tries tails of the street's last word as suffix words via
            // CTelreTixTools.IsSuffixWord, shortest first. Returns true when a tail's 4-character
            // abbreviation equals the parser's psuf1. Scanning stops with false at the first
            // space, so tails spanning two words are never tried.
            short i, k;
            short strtlen;
	        char[] streetArray = new char[28];
            // Reads exactly 28 bytes, so street must hold at least 28.
            Encoding.ASCII.GetChars(street,0,28,streetArray,0);
	        AddrCode.TelreTixTools.CWordId StrtLstSrchwd=new TelreTixTools.CWordId();

            // strtlen ends as the index of the last character that is neither space nor NUL; an
            // all-blank street leaves it at -1 and the search loop never runs.
            for ( strtlen = 28 - 1 ; strtlen >= 0 ; strtlen--)
            {
             /* This loop to remove trailing blanks. */  
                 if (streetArray[strtlen] != ' ' && streetArray[strtlen] != 0  )
                 {
                    break;
                 }
            }
            
            // The first candidate starts one character before the last, so the shortest tail has
            // two characters. Example: a padded "MAIN ST" gives strtlen 6 and tries "ST" from
            // index 5; then index 4 is a space and the method returns false.
            i = strtlen; 
            i--;    /* After removing trailing blanks, start from the last char. */
                        
            // i stops above 0, so a tail starting at the first character, the whole word when the
            // street is a single word, is never tried.
            for (k = 0; i > 0 ; i--, k++)
            {
                if (streetArray[i] == ' ')
                    return false; /* Should be a single word */
           
                // Copies the candidate from i through strtlen, strtlen - i + 1 characters, into
                // the lookup word along with its length.
                CAccuTools.CAccuTools.CharArraySubCopy(StrtLstSrchwd.caInput,streetArray,i, (strtlen - i + 1));
                StrtLstSrchwd.cLen =  (short)(strtlen - i + 1);
                if (TelreTixTools.CTelreTixTools.IsSuffixWord(ref StrtLstSrchwd))
                {
                    // NUL bytes in the last two abbreviation positions become spaces before the
                    // four-character comparison with psuf1.
                    if (StrtLstSrchwd.caAbbrev[2] == 0) StrtLstSrchwd.caAbbrev[2] = ' ';
                    if (StrtLstSrchwd.caAbbrev[3] == 0) StrtLstSrchwd.caAbbrev[3] = ' ';
                    // A suffix word whose abbreviation differs does not stop the search; longer
                    // tails are still tried.
                    if (StrtLstSrchwd.caAbbrev[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1[0] &&
                        StrtLstSrchwd.caAbbrev[1] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1[1] &&
                        StrtLstSrchwd.caAbbrev[2] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1[2] &&
                        StrtLstSrchwd.caAbbrev[3] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1[3])
                        return true; /* Match found */
                }
            }           
            return false;
        }
    
#endregion

    }

		
}
