/*
 * Holds seven fixed 255-slot lists of address records, one per kind of candidate (firm, highrise,
 * highrise default, street, PO box, route, general delivery), each paired with its own short
 * counter. Init runs Init and then Clear on every slot of every list. Clear zeroes all seven
 * counters and clears only the slots whose fUsed flag is 1. RemoveAt deletes one entry from the
 * list chosen by a type letter by shifting later slots down, relying on each list being packed
 * from slot 0 and stopping at the first slot whose fUsed is not 1.
 */
using System;
using System.Collections.Generic;
using AddrCode.DataLayout;

namespace AddrCode.Matcher
{
    class RecordStack_2
    {
        /// <summary>
        /// Capacity is fixed at 255 slots per list, so valid indexes run 0 to 254 and a short
        /// counter can hold any fill level.
        /// </summary>
        public DataLayout.DataLayout.ACCU_ADDR_REC[] Firm = new DataLayout.DataLayout.ACCU_ADDR_REC[255];
        public DataLayout.DataLayout.ACCU_ADDR_REC[] Highrise = new DataLayout.DataLayout.ACCU_ADDR_REC[255];
        public DataLayout.DataLayout.ACCU_ADDR_REC[] HightDflt = new DataLayout.DataLayout.ACCU_ADDR_REC[255];
        public DataLayout.DataLayout.ACCU_ADDR_REC[] Street = new DataLayout.DataLayout.ACCU_ADDR_REC[255];
        public DataLayout.DataLayout.ACCU_ADDR_REC[] POBox = new DataLayout.DataLayout.ACCU_ADDR_REC[255];
        public DataLayout.DataLayout.ACCU_ADDR_REC[] Route = new DataLayout.DataLayout.ACCU_ADDR_REC[255];
        public DataLayout.DataLayout.ACCU_ADDR_REC[] GenDel = new DataLayout.DataLayout.ACCU_ADDR_REC[255];

        /// <summary>
        /// Each counter belongs to the list of the same name; Clear sets it to 0 and RemoveAt
        /// lowers only the one for the list it edits.
        /// </summary>
        public short FirmCount;
        public short HighriseCount;
        public short HightDfltCount;
        public short StreetCount;
        public short POBoxCount;
        public short RouteCount;
        public short GenDelCount;

        public void Init()
        {
            // Covers every slot of all seven lists: 1785 Init and Clear pairs per call.
            for (short j = 0; j < 255; j++)
            {
                Firm[j].Init();
                Firm[j].Clear();
                Highrise[j].Init();
                Highrise[j].Clear();
                HightDflt[j].Init();
                HightDflt[j].Clear();
                Street[j].Init();
                Street[j].Clear();
                Route[j].Init();
                Route[j].Clear();
                POBox[j].Init();
                POBox[j].Clear();
                GenDel[j].Init();
                GenDel[j].Clear();
            }
        }
        public void Clear()
        {
            short i = 0;
            FirmCount = 0;
            HighriseCount = 0;
            HightDfltCount = 0;
            StreetCount = 0;
            POBoxCount = 0;
            RouteCount = 0;
            GenDelCount = 0;

            // Slots whose fUsed is anything other than 1 are skipped, so only occupied records are
            // cleared.
            for (i = 0; i < 255; i++)
            {
                if (Firm[i].fUsed == 1)
                    Firm[i].Clear();
                if (Highrise[i].fUsed == 1)
                    Highrise[i].Clear();
                if (HightDflt[i].fUsed == 1)
                    HightDflt[i].Clear();
                if (Street[i].fUsed == 1)
                    Street[i].Clear();
                if (POBox[i].fUsed == 1)
                    POBox[i].Clear();
                if (Route[i].fUsed == 1)
                    Route[i].Clear();
                if (GenDel[i].fUsed == 1)
                    GenDel[i].Clear();
            }        
        }

        /// <summary>
        /// Type letters are 'F' firm, 'H' highrise, 'D' HightDflt, 'S' street, 'R' route, 'P' PO
        /// box and 'G' general delivery; any other letter changes nothing. Example with Street
        /// slots 0 to 2 used and count 3: RemoveAt(1, 3, 'S') copies slot 2 into slot 1. At i = 2
        /// it copies unused slot 3 into slot 2, drops StreetCount to 2 and returns.
        /// </summary>
        public void RemoveAt(short index, short count, char Type)
        {
            // The counter is lowered only if an unused successor is reached before i reaches
            // count. If the loop ends first, entries are shifted but the counter keeps its value.
            for (short i = index; i < count; i++)
            {
                if (Type == 'F')
                {
                    // Keeps i + 1 inside the array; at i = 254 nothing is copied and the counter
                    // is not lowered.
                    if ((i + 1) < 255)
                    {
                        if (Firm[i + 1].fUsed == 1)
                        {
                            Firm[i + 1].CopyTo(ref Firm[i]);
                        }
                        else
                        {
                            // Copying the unused successor over slot i is what empties the last
                            // occupied position before the count drops.
                            Firm[i + 1].CopyTo(ref Firm[i]);
                            FirmCount--;
                            return;
                        }
                    }
                }
                else if (Type == 'H')
                {
                    if ((i + 1) < 255)
                    {
                        if (Highrise[i + 1].fUsed == 1)
                        {
                            Highrise[i + 1].CopyTo(ref Highrise[i]);
                        }
                        else
                        {
                            Highrise[i + 1].CopyTo(ref Highrise[i]);
                            HighriseCount--;
                            return;
                        }
                    }
                }
                else if (Type == 'D')
                {
                    // 'D' edits the HightDflt list and HightDfltCount, with the same
                    // shift-and-stop steps as the other branches.
                    if ((i + 1) < 255)
                    {
                        if (HightDflt[i + 1].fUsed == 1)
                        {
                            HightDflt[i + 1].CopyTo(ref HightDflt[i]);
                        }
                        else
                        {
                            HightDflt[i + 1].CopyTo(ref HightDflt[i]);
                            HightDfltCount--;
                            return;
                        }
                    }
                }
                else if (Type == 'S')
                {
                    if ((i + 1) < 255)
                    {
                        if (Street[i + 1].fUsed == 1)
                        {
                            Street[i + 1].CopyTo(ref Street[i]);
                        }
                        else
                        {
                            Street[i + 1].CopyTo(ref Street[i]);
                            StreetCount--;
                            return;
                        }
                    }
                }
                else if (Type == 'R')
                {
                    if ((i + 1) < 255)
                    {
                        if (Route[i + 1].fUsed == 1)
                        {
                            Route[i + 1].CopyTo(ref Route[i]);
                        }
                        else
                        {
                            Route[i + 1].CopyTo(ref Route[i]);
                            RouteCount--;
                            return;
                        }
                    }
                }
                else if (Type == 'P')
                {
                    if ((i + 1) < 255)
                    {
                        if (POBox[i + 1].fUsed == 1)
                        {
                            POBox[i + 1].CopyTo(ref POBox[i]);
                        }
                        else
                        {
                            POBox[i + 1].CopyTo(ref POBox[i]);
                            POBoxCount--;
                            return;
                        }
                    }
                }
                else if (Type == 'G')
                {
                    if ((i + 1) < 255)
                    {
                        if (GenDel[i + 1].fUsed == 1)
                        {
                            GenDel[i + 1].CopyTo(ref GenDel[i]);
                        }
                        else
                        {
                            GenDel[i + 1].CopyTo(ref GenDel[i]);
                            GenDelCount--;
                            return;
                        }
                    }
                }
            }



        }

    }
}
