/*
 * Files one matched address candidate into one bucket of m_RecordStack_2: firm, street, highrise,
 * highrise default, rural route, PO box or general delivery. The bucket is chosen by the first
 * character of m_RecordDataWork.sRecType. The candidate is first compared with every entry already
 * in that bucket. Depending on dupnum, suiteLink, weights and range flags, the call either returns
 * early and drops the candidate, or removes the stored entry with RemoveAt and pairs that removal
 * with Removemdinfo. A candidate that survives gets its DPV and suite flags set, is appended, and
 * is passed to Updatemdinfo. Along the way the method updates shared state in
 * CAccuParser.m_rAccuAddrRecord and DataLayout.AddressInfo, such as the same-zip tracking and the
 * highrise default Plus4.
 */
using System;
using System.Text;
using AddrCode.DataLayout;
using AddrCode.ACommon;
using AddrCode.AddrMem;
using AddrCode.Parser;
using AddrCode.AccuCityStateParse;


namespace AddrCode.Matcher
{
	internal partial class Matcher
	{
		/// <summary>
		/// based on the sRecType of m_RecordDataWork place the record in pre-defined bucket
		/// 1. <de-dup> if record in bucket one matches field for which need to de-dup 
		///		then just update it and return
		///
		/// 2. <reduces false-positive> if record in bucket one having higher LLW means this 
		///		address has already been served.
		///
		/// 3. <different bucket>
		/// </summary>

		#region RecordToStack
		private static void RecordToStack( ref DataLayout.DataLayout.ACCU_ADDR_REC stack_record)

