/*
 * Ranks two candidate match records by their Matcher.Weights and returns 1 when the first is
 * preferred, -1 when the second is, 0 when neither is, and -3 or -4 as separate negative outcomes.
 * Both comparators walk a fixed cascade: last-line, address and urbanization weights first, then
 * firm weight and secondary-range match, unique-ZIP and DPV flags, unit weight, the tie-breaker
 * count and finally the CheckComp class of each record. They also read static state from the
 * city/state parser, CAccuParser.m_rAccuAddrRecord, AddrMem and the matcher's record stack, so
 * that state must describe the current input before either method is called. The high-rise
 * comparator takes its arguments by ref and can change the caller's sec_range_match and nUnitWeigh
 * values.
 */
using records;
using log4net;
using System;
using AddrCode.Matcher;
using AddrCode.DataLayout;
using AddrCode.Parser;
using AddrCode.Matching;
using Newtonsoft.Json;

namespace AddrCode.Matching.AccuMatchingRule
{
	public static partial class AccuMatchingRule
    {
		/// <summary>
		/// Takes the weights by value, so nothing it reads is changed for the caller. Each branch
		/// returns as soon as it decides. The order of the checks is therefore the priority order,
		/// and moving a branch changes which rule wins.
		/// </summary>
		public static Int32 CompareFirmWithStreet(Matcher.Weights Weight1, Matcher.Weights Weight2, Int32 type)
		{
			// Last-line weight decides first in both directions. Address weight is not symmetric:
			// a lower Weight1 address weight only loses when it is under 60. For example, 70
			// against 90 falls through to the urbanization check.
			if(Weight1.nLastLineWeight > Weight2.nLastLineWeight)
				return 1;
			else if(Weight1.nLastLineWeight < Weight2.nLastLineWeight)
				return -1;
			else if(Weight1.altBaseRecord == Convert.ToByte('A') && Weight1.AllPrimaryZero == 1)
				return -1;
			else if(Weight1.nAddrWeight > Weight2.nAddrWeight )
				return 1;
			else if(Weight1.nAddrWeight < Weight2.nAddrWeight && Weight1.nAddrWeight < 60)
				return -1;
			else if(Weight1.nUrbWeight > Weight2.nUrbWeight )
				return 1;
			else if(Weight1.nUrbWeight < Weight2.nUrbWeight )
				return -1;
			else if(Weight1.nPreDirWeight < 0 && Weight2.nPreDirWeight < 0 && Weight1.nPreDirWeight != Weight2.nPreDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
			{
				// This branch is reached when both predirectionals score negative but differently
				// and the address weights are equal. Weight1 can still win here only with a higher
				// firm weight of at least 60 and a component match count of 0 or 1. Any other case
				// gets -4 rather than -1.
				if(Weight1.nFirmWeight > Weight2.nFirmWeight && (Weight1.nComponentMatch <= 1 && Weight1.nFirmWeight >= 60))
					return 1;
				return -4;
			}
			else if(Weight1.nPostDirWeight < 0 && Weight2.nPostDirWeight < 0 && Weight1.nPostDirWeight != Weight2.nPostDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
			{
				if(Weight1.nFirmWeight > Weight2.nFirmWeight && (Weight1.nComponentMatch <= 1 && Weight1.nFirmWeight >= 60))
					return 1;
				return -4;
			}
			else if(Weight1.nSuffixWeight < 0 && Weight2.nSuffixWeight < 0 && Weight1.nSuffixWeight != Weight2.nSuffixWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
			{
				if(Weight1.nFirmWeight > Weight2.nFirmWeight && Weight1.nComponentMatch <= 1 && Weight1.nFirmWeight >= 60)
					return 1;
				return -4;
			}
			else
			{
				// Weight1 is favoured when its firm weight is positive and at least Weight2's and
				// its secondary match pairs well: 1 against 0, 1 or 2, or 2 against 0. It only
				// returns here if the record-type test for the given type also passes. Otherwise
				// control drops into the later checks.
				if(Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight > 0 && ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight2.sec_range_match == 2 )) || (Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0 )))
				{
					if (type == 1)
					{ // Street copy
						if (Weight1.recType == 'F' && Weight2.recType != 'H')
						{
							return 1;
						}
					}
					else if (type == 2)
					{ // Comparison copy
						if(CheckComp(Weight1) == CheckComp(Weight2))
						{
							return 1;
						}
					}
				}
				// A first byte of inZip4 other than zero means a ZIP+4 came with the input. In
				// that case any Weight1 with inzp4 set to 1 wins, without looking at Weight2.
				if (AccuCityStateParse.AccuCityStateParse.inZip4[0] != 0)
				{
					if (Weight1.inzp4 == 1)
						return 1;
				}
				// These rules apply only when both candidates carry a unique-ZIP flag 'U'. They
				// mix record type 'F' or 'S', zero firm weight and the parser's unique-ZIP flag. A
				// 'F' record with zero firm weight and no secondary match loses.
				if (Weight1.Unique_Zipcode == 'U' && Weight2.Unique_Zipcode == 'U')
				{
					if(Weight1.recType == 'F' && Weight2.recType == 'F' && (Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0))
						return 1;
					else if (Weight1.recType == 'F' && (Weight1.sec_range_match != 0 && Weight1.nFirmWeight == 0))
						return 1;
					else if (AddrMem.AddrMem.recData.sLLMId == 1 && AccuCityStateParse.AccuCityStateParse.inUniqueZipCode == 'U' && Weight1.pri_range_match == 1 && Weight2.pri_range_match == 1 && Weight1.Unique_Zipcode == 'U')
						return 1;
					else if (Weight1.recType == 'F' && Weight1.nFirmWeight == 0)
						return -1;
					else if (Weight1.recType == 'S' && Weight2.recType == 'F' && Weight2.nFirmWeight == 0)
						return 1;
				}
				// 60 is the firm-weight threshold used throughout: a higher firm weight only wins
				// outright when it reaches 60.
				if (Weight1.nFirmWeight > Weight2.nFirmWeight && Weight1.nFirmWeight >= 60)
				{
					return 1;
				}
				else if (Weight1.nFirmWeight < Weight2.nFirmWeight && Weight1.nFirmWeight < 60 && ((Weight2.sec_range_match == 1 && (Weight1.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight1.sec_range_match == 2 )) || (Weight2.sec_range_match == 2 && Weight1.sec_range_match == 0 )))
				{
					return -1;
				}
				else if (Weight1.nFirmWeight < Weight2.nFirmWeight && (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0)) // bug 7141
				{
					return -1;
				}
				else if (Weight1.nFirmWeight == Weight2.nFirmWeight && Weight1.nFirmWeight > 0 && Weight1.sec_range_match > Weight2.sec_range_match) // Bug :10058
				{
					return 1;
				}
				else if (Weight1.nFirmWeight == Weight2.nFirmWeight && Weight1.nFirmWeight > 0 && Weight2.sec_range_match > Weight1.sec_range_match) // Bug :10058
				{
					return -1;
				}
				else if (Weight1.nFirmWeight == Weight1_Perfect && Weight2.nFirmWeight == Weight1_Perfect && Weight1.altBaseRecord != Convert.ToByte('A') && Weight1.AllPrimaryZero != 1)
				{
					return 1;
				}
				else if (Weight1.nFirmWeight == Weight1_Perfect && Weight2.nFirmWeight == 0)
				{
					return 1;
				}
				else if (Weight1.nFirmWeight == 110 && Weight2.nFirmWeight == 110)
				{
					if (Weight1.AllPrimaryZero == 0 && Weight2.AllPrimaryZero == 1)
						return 1;
					else
						return -1;
				}
				else if (Weight1.nFirmWeight == Weight1_Perfect && Weight2.nFirmWeight == Weight1_Perfect)
				{
					// This is reached with both firm weights perfect only when the test above
					// failed. Weight1 still wins over an 'A' alternate. If it is an 'A' alternate
					// itself, it loses when CheckComp gives the same result for both records.
					if (Weight1.altBaseRecord != Convert.ToByte('A') && Weight2.altBaseRecord == Convert.ToByte('A'))
					{
						return 1;
					}
					if (Weight1.altBaseRecord == Convert.ToByte('A') && Weight2.altBaseRecord != Convert.ToByte('B') && CheckComp(Weight1) == CheckComp(Weight2))
					{
						return -1;
					}
				}

				// The unit weight breaks the tie when Weight1 has secondary code 1 or Weight2 has
				// code 2. For type 1, a lower Weight1 unit weight loses at once.
				if (Weight1.sec_range_match == 1 || Weight2.sec_range_match == 2)
				{
					if ( Weight1.nUnitWeigh < Weight2.nUnitWeigh)
					{
						if (type == 1)
						{
							return -1;
						}
						else
						{
							if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
							{
								return 1;
							}
						}
					}
					else if ( Weight1.nUnitWeigh > Weight2.nUnitWeigh && Weight1.nFirmWeight > 0)
					{
						return 1;
					}
				}

				// Applies when the input address line came from a unique ZIP+4. If both candidates
				// are non-unique and DPV 'Y', this block always returns: a smaller non-zero
				// pri_range_match wins. For example, 1 against 2 returns 1, and 2 against 0 also
				// returns 1.
				if (CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4)
				{
					if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'Y' && Weight2.Unique_Zipcode != 'U' && Weight2.DPV == 'Y')
					{
						if (Weight1.pri_range_match < Weight2.pri_range_match && Weight1.pri_range_match > 0)
						{
							return 1;
						}
						else if (Weight1.pri_range_match != 0 && Weight2.pri_range_match == 0)
						{
							return 1;
						}
						else if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
						{
							return 1;
						}
						else
						{
							return -1;
						}
					}

					// A first ZIP byte of space (32) or zero means no ZIP was entered. Then
					// whichever candidate is not unique-ZIP is preferred, checking Weight1 first.
					if (AccuCityStateParse.AccuCityStateParse.inZipCode[0] == 32 || AccuCityStateParse.AccuCityStateParse.inZipCode[0] == 0)
					{
						if (Weight1.Unique_Zipcode != 'U')
							return 1;
						if (Weight2.Unique_Zipcode != 'U')
							return -1;
					}
					else
					{
						if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'Y')
							return 1;
						if (Weight1.Unique_Zipcode == 'U' && Weight2.Unique_Zipcode != 'U' && Weight2.DPV == 'Y')
							return -1;
						if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'N' && Weight2.Unique_Zipcode == 'U' && Weight2.DPV == 'Y')
							return -3;
					}
				}
				// Fewer tie-breakers is better. For example, 2 against 3 returns 1.
				if (Weight1.nTieBreakers < Weight2.nTieBreakers)
					return 1;
				else if (Weight1.nTieBreakers > Weight2.nTieBreakers)
					return -1;
				else
				{
					// These remaining rules run only when the tie-breaker counts are equal.
					if (Weight1.pri_range_match < Weight2.pri_range_match)
					{
						if (Weight1.nFirmWeight >= 60 && CheckComp(Weight1) == CheckComp(Weight2))
							return 1;
					}
					// This uses the same secondary pairing as the firm test above. For type 1 it
					// wins outright. For other types it also needs Weight1.type 'F' with a
					// non-zero firm weight. Note that this reads the type field, not recType.
					if ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 2)) || (Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0))
					{
						if (type != 1)
						{
							if (Weight1.type == 'F' && Weight1.nFirmWeight != 0)
								return 1;
						}
						else
							return 1;
					}

					// When CheckComp agrees for both records and no inner rule decides, the result
					// is 0. When it differs, the record for which CheckComp is true wins.
					if (CheckComp(Weight1) == CheckComp(Weight2))
					{
						if (type != 1)
						{
							if (Weight1.type == 'F' && Weight1.nFirmWeight == 0)
								return -1;
							if (Weight1.type == 'F' && Weight1.nFirmWeight >= Weight2.nFirmWeight)
							{
								if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
									return 1;
								else if (Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight >= 60)
									return 1;
							}
							if (Weight1.type == 'F' && Weight2.type == 'S')
							{ /* give higher preference to street, if weight1 record type is firm and weight2 record type is street */
								if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
								{
									return 1;
								}
								if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0)
								{
									return -1;
								}
							}
							else if (Weight1.type < 'I' && Weight2.type < 'I')
							{
								if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
								{
									if (type != 1)
									{
										if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
										{
											return 1;
										}
										else
										{
											return -1;
										}
									}
									else
									{
										return -1;
									}
								}
								else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
								{
									return 1;
								}
							}
						}
						return 0;
					}
					else if (CheckComp(Weight1))
						return 1;
					else if (CheckComp(Weight2))
						return -1;
					else
						return 0;
				}
			}
		}

		/// <summary>
		/// Like CompareFirmWithStreet, but the arguments are ref. The secondary-code rewrite below
		/// and the nUnitWeigh change near the end are visible to the caller after it returns.
		/// </summary>
		public static Int32 CompareHighRiseWithHighRise(ref Matcher.Weights Weight1, ref Matcher.Weights Weight2, Int32 type)
		{

			// Remaps sec_range_match codes 1.2 and 1.5 against the other record's code before
			// anything is compared. Only one of these branches applies per call.
			if((Weight1.sec_range_match == 1.2 && Weight2.sec_range_match == 1.5))
				Weight1.sec_range_match = 1;
			else if((Weight1.sec_range_match == 1.5 && Weight2.sec_range_match == 1.2))
				Weight2.sec_range_match = 1;
			else if((Weight1.sec_range_match == 1.5 || Weight1.sec_range_match == 1.2) && Weight2.sec_range_match == 2)
				Weight1.sec_range_match = 1;
			else if((Weight2.sec_range_match == 1.5 || Weight2.sec_range_match == 1.2) && Weight1.sec_range_match == 2)
				Weight2.sec_range_match = 1;
			else if(Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 1.5 || Weight2.sec_range_match == 1.2))
				Weight2.sec_range_match = 2;
			else if(Weight2.sec_range_match == 1 && (Weight1.sec_range_match == 1.5 || Weight1.sec_range_match == 1.2))
				Weight1.sec_range_match = 2;


			// This is the same last-line, address and urbanization cascade as the firm comparator,
			// without the 'A' alternate check.
			if(Weight1.nLastLineWeight > Weight2.nLastLineWeight)
				return 1;
			else if(Weight1.nLastLineWeight < Weight2.nLastLineWeight)
				return -1;
			else if(Weight1.nAddrWeight > Weight2.nAddrWeight )
				return 1;
			else if(Weight1.nAddrWeight < Weight2.nAddrWeight && Weight1.nAddrWeight < 60)
				return -1;
			else if(Weight1.nUrbWeight > Weight2.nUrbWeight )
				return 1;
			else if(Weight1.nUrbWeight < Weight2.nUrbWeight )
				return -1;
			else
			{

				if (Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight > 0 && ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight2.sec_range_match == 2)) || (Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0)))
				{
					if (type == 1)
					{
						if (Weight1.recType == 'F' && Weight2.recType != 'H')
						{
							// Even after passing the firm test, a Weight1 with both a secondary
							// and an add-on range match of 1 returns -1.
							if (Weight1.sec_range_match == 1 && Weight1.addon_range_match == 1)
								return -1;

							return 1;
						}
					}
					else if (type == 2)
					{
						if (CheckComp(Weight1) == CheckComp(Weight2))
						{
							if (Weight1.sec_range_match == 1 && Weight1.addon_range_match == 1)
								return -1;
							return 1;
						}
					}
				}
				else
				{
					if (Weight1.nFirmWeight < Weight2.nFirmWeight && Weight1.nFirmWeight < 60 && ((Weight2.sec_range_match == 1 && (Weight1.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight1.sec_range_match == 2)) || (Weight2.sec_range_match == 2 && Weight1.sec_range_match == 0)))
						return -1;
					// Reached only when the firm test above failed. A set
					// sec_addr_notmatch_firmMatch makes Weight1 lose.
					if (Weight1.sec_addr_notmatch_firmMatch == 1)
						return -1;
				}

				// If both candidates are non-unique and DPV 'Y', this block always returns. It
				// adds two checks to the firm version: a record with a component match loses to
				// one without, and a secondary code above 2 loses to one at 2 or below.
				if (CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4)
				{
					if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'Y' && Weight2.Unique_Zipcode != 'U' && Weight2.DPV == 'Y')
					{
						if (Weight1.pri_range_match < Weight2.pri_range_match && Weight1.pri_range_match > 0)
						{
							return 1;
						}
						else if (Weight1.pri_range_match != 0 && Weight2.pri_range_match == 0)
						{
							return 1;
						}
						else if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.sec_range_match == 0 && Weight2.sec_range_match != 0)
						{ // Street is winner.
							return -1;
						}
						else if (Weight1.nComponentMatch > 0 && Weight2.nComponentMatch == 0)
						{
							return -1;
						}
						else if (Weight1.nComponentMatch == 0 && Weight2.nComponentMatch > 0)
						{
							return 1;
						}
						else if (Weight1.sec_range_match > 2 && Weight2.sec_range_match <= 2)
						{
							return -1;
						}
						else if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
						{
							return 1;
						}
						else
						{
							return -1;
						}

					}

					if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'Y')
						return 1;
					else if (Weight1.Unique_Zipcode == 'U' && Weight2.Unique_Zipcode != 'U' && Weight2.DPV == 'Y')
						return -1;

					else if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'N' && Weight2.Unique_Zipcode == 'U' && Weight2.DPV == 'Y')
						return -3;
				}
				// A secondary match beats none. For example, Weight1 at 1 against Weight2 at 0
				// returns 1, and Weight1 at 0 against Weight2 at 1 or 2 returns -1, whatever the
				// unit weights.
				if (Weight1.sec_range_match == 1 && Weight2.sec_range_match == 0 && Weight1.nUnitWeigh == Weight1_Perfect && Weight2.nUnitWeigh == Weight1_Perfect)
					return 1;
				else if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 1 && Weight1.nUnitWeigh == Weight1_Perfect && Weight2.nUnitWeigh == Weight1_Perfect)
					return -1;
				else if (Weight1.sec_range_match == 0 && (Weight2.sec_range_match == 1 || Weight2.sec_range_match == 2))
					return -1;
				else if ((Weight1.sec_range_match == 1 || Weight1.sec_range_match == 2) && Weight2.sec_range_match == 0)
					return 1;


				else
				{
					if(Weight1.sec_range_match != 0 && Weight2.sec_range_match != 0 && Weight1.nUnitWeigh == 0 && Weight2.nUnitWeigh == 0)
						if(Weight1.Plus4_0!=Weight2.Plus4_0 || Weight1.Plus4_1!=Weight2.Plus4_1 || Weight1.Plus4_2!=Weight2.Plus4_2 || Weight1.Plus4_3!=Weight2.Plus4_3)
						if(CAccuParser.m_rAccuAddrRecord.punit[0]!=' ' && CAccuParser.m_rAccuAddrRecord.punit[0]!=0 )
						{
							// The ranges come from the first two Highrise entries of
							// m_RecordStack_2, not from the Weight arguments. The stack must
							// therefore hold at least two entries.
							DataLayout.DataLayout.ACCU_ADDR_REC a,b;
							a = Matcher.Matcher.m_RecordStack_2.Highrise[0];
							b = Matcher.Matcher.m_RecordStack_2.Highrise[1];
							// Char arrays are NUL-padded: NULs become spaces and are then trimmed,
							// so "12B" followed by NULs becomes "12B".
							String p_num = new String(CAccuParser.m_rAccuAddrRecord.psnum).Replace('\0', ' ').Trim();
							String sec_low1 = new String(a.sec_low).Replace('\0', ' ').Trim();
							String sec_high1 = new String(a.sec_high).Replace('\0', ' ').Trim();

							String sec_low2 = new String(b.sec_low).Replace('\0', ' ').Trim();
							String sec_high2 = new String(b.sec_high).Replace('\0', ' ').Trim();
							bool b1 = AddressRange.testAddressRange(p_num, sec_low1, sec_high1);
							bool b2 = AddressRange.testAddressRange(p_num, sec_low2, sec_high2);
							// The input secondary number is tested against each record's sec_low
							// to sec_high range. If neither range holds it, the result is -3. If
							// only the first does, the result is 1. Otherwise the cascade
							// continues.
							if (!b1 && !b2)
							{
								return -3;
							}
							else if (b1 && !b2)
							{
								return 1;
							}
						}
					// Unit weight decides here. For types other than 1, a lower Weight1 unit
					// weight only loses when both have secondary matches and Weight2's unit weight
					// is perfect. With both unit weights perfect, the component match count and
					// whether the secondary code is exactly 1 settle the order.
					if (Weight1.sec_range_match == 1 || (Weight2.sec_range_match == 1 || Weight2.sec_range_match == 2))
					{
						if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
						{
							if (type != 1)
							{
								if (Weight1.sec_range_match > 0 && Weight2.sec_range_match > 0 && Weight2.nUnitWeigh == Weight1_Perfect)
								{
									return -1;
								}
							}
							else
							{
								return -1;
							}
						}
						else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
						{
							return 1;
						}
						else if (Weight1.nUnitWeigh == Weight1_Perfect && Weight2.nUnitWeigh == Weight1_Perfect && Weight1.nComponentMatch == Weight2.nComponentMatch && Weight1.sec_range_match != 1 && Weight2.sec_range_match == 1)
						{
							return -1;
						}
						else if (Weight1.nUnitWeigh == Weight1_Perfect && Weight2.nUnitWeigh == Weight1_Perfect && Weight1.nComponentMatch == Weight2.nComponentMatch && Weight1.sec_range_match == 1 && Weight2.sec_range_match != 1)
						{
							return 1;
						}
						else if (Weight1.nUnitWeigh == Weight1_Perfect && Weight2.nUnitWeigh == Weight1_Perfect && Weight1.nComponentMatch != 0 && Weight2.nComponentMatch == 0)
						{
							return -1;
						}
						else if (Weight1.nUnitWeigh == Weight1_Perfect && Weight2.nUnitWeigh == Weight1_Perfect && Weight1.nComponentMatch == 0 && Weight2.nComponentMatch != 0)
						{
							return 1;
						}
						else if (Weight1.nUnitWeigh == Weight1_Perfect && Weight2.nUnitWeigh == Weight1_Perfect && Weight1.nComponentMatch == 1 && Weight2.nComponentMatch > 1)
						{
							return 1;
						}
					}

					// If Weight1's primary or secondary number was changed, an exact primary range
					// match (1) wins over a non-exact one. A secondary match then wins over none.
					if (Weight1.primaryNumberChanged == 1 || Weight1.secondaryNumberChanged == 1)
                    {
						if (Weight1.pri_range_match == 1 && Weight2.pri_range_match != 1)
							return 1;
						if (Weight2.pri_range_match == 1 && Weight1.pri_range_match != 1)
							return -1;
						if (Weight1.sec_range_match > 0 && Weight2.sec_range_match == 0)
							return 1;

                    }

					// With both secondary codes positive, code 3 loses to any lower code, and code
					// 1 beats 2 and 3.
					if (Weight1.sec_range_match > 0 && Weight2.sec_range_match > 0)
					{

						// Weight1 at code 1 against Weight2 at code 2 gives -3 when a unit was
						// entered, both unit weights are zero and the UnitByte values differ.
						if (CAccuParser.m_rAccuAddrRecord.punit[0] != ' ' && CAccuParser.m_rAccuAddrRecord.punit[0] != 0 && Weight1.nUnitWeigh == 0 && Weight2.nUnitWeigh == 0 && Weight1.UnitByte != Weight2.UnitByte && (Weight1.sec_range_match == 1 && Weight2.sec_range_match == 2))
						{ // Case 2120
							return -3;
						}
						else if (Weight1.sec_range_match == 3 && Weight2.sec_range_match < 3)
							return -1;
						else if (Weight1.sec_range_match < 3 && Weight2.sec_range_match == 3)
							return 1;
						else if (Weight1.sec_range_match == 1 && Weight2.sec_range_match == 2)
							return 1;
						else if (Weight1.sec_range_match == 2 && Weight2.sec_range_match == 1)
							return -1;
						else if (Weight1.sec_range_match == 1 && Weight2.sec_range_match == 3)
							return 1;
					}
					// The tie-breaker rule matches the firm comparator. The primary-range check
					// below needs no firm weight of 60.
					if (Weight1.nTieBreakers < Weight2.nTieBreakers)
						return 1;
					else if (Weight1.nTieBreakers > Weight2.nTieBreakers)
						return -1;
					else
					{
						if (Weight1.pri_range_match < Weight2.pri_range_match)
						{
							if (CheckComp(Weight1) == CheckComp(Weight2))
								return 1;
						}
						if ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 2)) || (Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0))
						{
							if (type != 1)
							{
								if (Weight1.type == 'F' && Weight1.nFirmWeight != 0)
									return 1;
							}
							else
								return 1;
						}

						if (CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4)
						{
							if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'Y' && Weight2.Unique_Zipcode != 'U' && Weight2.DPV == 'Y')
							{
								if (Weight1.pri_range_match < Weight2.pri_range_match && Weight1.pri_range_match > 0)
								{
									return 1;
								}
								else if (Weight1.pri_range_match != 0 && Weight2.pri_range_match == 0)
								{
									return 1;
								}
								else if (Weight1.nComponentMatch > 0 && Weight2.nComponentMatch == 0)
								{
									return -1;
								}
								else if (Weight1.nComponentMatch == 0 && Weight2.nComponentMatch > 0)
								{
									return 1;
								}
								else if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
								{
									return 1;
								}
								else
								{
									return -1;
								}

							}

							if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'Y')
								return 1;
							else if (Weight1.Unique_Zipcode == 'U' && Weight2.Unique_Zipcode != 'U' && Weight2.DPV == 'Y')
								return -1;

							else if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'N' && Weight2.Unique_Zipcode == 'U' && Weight2.DPV == 'Y')
								return -3;
						}

						// Unlike the firm comparator, a Weight1 of type 'F' with zero firm weight
						// gives 0 here, not -1.
						if (CheckComp(Weight1) == CheckComp(Weight2))
						{ // Both are street or firm
							if (type != 1)
							{
								if (Weight1.type == 'F' && Weight1.nFirmWeight == 0)
									return 0;
								if (Weight1.type == 'F' && Weight1.nFirmWeight >= Weight2.nFirmWeight)
								{
									if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
										return 1;
									else if (Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight >= 60)
										return 1;
								}
								// A record whose type sorts before 'I' beats an 'S' record when
								// its unit weight is at least as high.
								if (Weight1.type < 'I' && Weight2.type == 'S')
								{
									if (Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
									{
										return 1;
									}
								}
								else if (Weight1.type < 'I' && Weight2.type < 'I')
								{
									if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
									{
										if (type != 1)
										{
											if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
											{
												return 1;
											}
											else
											{
												return -1;
											}
										}
										else
										{
											return -1;
										}
									}
									else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
									{
										return 1;
									}
								}
							}
							// When both unit weights are zero, Weight2.nUnitWeigh is set to -5
							// through the ref parameter before 0 is returned, so the caller's copy
							// changes.
							if (Weight1.nUnitWeigh == 0 && Weight2.nUnitWeigh == 0)
								Weight2.nUnitWeigh = -5;
							return 0;
						}
						else if (CheckComp(Weight1))
							return 1;
						else if (CheckComp(Weight2))
							return -1;
						else
							return 0;
					}
				}
			}
		}

	}
}
