/*
 * Unpacks one byte into seven day-of-week flags and serializes them to JSON with Newtonsoft.
 */
using AddrCode.ACommon;
using Newtonsoft.Json;
using System;

namespace TelreTix.records
{
    class NonDeliveryDays_record
    {
        public bool sunday_flag;
        public bool monday_flag;
        public bool tuesday_flag;
        public bool wednesday_flag;
        public bool thursday_flag;
        public bool friday_flag;
        public bool saturday_flag;

        public NonDeliveryDays_record(byte input)
        {
            byte[] bits_val;

            bits_val = new byte[] { input };

            // Bits 1 through 7 map to Sunday through Saturday, and bit 0 is never tested; each
            // flag stays false unless its bit is set.
            if (CytaLixCommon.BitIsOn(bits_val, 1))
                sunday_flag = true;

            if (CytaLixCommon.BitIsOn(bits_val, 2))
                monday_flag = true;

            if (CytaLixCommon.BitIsOn(bits_val, 3))
                tuesday_flag = true;

            if (CytaLixCommon.BitIsOn(bits_val, 4))
                wednesday_flag = true;

            if (CytaLixCommon.BitIsOn(bits_val, 5))
                thursday_flag = true;
            if (CytaLixCommon.BitIsOn(bits_val, 6))
                friday_flag = true;

            if (CytaLixCommon.BitIsOn(bits_val, 7))
                saturday_flag = true;

        }

        public String getNonDeliveryDays_record_json()
        {
            // Serializes the seven public flag fields, each as a key named exactly as its field,
            // such as "sunday_flag": true.
            return JsonConvert.SerializeObject(this);
        }

    }
}
