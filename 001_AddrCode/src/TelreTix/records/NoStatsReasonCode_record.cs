/*
 * Decodes one no-stat reason byte into five boolean flags and serializes them to JSON.
 */
using System;
using log4net;
using Newtonsoft.Json;
namespace TelreTix.records
{
    class NoStatsReasonCode_record
    {
        public bool internal_drop_address_flag;
        public bool cds_no_stat_flag;
        public bool collision_flag;
        public bool cmz_records_flag;
        public bool regular_no_stat_flag;

        /// <summary>
        /// Each flag matches a distinct value from 1 to 5, so at most one is true; any other byte,
        /// zero included, leaves all five false.
        /// </summary>
        public NoStatsReasonCode_record(byte input)
        {
            internal_drop_address_flag = input == 1;
            cds_no_stat_flag = input == 2;
            collision_flag = input == 3;
            cmz_records_flag = input == 4;
            regular_no_stat_flag = input == 5;
        }

        public String getNoStatsReasonCode_record_json()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
