using System;
using System.Collections.Generic;

using AddrCode.AccuLevnDistance;


namespace AddrCode.Matcher
{
	// Class to compare Input Urb String to Urb on MSOL/LSOL Records
	class UrbLookup
	{
		/// <summary>
		/// Entries are pairs: an abbreviation at an even index, its full form at the next odd
		/// index. Keys may repeat, for example "EXT" with two full forms, so one word can yield
		/// several pairs.
		/// </summary>
		static String[] m_PuertoRicoWords = new String[] {"APT","APARTAMENTO","BDA","BARRIADA",
					"BLDG","BUILDING","BL","BLOQUE","BO","BARRIO",
					"CARR","CARRETERA","CAS","CASERIO","COND","CONDOMINIO",
					"COOP","COOPERATIVA","CORP","CORPORACION","DEPT","DEPARTAMENTO",
					"EDIF","EDIFICIO","EXT","EXTENCION","EXT","EXTENSIONES",
                    "HOSP","HOSPITAL", "IND","INDUSTRIAL","JARD","JARDINES",
                    "MANS","MANSIONES","PARC","PARCELAS","PARQ","PARQUES",
                    "QBDA","QUEBRADA","REPTO","REPARTO","REPTO","REPARTOS",
                    "RES","RESIDENCIAL","SEC","SECTOR","TERR","TERRAZA",
                    "URB","URBANIZATION","VIL","VILLA","VIL","VILLAS","N",
                    "NORTE","NE","NORESTE","NO","NOROESTE","S","SUR","SE",
                    "SURESTE","SO","SUROESTE","E","ESTE","O","OESTE"};  
	
		/// <summary>
		/// Each input word is replaced by whichever of its alternate forms best matches the record
		/// word at the same position. The rebuilt line is then scored against the whole record
		/// line.
		/// </summary>
		public static int CompareUrbLines(String sInputUrb, String sRecordUrb)
		{
			List<String> InputUrb = new List<String>();
			List<String> RecordUrb = new List<String>();
			List<String> AltUrbWords = new List<string>();
			int nWordCount = 0;
			int nInWords = 0;
			int nWords = 0;
			int nWord = 0;
			int nWeight = 0;
			int nBestMatch=0;
			int idx;
			int nInWordLength = 0;
			int nLevn = 0;
            int nWeightCalc=0;
			string BestUrbWord = "";
			string BestUrbLine = "";

			// Split Urb into a list of words
			MatcherTools.StringToWords(InputUrb, sInputUrb);
			MatcherTools.StringToWords(RecordUrb, sRecordUrb.ToUpper());

			nInWords = InputUrb.Count;
			nWords = RecordUrb.Count;
			// Input words beyond the record's last word have no record word to match and are kept
			// unchanged, so extra words on either side still count against the final score.
			for (nWord = 0; nWord < nInWords; nWord++)
			{
				nWordCount = 0;
				nBestMatch = 0;
				nWeight = 0;

				AltUrbWords.Clear(); // Clear the list of Alternate Words used in the previous transaction.
				// A word with no table entry leaves this list empty, so the loop below is skipped
				// and the input word is kept unchanged.
				FetchAltUrbWords(AltUrbWords, InputUrb[nWord]);	// Fetch alternate words for InputUrb[nWord]
				nWordCount = nWord < nWords ? AltUrbWords.Count : 0;	// Size of the alternate words list.
				BestUrbWord = InputUrb[nWord];

				for (idx = 0; idx < nWordCount; idx++)
				{
					// Matching Condition
					nWeightCalc = 0;
					nInWordLength = AltUrbWords[idx].Length;
					nLevn = AccuLevnDis.LDX(RecordUrb[nWord], AltUrbWords[idx]);
					// An edit distance at or above the word length gives no weight, so no
					// alternate is chosen over the input word.
					if (nInWordLength > nLevn)
					{
						double fInWordLength = nInWordLength;
						double fLevn = nLevn;
						nWeightCalc = Matcher.WeightCalc(fInWordLength, fLevn);
					}
					else
						nWeightCalc = 0;

					if (nWeightCalc > nWeight)
					{
						BestUrbWord = AltUrbWords[idx];
						nWeight = nWeightCalc;

						// Found the best match, Break out of Loop
						if (nWeightCalc == 100)
							break;
					}
				}

				if (nWord > 0)
					BestUrbLine += " ";

				BestUrbLine += BestUrbWord;
				BestUrbWord = null;
			}

			// The record line is upper-cased here as it was when it was split, so both sides are
			// compared in the same case.
			nLevn = AccuLevnDis.LDX(sRecordUrb.ToUpper(), BestUrbLine);
			nWeightCalc = Matcher.WeightCalc(BestUrbLine.Length, nLevn);
			return nWeightCalc;
		}


		// Fetch the Alternate Words
		// We only have Alternate Words of Puerto Rico for now.
		// There are no Alternate Words for other Countries.
		// For every matching entry, the word and its equivalent are returned.
		// For example, for "CARR", we will return "CARR" and its equivalent "CARRETERA".
        private static void FetchAltUrbWords(List<String> AltUrbWords, String sInputWord)
        {
            string BestName = null;
            int nLength = m_PuertoRicoWords.Length;
            int idx = 0;
            int nAltIdx = 0;

            foreach (String sString in m_PuertoRicoWords)
            {
                // The comparison ignores case, and every matching entry is added, not just the
                // first.
                if (String.Compare(sString, sInputWord, true)==0)
                {
                    // Even index maps to the next entry, odd to the previous. "CARR" at 10 pairs
                    // with "CARRETERA" at 11.
                    nAltIdx = ((idx % 2) == 0) ? idx + 1 : idx - 1;

                    BestName = m_PuertoRicoWords[idx];
                    AltUrbWords.Add(BestName);
                    BestName = null;

                    BestName = m_PuertoRicoWords[nAltIdx];
                    AltUrbWords.Add(BestName);
                    BestName = null;
                }
                idx++;
            }
        }

	}
}