		{
			// i is the scan index for the firm, street, highrise, route, PO box and general
			// delivery buckets. j scans the highrise default bucket and also takes the return
			// value of Updatemdinfo. FirmFound becomes 1 when the firm bucket already holds an
			// entry with perfect firm weight.
			short 	i = 0, j = 0;
			short	FirmFound = 0;

            short lVal;

			// record_2 is the candidate being placed: every comparison, flag change and final Add
			// uses it. stack_record_2 is scratch space that each stored entry is copied into
			// before it is compared.
			DataLayout.DataLayout.ACCU_ADDR_REC record_2;
			 record_2 = new DataLayout.DataLayout.ACCU_ADDR_REC();

			DataLayout.DataLayout.ACCU_ADDR_REC stack_record_2;
			stack_record_2 = new DataLayout.DataLayout.ACCU_ADDR_REC();

			// A setting for the default WF checks
			DataLayout.DataLayout.AddressInfo.highRise_default = 0;
			
			record_2.Init();
			record_2.Clear();

			stack_record_2.Init();
			stack_record_2.Clear();

			// From here on, the checks read record_2, filled from stack_record by CopyTo. The one
			// exception is a street rule that tests stack_record.nComponentMatch directly.
			stack_record.CopyTo( ref record_2);

			// An empty first byte (0 or a space) means no zip has been seen yet, so this
			// candidate's 5-byte zip is saved and multiRespnSameZipcode becomes 1. A later
			// candidate with a different zip moves it to 2, and it then stays 2 because only state
			// 1 is rechecked. Example: zips 12345, 12345, 54321 leave the flag at 1, 1, then 2.
			if( CAccuParser.m_rAccuAddrRecord.sameZipcode[0] == 0  ||  CAccuParser.m_rAccuAddrRecord.sameZipcode[0] == 32)
			{
				Array.Copy( stack_record.zip_code,0, CAccuParser.m_rAccuAddrRecord.sameZipcode,0, 5);
				CAccuParser.m_rAccuAddrRecord.multiRespnSameZipcode = 1;
			}
			else
				if( CAccuParser.m_rAccuAddrRecord.multiRespnSameZipcode == 1)
					if( CytaLixCommon.CompareBytes(stack_record.zip_code, 0,  CAccuParser.m_rAccuAddrRecord.sameZipcode, 0, 5) != 0) 
						CAccuParser.m_rAccuAddrRecord.multiRespnSameZipcode = 2;
		
		
			// The branch is picked by the record type in m_RecordDataWork, not by any field of the
			// candidate. Any type other than F, S, H, R, P or G matches no case and stores
			// nothing.
			switch(m_RecordDataWork.sRecType[0])
			{
				case 'F' :
					// This first pass only looks for a stored firm with perfect weight; it removes
					// nothing.
					lVal = 0;
					while( lVal < m_RecordStack_2.FirmCount)
                    {
						m_RecordStack_2.Firm[(int) lVal].CopyTo( ref stack_record_2);

						// if weight of current is 100 (0x64) then
						if( stack_record_2.nFirmWeight == Weight1_Perfect)
							FirmFound = 1;
							
						lVal = (short)(lVal + 1);
					}

					// if firm weight of current record is 100 then 
					// remove the record which has weight less than 100
					// and 
					// update the firm count
					if( FirmFound == 1)
					{
						lVal = 0;

						while( lVal < m_RecordStack_2.FirmCount)
						{
							m_RecordStack_2.Firm[(int) lVal].CopyTo( ref stack_record_2);
							if( stack_record_2.nFirmWeight != Weight1_Perfect)
							{
								// RemoveAt shifts later entries down, so lVal is not advanced and
								// the entry that moves into this slot is checked next.
								m_RecordStack_2.RemoveAt(lVal, m_RecordStack_2.FirmCount ,'F');
								Removemdinfo(stack_record_2);
								continue;
							}

							lVal = (short)(lVal + 1);
						}

						// If one firm remains and the incoming firm is perfect, the remaining one
						// is dropped if it is below perfect.
						if(m_RecordStack_2.FirmCount == 1)
						{	

							m_RecordStack_2.Firm[0].CopyTo(ref stack_record_2);
							if(record_2.nFirmWeight == Weight1_Perfect)
							{
								if(stack_record_2.nFirmWeight < Weight1_Perfect)
								{
									m_RecordStack_2.RemoveAt(0, m_RecordStack_2.FirmCount ,'F');
									Removemdinfo(stack_record_2);
								}	
							}
						}
					}
					
					i = 0;

					// The intent of this while loop is to find out the firm already exist or not. 
					while( i < m_RecordStack_2.FirmCount)
					{
						m_RecordStack_2.Firm[(int) i].CopyTo( ref stack_record_2);
						 
						// A firm duplicate has the same 4-byte addon_low, the same first 8
						// characters of sec_low, the same first 10 of prim_low and an equal firm
						// weight, and the stored entry's address weight is at least the
						// candidate's. A candidate with a higher address weight is therefore never
						// treated as a duplicate here.
						if( CytaLixCommon.CompareBytes( stack_record_2.addon_low, 0, record_2.addon_low,0,4) == 0
							&& CytaLixCommon.CompareBytes( Encoding.ASCII.GetBytes(stack_record_2.sec_low, 0, 8), 0,  
								Encoding.ASCII.GetBytes(record_2.sec_low, 0, 8),0, 8) == 0
							&& CytaLixCommon.CompareBytes( Encoding.ASCII.GetBytes(stack_record_2.prim_low, 0, 10), 0,  
								Encoding.ASCII.GetBytes(record_2.prim_low, 0, 10),0, 10) == 0
							&& stack_record_2.nFirmWeight == record_2.nFirmWeight
							&& stack_record_2.nAddrWeight >= record_2.nAddrWeight)
						{
							// When dupnum holds a value (neither a space nor 0) or suite linking
							// is on, the duplicate is kept beside the candidate. The exception is
							// suiteLink being true: then the stored entry is removed so the
							// candidate takes its place. In both cases the scan goes on.
							if( ( CAccuParser.m_rAccuAddrRecord.dupnum[0] != ' '  &&  
								CAccuParser.m_rAccuAddrRecord.dupnum[0] != 0)  || 
								CAccuParser.m_rAccuAddrRecord.suiteLink)
							{
								if ( CAccuParser.m_rAccuAddrRecord.suiteLink == true)
								{
									m_RecordStack_2.RemoveAt(i, m_RecordStack_2.FirmCount, 'F');
									Removemdinfo(stack_record_2);
								}
								i = (short)(i+1);
								continue;
							}
							else
								if( CAccuParser.m_rAccuAddrRecord.suiteRecordFound == true)
								{
									// Without dupnum or suite linking, a found suite record lets
									// the candidate replace the first duplicate and ends the scan.
									// Otherwise the call returns and the candidate is dropped.
									m_RecordStack_2.RemoveAt(i, m_RecordStack_2.FirmCount, 'F');
									Removemdinfo(stack_record_2);
									break;
								}
								else
									return;

						}
						
						i = (short)(i+1);
					}

					// Once a perfect firm exists, only a perfect candidate is stored; a lower
					// candidate fails both tests and is discarded. Example: the bucket holds a
					// firm at Weight1_Perfect and the candidate has 85, so FirmFound is 1, the
					// first test fails, and the second needs FirmFound 0.
					if( FirmFound == 1  &&  record_2.nFirmWeight == Weight1_Perfect)
					{
						// Suite status 'Y' with return code 'A' needs three things: the input has
						// a secondary low or high value, its secondary low differs from its unit
						// (ignoring case), and a suite-link search is running.
						if( ((m_RecordDataWork.sSecondaryLow.Length > 0) 
								|| (m_RecordDataWork.sSecondaryHigh.Length > 0)) 
								&& (string.Compare(m_RecordDataWork.sSecondaryLow,m_RecordDataWork.sUnit ,true)!= 0))
							if( CAccuParser.m_rAccuAddrRecord.searchingSuiteLink == true)
							{
								record_2.suite_status[0] = (sbyte)'Y';
								record_2.suite_returnCode[0] = (sbyte)'A';
								record_2.suite_returnCode[1] = (sbyte)' ';
							}
					
						// This method only ever sets firmwithSuiteDataFound to 1 and never clears
						// it, so it marks that some stored firm matched a secondary range.
						if(record_2.sec_range_match != 0)
						{
							CAccuParser.m_rAccuAddrRecord.firmwithSuiteDataFound = 1;
						}

						record_2.DPVAA = '1';

                        // The candidate goes into slot FirmCount and the count is then
                        // incremented, so stored entries stay packed from index 0.
                        m_RecordStack_2.Firm[m_RecordStack_2.FirmCount++].Add(record_2);
                        j = Updatemdinfo(record_2);


                    }
					else
						if( FirmFound == 0)
                        {
							if( ((m_RecordDataWork.sSecondaryLow.Length > 0) 
								|| ( m_RecordDataWork.sSecondaryHigh.Length > 0))
								&& (string.Compare(m_RecordDataWork.sSecondaryLow,m_RecordDataWork.sUnit ,true)!= 0))
								if( CAccuParser.m_rAccuAddrRecord.searchingSuiteLink == true)
								{
									record_2.suite_status[0] = (sbyte)'Y';
									record_2.suite_returnCode[0] = (sbyte)'A';
									record_2.suite_returnCode[1] = (sbyte)' ';
								}
							record_2.DPVAA = '1';
							// When the input ZIP+4 in inZip4 starts with a digit and its first 4
							// bytes equal the candidate's addon_low, the firm weight is set to 85
							// before storing. That new weight also decides the perfect-weight
							// check just below.
							if((AccuCityStateParse.AccuCityStateParse.inZip4[0] >= '0') 
								&&( AccuCityStateParse.AccuCityStateParse.inZip4[0] <= '9'))
							{
								if(CytaLixCommon.CompareBytes( AccuCityStateParse.AccuCityStateParse.inZip4,0,
																 record_2.addon_low,0, 4) == 0)
								{
									record_2.nFirmWeight = 85;
								}
							}

							// Without a secondary range match, a candidate counts as suite data
							// only if unique_Zipcode's first byte is 85 and its firm weight is
							// perfect.
							if(record_2.sec_range_match != 0)
								CAccuParser.m_rAccuAddrRecord.firmwithSuiteDataFound = 1;
							else
								if( record_2.unique_Zipcode[0] == 85)
									if( record_2.nFirmWeight == Weight1_Perfect)
										CAccuParser.m_rAccuAddrRecord.firmwithSuiteDataFound = 1;

					
							// The candidate is added only while the bucket holds fewer than 255
							// entries, and Updatemdinfo runs for it after the add.
							if(m_RecordStack_2.FirmCount < 255)
                            {

                                m_RecordStack_2.Firm[m_RecordStack_2.FirmCount++].Add(record_2);
                            }
							else
                            {
                                j = Updatemdinfo(record_2);

                            }
							j = Updatemdinfo(record_2);

                        }

					break;

					#region record type Street
				case 'S' :
					while( i < m_RecordStack_2.StreetCount)
					{
						m_RecordStack_2.Street[(int) i].CopyTo( ref stack_record_2);

						// Street duplicates add pre_dir and post_dir (2 characters each) and the
						// 4-byte suffix to the addon_low, sec_low and prim_low test, and compare
						// no weights here. Every matching entry either continues the scan or
						// returns, so the long rule chain below sees only entries that did not
						// match.
						if( CytaLixCommon.CompareBytes( stack_record_2.addon_low, 0, record_2.addon_low,0,4) == 0
							&& CytaLixCommon.CompareBytes( Encoding.ASCII.GetBytes(stack_record_2.sec_low, 0, 8), 0,  
								Encoding.ASCII.GetBytes(record_2.sec_low, 0, 8),0, 8) == 0
							&& CytaLixCommon.CompareBytes( Encoding.ASCII.GetBytes(stack_record_2.prim_low, 0, 10), 0,  
								Encoding.ASCII.GetBytes(record_2.prim_low, 0, 10),0, 10) == 0
							&& stack_record_2.pre_dir[0] == record_2.pre_dir[0] && stack_record_2.pre_dir[1] == record_2.pre_dir[1]
							&& stack_record_2.post_dir[0] == record_2.post_dir[0] && stack_record_2.post_dir[1] == record_2.post_dir[1]
							&& CytaLixCommon.CompareBytes(stack_record_2.suffix,0, record_2.suffix, 0, 4)==0)
						{
							// With dupnum or suite linking on, a stored entry is replaced only
							// under suiteLink, and only when its address weight is not above the
							// candidate's. Otherwise, an equal last-line weight and the same
							// addon_high make the candidate a repeat, and it is dropped.
							if( (CAccuParser.m_rAccuAddrRecord.dupnum[0] != ' '  &&  
										CAccuParser.m_rAccuAddrRecord.dupnum[0] != 0)  || 
										CAccuParser.m_rAccuAddrRecord.suiteLink)
							{
								if ( CAccuParser.m_rAccuAddrRecord.suiteLink == true && stack_record_2.nAddrWeight <= record_2.nAddrWeight)
								{
									m_RecordStack_2.RemoveAt(i, m_RecordStack_2.StreetCount ,'S');
									Removemdinfo(stack_record_2);
								}
								else 
									if( ((stack_record_2.nLastLineWeight == record_2.nLastLineWeight)) && 
												(CytaLixCommon.CompareBytes( stack_record_2.addon_high, 0, record_2.addon_high,0,4)== 0))
												
									{
										return;
									}

								i = (short)(i+1);
								continue;
							}
							else
							{
								// Without dupnum or suite linking, the candidate replaces a
								// duplicate with a lower address weight, or a non-alias duplicate
								// when the candidate is an alias. In any other case the candidate
								// is dropped.
								if( record_2.nAddrWeight > stack_record_2.nAddrWeight)
								{
									m_RecordStack_2.RemoveAt(i, m_RecordStack_2.StreetCount,'S');
									Removemdinfo( stack_record_2);
									i = (short)(i+1);
									continue;
								}
								else
									if(stack_record_2.aliasRecordFound == 0 && record_2.aliasRecordFound == 1)
									{
										m_RecordStack_2.RemoveAt(i, m_RecordStack_2.StreetCount ,'S');
										Removemdinfo( stack_record_2);
										i = (short)(i+1);
										continue;
									}
								else
									return;
							}
						}
					

							// Addr_weight < 100 -> return
							if(CAccuParser.PuertoRico == true 
							&& stack_record_2.nAddrWeight == Weight1_Perfect
							&& record_2.nAddrWeight < Weight1_Perfect)
							{
								// These rules are tried in order, and the first that holds
								// decides: a return drops the candidate, a RemoveAt drops the
								// stored entry. This first rule, for Puerto Rico input, keeps a
								// stored entry with perfect address weight over a weaker
								// candidate. Example: stored at Weight1_Perfect and candidate at
								// 85, so the call ends.
								return;
							}
							else
								// Addr_weight = 100 & Urb_weight = 100 -> return
								if(CAccuParser.PuertoRico == true 
							&& stack_record_2.nAddrWeight == Weight1_Perfect && stack_record_2.nUrbWeight == Weight1_Perfect
							&& ( record_2.nAddrWeight != Weight1_Perfect || record_2.nUrbWeight != Weight1_Perfect))
							{
								// Puerto Rico: a stored entry perfect in both address and
								// urbanization weight beats a candidate that is not perfect in
								// both; the next rule is the mirror case.
								return;
							}
							else
								// Addr_weight = 100 & Urb_weight = 100 -> remove at
								if(CAccuParser.PuertoRico == true 
							&& record_2.nAddrWeight == Weight1_Perfect && record_2.nUrbWeight == Weight1_Perfect
							&& ( stack_record_2.nAddrWeight != Weight1_Perfect || stack_record_2.nUrbWeight != Weight1_Perfect))
							{
								m_RecordStack_2.RemoveAt(i, m_RecordStack_2.StreetCount,'S');
								Removemdinfo(stack_record_2);
								// Decrementing i cancels the increment at the end of the loop, so
								// the entry RemoveAt shifts into this slot is compared next. For i
								// = 0 the value goes to -1 and back to 0.
								--i;									
							}
							else
								// Addr_weight < 85 -> remove at
								if(CAccuParser.PuertoRico == true 
							&& stack_record_2.nAddrWeight < 85 
							&& record_2.nAddrWeight == Weight1_Perfect)
							{
								// Puerto Rico: a stored entry with address weight under 85 gives
								// way to a candidate with perfect address weight.
								m_RecordStack_2.RemoveAt(i, m_RecordStack_2.StreetCount,'S');
								Removemdinfo(stack_record_2);
								--i;
							}
							else
								// Primary Perfect && Prim.Alpha_Range != 1 -> Remove At
								if(CAccuParser.PuertoRico == true &&
									DataLayout.DataLayout.AddressInfo.prim_perfect_match == 1 &&
									(stack_record_2.prim_alpha_range != 1 && record_2.prim_alpha_range != 1))
							{
								// Puerto Rico with prim_perfect_match set in AddressInfo: when
								// neither record has an alpha primary range, the stored entry is
								// removed in favour of the candidate.
								m_RecordStack_2.RemoveAt(i, m_RecordStack_2.StreetCount,'S');
								Removemdinfo(stack_record_2);
								--i;
							}
							else
								// BaseLineMatch & stack_record_2.prim_dash_range = 0 & record_2.prim_dash_range = 1-> Remove At
													
								if(CAccuParser.m_rAccuAddrRecord.pRico_blq == true
							&& stack_record_2.prim_dash_range == 0 && record_2.prim_dash_range == 1)
							{
								// With pRico_blq set, a candidate with a dashed primary range
								// replaces a stored entry without one. The following rule drops a
								// plain candidate when the stored entry is dashed.
								m_RecordStack_2.RemoveAt(i, m_RecordStack_2.StreetCount,'S');
								Removemdinfo(stack_record_2);
								--i;
							}
							else
								// BaseLineMatch & stack_record_2.prim_dash_range = 1 & record_2.prim_dash_range = 0 -> return

								if(CAccuParser.m_rAccuAddrRecord.pRico_blq == true
							&& stack_record_2.prim_dash_range == 1 && record_2.prim_dash_range == 0)
							{
								return;
							}
							else 
								if(((stack_record_2.prim_dash_range == 0 && record_2.prim_dash_range == 1 && stack_record.nComponentMatch == 0)
								|| (stack_record_2.prim_alpha_range == 0 && (record_2.prim_alpha_range == 1 && stack_record.nComponentMatch == 0))))
								{
									// Outside the Puerto Rico rules, a candidate with a dashed or
									// alpha primary range replaces a stored entry that lacks it,
									// but only when stack_record.nComponentMatch is 0. The next
									// rule drops the candidate in the reverse case, whatever the
									// component match.
									m_RecordStack_2.RemoveAt(i, m_RecordStack_2.StreetCount,'S');
									Removemdinfo(stack_record_2);
									--i;
								}
							else
								if((stack_record_2.prim_dash_range == 1 && record_2.prim_dash_range == 0) || 
									(stack_record_2.prim_alpha_range == 1 && record_2.prim_alpha_range == 0))
								{
									return;
								}
							else
								// Primary Alpha matches with out "SUITE"
								if(stack_record_2.prim_alpha_range == 0 && (record_2.prim_alpha_range == 1 && record_2.nComponentMatch == 0))
								{
									m_RecordStack_2.RemoveAt(i, m_RecordStack_2.StreetCount,'S');
									Removemdinfo(stack_record_2);
									--i;
								}
								else
									// Primary Low match by Zero
														
									if(CytaLixCommon.CompareZeros(stack_record_2.prim_low,0,10) ==0 
									&& CytaLixCommon.CompareZeros(record_2.prim_low,0,10) !=0)
									{
										// CompareZeros on the 10-character prim_low decides the
										// next two rules. When it returns 0 for the stored entry
										// but not for the candidate, the stored entry is removed;
										// in the opposite case the candidate is dropped.
										m_RecordStack_2.RemoveAt(i, m_RecordStack_2.StreetCount,'S');
										Removemdinfo(stack_record_2);
										--i;
									}
									else
										// Primary Low match by Zero
								
											
										if(CytaLixCommon.CompareZeros(record_2.prim_low,0,10) ==0 
										&& CytaLixCommon.CompareZeros(stack_record_2.prim_low,0,10) !=0)
										{
											return;
										}
							
										else
										
											// Primary Alpha matches with out "SUITE"
										if((stack_record_2.prim_alpha_range == 1) && 
											(record_2.prim_alpha_range == 0))
										{
											return;
										}
										else
											// Prim Alpha match with "SUITE"
										
											if((stack_record_2.prim_alpha_range == 1 && stack_record_2.pri_range_match == 1) && 
											(record_2.prim_alpha_range == 1 && record_2.pri_range_match != 1))
										{
											// When both primary ranges are alpha, a stored entry
											// with pri_range_match 1 is kept over a candidate
											// without it.
											return;
										}

										else		// else for primary alpha match
										
											// Puerto Rico Urbanization check
												if(( CAccuParser.PuertoRico == true) 
											&& (stack_record_2.urbanization[0] != 0)
											&& (stack_record_2.urbanization[0] == record_2.urbanization[0])
											&& ( CytaLixCommon.CompareBytes(stack_record_2.str_name,0,record_2.str_name,0,28) == 0)
											&& ( CytaLixCommon.CompareBytes(stack_record_2.urbanization,0,record_2.urbanization,0,28) == 0)
											&& (CytaLixCommon.CompareBytes( stack_record_2.addon_low, 0, record_2.addon_low,0,4) == 0
													&& CytaLixCommon.CompareBytes( Encoding.ASCII.GetBytes(stack_record_2.sec_low, 0, 8), 0, 
																					Encoding.ASCII.GetBytes(record_2.sec_low, 0, 8),0, 8) == 0
														&& CytaLixCommon.CompareBytes( Encoding.ASCII.GetBytes(stack_record_2.prim_low, 0, 10), 0, 
																					Encoding.ASCII.GetBytes(record_2.prim_low, 0, 10),0, 10) == 0)
												)
											{
											
											// Puerto Rico: the same non-empty urbanization, the
											// same 28-byte street name and urbanization, and the
											// addon_low, sec_low and prim_low used by the
											// duplicate test make the candidate a repeat. It is
											// dropped even though its directionals or suffix
											// differ.
											return;

											}
										else		// Urbanization already exist in Record
													// Urb_weight = 100 & Addr_weight = 85 & Hnc_Addr weight = 100 & Hnc_Urb == -5
											if( (CAccuParser.PuertoRico == true) 
											&& (stack_record_2.nAddrWeight == Weight1_Perfect) 
											&& ((stack_record_2.nUrbWeight == -5) || (stack_record_2.nUrbWeight == -10))
											&& (record_2.nAddrWeight == Weight1_Perfect && record_2.nUrbWeight == -5) 
											&& !string.IsNullOrEmpty(AddrMem.AddrMem.recData.sUrb)
											)
											{
												// urb name not match
												if(CytaLixCommon.CompareBytes(stack_record_2.urbanization,0, record_2.urbanization,0, 28) != 0)
												{
													// Puerto Rico rule that applies when both address
													// weights are perfect, the stored urbanization
													// weight is -5 or -10, the candidate's is -5, and an
													// input urbanization exists. If the urbanization
													// names differ, the stored entry is removed and
													// appended again at the end of the bucket. With
													// inUrbanValid 1, both that entry and the candidate
													// get urbanization weight -10.
													m_RecordStack_2.RemoveAt(i, m_RecordStack_2.StreetCount,'S');
													if(AccuCityStateParse.AccuCityStateParse.inUrbanValid == 1)
														stack_record_2.nUrbWeight = -10;

													if( m_RecordStack_2.StreetCount < 255)
                                                    {
                                                        m_RecordStack_2.Street[m_RecordStack_2.StreetCount++].Add(stack_record_2);
                                                    }
													else
                                                    {
                                                        j = Updatemdinfo(record_2);

                                                    }

													if(AccuCityStateParse.AccuCityStateParse.inUrbanValid == 1)
														record_2.nUrbWeight = -10;
													// This break leaves the while loop, not the switch,
													// so the candidate is still stored after the moved
													// entry.
													break;
												}
											}
											else
												// CheckAddress_component( Prim Low) match
							
												if(CheckAddressComponents(stack_record_2) == CheckAddressComponents(record_2)
													&& CytaLixCommon.CompareBytes(stack_record_2.str_name,0,record_2.str_name,0,28)== 0
													&& CytaLixCommon.CompareBytes(stack_record_2.zip_code,0,record_2.zip_code,0,5)== 0)
											{
												// When CheckAddressComponents gives the same result
												// for both records and the 28-byte street name and
												// 5-byte zip match, lowerPlus4 is set to 1 and both
												// records stay.
												CAccuParser.m_rAccuAddrRecord.lowerPlus4 = 1;
												
											}
						i = (short)(i+1);
					}

					// Same suite rule as in the firm branch; every street candidate that reaches
					// this point is stored.
					if( ((m_RecordDataWork.sSecondaryLow.Length > 0) 
						|| (m_RecordDataWork.sSecondaryHigh.Length > 0) )
						&& (string.Compare(m_RecordDataWork.sSecondaryLow,m_RecordDataWork.sUnit ,true)!= 0) )
						if( CAccuParser.m_rAccuAddrRecord.searchingSuiteLink == true)
						{
							record_2.suite_status[0] = (sbyte)'Y';
							record_2.suite_returnCode[0] = (sbyte)'A';
							record_2.suite_returnCode[1] = (sbyte)' ';
						}
					record_2.DPVAA = '1';

					if( m_RecordStack_2.StreetCount < 255)
                    {
                        m_RecordStack_2.Street[m_RecordStack_2.StreetCount++].Add(record_2);
                    }
					else
                    {
                        j = Updatemdinfo(record_2);

                    }
					j = Updatemdinfo(record_2);

                    break;
					#endregion
				case 'H' : // highrise
					while( i < m_RecordStack_2.HighriseCount)
					{
						m_RecordStack_2.Highrise[(int) i].CopyTo( ref stack_record_2);
						// Highrise duplicates use the firm test without firm weight: the same
						// addon_low, sec_low and prim_low, and a stored address weight not below
						// the candidate's.
						if( CytaLixCommon.CompareBytes( stack_record_2.addon_low, 0, record_2.addon_low,0,4) == 0
							&& CytaLixCommon.CompareBytes( Encoding.ASCII.GetBytes(stack_record_2.sec_low, 0, 8), 0,  
								Encoding.ASCII.GetBytes(record_2.sec_low, 0, 8),0, 8) == 0
							&& CytaLixCommon.CompareBytes( Encoding.ASCII.GetBytes(stack_record_2.prim_low, 0, 10), 0,  
								Encoding.ASCII.GetBytes(record_2.prim_low, 0, 10),0, 10) == 0
							&& stack_record_2.nAddrWeight >= record_2.nAddrWeight)
						{
							if( (CAccuParser.m_rAccuAddrRecord.dupnum[0] != ' '  &&  
								CAccuParser.m_rAccuAddrRecord.dupnum[0] != 0) || 
								CAccuParser.m_rAccuAddrRecord.suiteLink)
							{
								if ( CAccuParser.m_rAccuAddrRecord.suiteLink == true)
								{
									m_RecordStack_2.RemoveAt(i, m_RecordStack_2.HighriseCount, 'H');
									Removemdinfo(stack_record_2);
								}
							
								i = (short)(i+1);
								continue;
							}
							else
							{

								// Without dupnum or suite linking, a found suite record replaces
								// the first duplicate unless that entry already carries suite
								// return code 'A'. Every other duplicate ends the call and drops
								// the candidate.
								if( CAccuParser.m_rAccuAddrRecord.suiteRecordFound == true && 
									stack_record_2.suite_returnCode[0] != (sbyte)'A')
								{
									m_RecordStack_2.RemoveAt(i, m_RecordStack_2.HighriseCount, 'H');
									Removemdinfo(stack_record_2);
									break;
								}
								else
									return;
							}
							
						}

						i = (short)(i+1);
					}


					// A candidate goes to the Highrise bucket when the input has a secondary
					// value, or a unit equal (case-sensitive) to recData.sUnit. Anything else is
					// handled as a highrise default and goes to HightDflt.
					if( (m_RecordDataWork.sSecondaryLow.Length > 0) 
						|| (m_RecordDataWork.sSecondaryHigh.Length > 0) 
						|| ((m_RecordDataWork.sUnit.Length > 0) && (string.Compare(m_RecordDataWork.sUnit, AddrMem.AddrMem.recData.sUnit) == 0)))
					{

						if( CAccuParser.m_rAccuAddrRecord.searchingSuiteLink == true)
						{
							record_2.suite_status[0] = (sbyte)'Y';
							record_2.suite_returnCode[0] = (sbyte)'A';
							record_2.suite_returnCode[1] = (sbyte)' ';
						}
						record_2.DPVAA = '1';
						if( m_RecordStack_2.HighriseCount < 255)
                        {
                            m_RecordStack_2.Highrise[m_RecordStack_2.HighriseCount++].Add(record_2);
                        }
						else
                        {
                            j = Updatemdinfo(record_2);

                        }
						j = Updatemdinfo(record_2);

                    }
					else
					{
						// A candidate with an empty unit (first byte 0 or a space) saves its
						// addon_low as the default Plus4 and sets highRise_default. That flag is
						// reset to 0 at the start of every call, so it reflects the latest call
						// only. Both are set before the scan below, even if the candidate is then
						// dropped.
						if( record_2.unit[0] == 0  || record_2.unit[0] == 32)
						{
							Array.Copy(record_2.addon_low, 0, DataLayout.DataLayout.AddressInfo.highRise_default_Plus4, 0, 4);

							DataLayout.DataLayout.AddressInfo.highRise_default = 1;
						}

						j = 0;
						while(j < m_RecordStack_2.HightDfltCount)
						{
							m_RecordStack_2.HightDflt[(int) j].CopyTo(ref stack_record_2);
							// Default entries match when addon_low, addon_high and the 5-byte zip
							// are all equal. A candidate with a higher address weight removes the
							// stored entry and the scan goes on. Otherwise the call ends before
							// any DPV flag is set.
							if( CytaLixCommon.CompareBytes( stack_record_2.addon_low, 0, 
																 record_2.addon_low, 0, 4) == 0
								&& CytaLixCommon.CompareBytes( stack_record_2.addon_high, 0,
																record_2.addon_high, 0, 4) == 0
								&& CytaLixCommon.CompareBytes( stack_record_2.zip_code, 0, 
																record_2.zip_code, 0, 5) == 0)
							{
								if (record_2.nAddrWeight > stack_record_2.nAddrWeight)
								{
									m_RecordStack_2.RemoveAt(j,m_RecordStack_2.HightDfltCount, 'D');
									Removemdinfo(stack_record_2);
									j = (short)(j+1);
									continue;
								}

								return;
							}

							j = (short)(j+1);
						}
					
						// With no secondary range match and an empty unit, DPVN1 and return code
						// 'D' are set, unless CheckDesc(punit, 1) is true. Any other candidate
						// gets DPVCC and return code 'S'.
						if( record_2.sec_range_match == 0 && (record_2.unit[0] == 32 || record_2.unit[0] == 0))
						{

							if( !CytaLixCommon.CheckDesc( CAccuParser.m_rAccuAddrRecord.punit,1))
							{
							record_2.DPVN1 = '1';
							record_2.DPVRet = (byte)'D';
							}
						}
						else

						{
							record_2.DPVCC = '1';
							record_2.DPVRet = (byte)'S';
						}
   
						// Here the suite status needs recData.sSecondaryLow to equal the working
						// unit, ignoring case, and a suite-link search to be running.
						if( AddrMem.AddrMem.recData.sSecondaryLow != "")
						{
							if( string.Compare(AddrMem.AddrMem.recData.sSecondaryLow,m_RecordDataWork.sUnit,true) == 0)
							{
								if( CAccuParser.m_rAccuAddrRecord.searchingSuiteLink == true)
								{
									record_2.suite_status[0] = (sbyte)'Y';
									record_2.suite_returnCode[0] = (sbyte)'A';
									record_2.suite_returnCode[1] = (sbyte)' ';
								}
							}
						}

						record_2.DPVAA = '1';

           
						// The default candidate is kept in HightDflt, separate from the Highrise
						// bucket, under the same 255-entry limit.
						if( m_RecordStack_2.HightDfltCount < 255)
                        {
                            m_RecordStack_2.HightDflt[m_RecordStack_2.HightDfltCount++].Add(record_2);
                        }
						else
                        {
                            j = Updatemdinfo(record_2);

                        }
						j = Updatemdinfo(record_2);

                    }
					break;

				case 'R' : // rural route
					while( i < m_RecordStack_2.RouteCount)
					{
						m_RecordStack_2.Route[(int) i].CopyTo( ref stack_record_2);
						// Rural route duplicates also need equal last-line weight; a duplicate
						// ends the call unless suite linking replaces it with the new record.
						if( CytaLixCommon.CompareBytes( stack_record_2.addon_low, 0, record_2.addon_low,0,4) == 0
							&& CytaLixCommon.CompareBytes( Encoding.ASCII.GetBytes(stack_record_2.sec_low, 0, 8), 0,  
								Encoding.ASCII.GetBytes(record_2.sec_low, 0, 8),0, 8) == 0
							&& CytaLixCommon.CompareBytes( Encoding.ASCII.GetBytes(stack_record_2.prim_low, 0, 10), 0,  
								Encoding.ASCII.GetBytes(record_2.prim_low, 0, 10),0, 10) == 0
							&& stack_record_2.nLastLineWeight == record_2.nLastLineWeight
							&& stack_record_2.nAddrWeight >= record_2.nAddrWeight)
						{
							if( (CAccuParser.m_rAccuAddrRecord.dupnum[0] != ' '  &&  
								CAccuParser.m_rAccuAddrRecord.dupnum[0] != 0) || 
								CAccuParser.m_rAccuAddrRecord.suiteLink)
							{
								if ( CAccuParser.m_rAccuAddrRecord.suiteLink == true)
								{
									m_RecordStack_2.RemoveAt(i, m_RecordStack_2.RouteCount, 'R');
									Removemdinfo(stack_record_2);
									// No change to i after this removal, so the entry shifted into
									// slot i is compared next.
									continue;
								}
                            }
							return;

						}
						else
						{
							// Primary Low match by Zero

							if( CytaLixCommon.CompareZeros(stack_record_2.prim_low,0,10) == 0 
								&& CytaLixCommon.CompareZeros(record_2.prim_low,0,10) != 0)
							{
								// For entries that are not duplicates, the prim_low zero test
								// works as in the street branch. CompareZeros returning 0 for the
								// stored entry alone removes it; returning 0 for the candidate
								// alone drops the candidate.
								m_RecordStack_2.RemoveAt(i, m_RecordStack_2.RouteCount,'R');
								Removemdinfo(stack_record_2);
								--i;
							}
							else
								// Primary Low match by Zero
								
							
								if( CytaLixCommon.CompareZeros(record_2.prim_low,0,10) == 0 
									&& CytaLixCommon.CompareZeros(stack_record_2.prim_low,0,10) != 0)
							{
								return;
							}
							else 
								// during Prim_Low match, Prim_High match, zip_code match only first three digits
							
				
								if( CytaLixCommon.CompareChars(stack_record_2.prim_low,0,record_2.prim_low,0,10) == 0
								&& CytaLixCommon.CompareChars(stack_record_2.prim_high,0,record_2.prim_high,0,10) == 0
								&& CytaLixCommon.CompareBytes( stack_record_2.zip_code, 0, record_2.zip_code, 0,3) == 0)
							{
								// Equal prim_low and prim_high characters plus the same first 3
								// bytes of zip_code make the candidate replace the stored entry,
								// even when addon_low or sec_low differ.
								m_RecordStack_2.RemoveAt(i, m_RecordStack_2.RouteCount,'R');
								Removemdinfo(stack_record_2);
								--i;
							}
							else
								if((stack_record_2.prim_dash_range == 0 && record_2.prim_dash_range == 1 && AddrMem.AddrMem.inDataInfo.custPrimaryAddrHasDash == 1)
								|| (stack_record_2.prim_alpha_range == 0 && (record_2.prim_alpha_range == 1 && record_2.nComponentMatch == 0)))					
							{
								// A dashed primary range replaces a plain one only when the input
								// primary address had a dash (custPrimaryAddrHasDash 1). An alpha
								// range replaces a non-alpha one when record_2.nComponentMatch is
								// 0.
								m_RecordStack_2.RemoveAt(i, m_RecordStack_2.RouteCount,'R');
								Removemdinfo(stack_record_2);
								--i;
							}
							else 
								if((stack_record_2.prim_dash_range == 1 && record_2.prim_dash_range == 0)
								|| (stack_record_2.prim_alpha_range == 1 && record_2.prim_alpha_range == 0))
							{
								// The reverse of the rules above: a stored dashed or alpha range
								// keeps its place and the candidate is dropped.
								return;
							}
						}

					
						i = (short)(i+1);
					}

						// A candidate whose prim_low gets 0 from CompareZeros also gets DPVP1;
						// DPVAA is set for every stored route.
						if( CytaLixCommon.CompareZeros(record_2.prim_low,0,10) == 0)
						{
							record_2.DPVAA = '1';
							record_2.DPVP1 = '1';
						}
					record_2.DPVAA = '1';

					if( m_RecordStack_2.RouteCount < 255)
                    {
                        m_RecordStack_2.Route[m_RecordStack_2.RouteCount++].Add(record_2);
                    }
					else
                    {
                        j = Updatemdinfo(record_2);

                    }
					j = Updatemdinfo(record_2);

                    break;

				case 'P' : // pobox
                    while (i < m_RecordStack_2.POBoxCount)
                    {
                        m_RecordStack_2.POBox[(int)i].CopyTo(ref stack_record_2);
                        // PO box duplicates need either addon_low or addon_high equal, plus equal
                        // prim_low and prim_high characters and the same 5-byte zip.
                        if ((CytaLixCommon.CompareBytes(stack_record_2.addon_low, 0, record_2.addon_low, 0, 4) == 0
                            || CytaLixCommon.CompareBytes(stack_record_2.addon_high, 0, record_2.addon_high, 0, 4) == 0)
                            && CytaLixCommon.CompareChars(stack_record_2.prim_low, 0, record_2.prim_low, 0, 10) == 0
                            && CytaLixCommon.CompareChars(stack_record_2.prim_high, 0, record_2.prim_high, 0, 10) == 0
                            && CytaLixCommon.CompareBytes(stack_record_2.zip_code, 0, record_2.zip_code, 0, 5) == 0)
                        {
                            // Unlike the other branches, dupnum alone does not keep both records
                            // here. Only suiteLink replaces the stored entry and continues the
                            // scan; every other duplicate ends the call.
                            if ((CAccuParser.m_rAccuAddrRecord.dupnum[0] != ' ' &&
                                CAccuParser.m_rAccuAddrRecord.dupnum[0] != 0) ||
                                CAccuParser.m_rAccuAddrRecord.suiteLink)
                            {
                                if (CAccuParser.m_rAccuAddrRecord.suiteLink == true)
                                {
                                    m_RecordStack_2.RemoveAt(i, m_RecordStack_2.POBoxCount, 'P');
                                    Removemdinfo(stack_record_2);
                                }
                                else
                                    return;
                                i = (short)(i + 1);
                                continue;
                            }
                            else
                                return;

                        }
                        else if (stack_record_2.nLastLineWeight < Weight1_Perfect
                            && record_2.nLastLineWeight == Weight1_Perfect && AddrMem.AddrMem.recData.sLLMId == 3)
                        {
                            // The last-line rules apply only when recData.sLLMId is 3: a perfect
                            // last-line weight beats a lower one, and a weight of 60 or more beats
                            // 20. Example: stored 20 and candidate 60 removes the stored entry;
                            // stored 60 and candidate 20 drops the candidate.
                            m_RecordStack_2.RemoveAt(i, m_RecordStack_2.POBoxCount, 'P');
                            Removemdinfo(stack_record_2);
                            --i;
                        }
                        else if (stack_record_2.nLastLineWeight == 20 && (record_2.nLastLineWeight >= 60 && AddrMem.AddrMem.recData.sLLMId == 3))
                        {
                            m_RecordStack_2.RemoveAt(i, m_RecordStack_2.POBoxCount, 'P');
                            Removemdinfo(stack_record_2);
                            --i;
                        }
                        else if (stack_record_2.nLastLineWeight >= 60 && (record_2.nLastLineWeight == 20 && AddrMem.AddrMem.recData.sLLMId == 3))
                        {
                            return;
                        }
                        else if ((stack_record_2.prim_dash_range == 0 && record_2.prim_dash_range == 1) ||
                            (stack_record_2.prim_alpha_range == 0 && record_2.prim_alpha_range == 1))
                        {
                            // Dashed or alpha primary ranges beat plain ones, as in the other
                            // branches, but here with no component-match condition.
                            m_RecordStack_2.RemoveAt(i, m_RecordStack_2.POBoxCount, 'P');
                            Removemdinfo(stack_record_2);
                            --i;
                        }
                        else if ((stack_record_2.prim_dash_range == 1 && record_2.prim_dash_range == 0) ||
                            (stack_record_2.prim_alpha_range == 1 && record_2.prim_alpha_range == 0))
                        {
                            return;
                        }
                        else if (stack_record_2.base_alt_code[0] == 65 && record_2.base_alt_code[0] == 32)
                        {
                            // A stored entry whose first base_alt_code byte is 65 gives way to a
                            // candidate whose byte is 32.
                            m_RecordStack_2.RemoveAt(i, m_RecordStack_2.POBoxCount, 'P');
                            Removemdinfo(stack_record_2);
                            --i;
                        }
                        else if (((stack_record_2.nLastLineWeight == Weight1_Perfect
                            && record_2.nLastLineWeight < Weight1_Perfect)
                            && (AddrMem.AddrMem.recData.sLLMId == 3)))
                            return;

                        i = (short)(i + 1);
                    }

					// Every PO box candidate that passes the scan is stored with DPVAA set.
					record_2.DPVAA = '1';

					if( m_RecordStack_2.POBoxCount < 255)
                    {
                        m_RecordStack_2.POBox[m_RecordStack_2.POBoxCount++].Add(record_2);
                    }
					else
                    {
                        j = Updatemdinfo(record_2);

                    }
					j = Updatemdinfo(record_2);

                    break;

				case 'G' : // general delivery
					while( i < m_RecordStack_2.GenDelCount)
					{
						m_RecordStack_2.GenDel[(int) i].CopyTo( ref stack_record_2);
						// General delivery entries match on addon_low and the 5-byte zip alone.
						// With dupnum or suite linking they stay side by side, except that
						// suiteLink removes the stored one; otherwise the candidate is dropped.
						if( CytaLixCommon.CompareBytes( stack_record_2.addon_low, 0, record_2.addon_low,0,4) == 0
							&& CytaLixCommon.CompareBytes( stack_record_2.zip_code, 0, record_2.zip_code,0, 5) == 0)
						{
							if( (CAccuParser.m_rAccuAddrRecord.dupnum[0] != ' '  &&  
								CAccuParser.m_rAccuAddrRecord.dupnum[0] != 0) || 
								CAccuParser.m_rAccuAddrRecord.suiteLink)
							{
								if ( CAccuParser.m_rAccuAddrRecord.suiteLink == true)
								{
									m_RecordStack_2.RemoveAt(i,m_RecordStack_2.GenDelCount, 'G');
									Removemdinfo(stack_record_2);
								}
									i = (short)(i+1);
									continue;
							}
							else
								return;
						}
						
						i = (short)(i+1);
					}

					record_2.DPVAA = '1';

					if( m_RecordStack_2.GenDelCount < 255)
                    {
                        m_RecordStack_2.GenDel[m_RecordStack_2.GenDelCount++].Add(record_2);
                    }
					else
                    {
                        j = Updatemdinfo(record_2);

                    }
					j = Updatemdinfo(record_2);

                    break;

				// Quick response records are not stored, and no Updatemdinfo call is made for
				// them.
				case 'Q' : // quick response
					break;

			}
		}

		#endregion
	}
}
