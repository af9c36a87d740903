// Stand-in for the commercial DevExpress.XtraScheduler library (not served by any registry):
// a storage of appointments read from a bound DataTable through column mappings, and the
// occurrences of recurring (Pattern) appointments computed from their RecurrenceInfo text.
// Written from 003's calls only; the RecurrenceInfo text is this stand-in's own XML form:
//   <RecurrenceInfo Type="Hourly|Daily|Weekly|Monthly|Yearly" Periodicity="n"
//                   WeekDays="Monday,Friday" DayNumber="d" OccurrenceCount="n" End="date" />
// (all but Type optional: every 1 unit, on the start's weekday / day, with no end).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml.Linq;

namespace DevExpress.XtraScheduler
{
    public enum AppointmentType
    {
        Normal,
        Pattern,
        Occurrence,
        ChangedOccurrence,
        DeletedOccurrence
    }

    public enum RecurrenceType
    {
        Daily,
        Weekly,
        Monthly,
        Yearly,
        Hourly
    }

    public class SchedulerStorage
    {
        public SchedulerStorage()
        {
            Appointments = new AppointmentStorage();
            Resources = new ResourceStorage();
        }

        public AppointmentStorage Appointments { get; private set; }
        public ResourceStorage Resources { get; private set; }
    }

    public class AppointmentMappingInfo
    {
        public string AllDay { get; set; }
        public string Description { get; set; }
        public string End { get; set; }
        public string Label { get; set; }
        public string Location { get; set; }
        public string RecurrenceInfo { get; set; }
        public string ReminderInfo { get; set; }
        public string ResourceId { get; set; }
        public string Start { get; set; }
        public string Status { get; set; }
        public string Subject { get; set; }
        public string Type { get; set; }
    }

    public class ResourceMappingInfo
    {
        public string Caption { get; set; }
        public string Id { get; set; }
        public string Image { get; set; }
        public string Color { get; set; }
    }

    public class ResourceStorage
    {
        public ResourceStorage()
        {
            Mappings = new ResourceMappingInfo();
        }

        public object DataSource { get; set; }
        public ResourceMappingInfo Mappings { get; private set; }
    }

    /// <summary>
    /// The appointments of the bound DataTable's rows (deleted rows left out), read through the
    /// mappings when they are asked for.
    /// </summary>
    public class AppointmentStorage
    {
        public AppointmentStorage()
        {
            Mappings = new AppointmentMappingInfo();
        }

        public object DataSource { get; set; }
        public AppointmentMappingInfo Mappings { get; private set; }

        public int Count
        {
            get { return rows().Count; }
        }

        public Appointment this[int index]
        {
            get
            {
                // Every read builds a new Appointment from the row, so two reads of one index
                // never give the same object, and occurrences worked out by one are not kept; the
                // library returns the appointments it holds.
                DataRow row = rows()[index];
                DateTime start = (DateTime)row[Mappings.Start];
                DateTime end = value(row, Mappings.End) is DateTime ? (DateTime)row[Mappings.End] : start;
                object type = value(row, Mappings.Type);
                return new Appointment(type == null ? AppointmentType.Normal : (AppointmentType)Convert.ToInt32(type), start, end,
                    value(row, Mappings.RecurrenceInfo) as string);
            }
        }

        private List<DataRow> rows()
        {
            List<DataRow> list = new List<DataRow>();
            // Only a DataTable is read, so any other source, such as a DataView or a list, gives
            // no appointments in this stub, while the library binds those too.
            DataTable table = DataSource as DataTable;
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState != DataRowState.Deleted)
                    {
                        list.Add(row);
                    }
                }
            }
            return list;
        }

        private static object value(DataRow row, string column)
        {
            return column == null || !row.Table.Columns.Contains(column) || row[column] == DBNull.Value ? null : row[column];
        }
    }

    public class Appointment
    {
        private readonly string recurrenceInfo;
        private List<DateTime> occurrences;
        private IEnumerator<DateTime> pending;

        public Appointment(AppointmentType type, DateTime start, DateTime end, string recurrenceInfo)
        {
            Type = type;
            Start = start;
            End = end;
            this.recurrenceInfo = recurrenceInfo;
        }

        public AppointmentType Type { get; private set; }
        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }

        /// <summary>
        /// The index-th occurrence (from 0) of a recurring appointment, or null past the end of its
        /// range (or for one that does not recur).
        /// </summary>
        public Appointment GetOccurrence(int index)
        {
            if (Type != AppointmentType.Pattern || string.IsNullOrEmpty(recurrenceInfo))
            {
                return null;
            }
            if (occurrences == null)
            {
                occurrences = new List<DateTime>();
                pending = starts(XElement.Parse(recurrenceInfo)).GetEnumerator();
            }
            while (occurrences.Count <= index && pending.MoveNext())
            {
                occurrences.Add(pending.Current);
            }
            if (index >= occurrences.Count)
            {
                return null;
            }
            return new Appointment(AppointmentType.Occurrence, occurrences[index], occurrences[index] + (End - Start), null);
        }

        // The starts of the occurrences in order, within the range.
        private IEnumerable<DateTime> starts(XElement info)
        {
            RecurrenceType type = (RecurrenceType)Enum.Parse(typeof(RecurrenceType), (string)info.Attribute("Type"), true);
            int periodicity = Math.Max(1, (int?)info.Attribute("Periodicity") ?? 1);
            int count = (int?)info.Attribute("OccurrenceCount") ?? 0;
            DateTime end = string.IsNullOrEmpty((string)info.Attribute("End")) ? DateTime.MaxValue
                : DateTime.Parse((string)info.Attribute("End"), CultureInfo.InvariantCulture);
            int dayNumber = (int?)info.Attribute("DayNumber") ?? Start.Day;
            List<DayOfWeek> weekDays = new List<DayOfWeek>();
            foreach (string day in ((string)info.Attribute("WeekDays") ?? Start.DayOfWeek.ToString()).Split(','))
            {
                weekDays.Add((DayOfWeek)Enum.Parse(typeof(DayOfWeek), day.Trim(), true));
            }
            int found = 0;
            for (int step = 0; ; step += periodicity)
            {
                foreach (DateTime candidate in candidates(type, step, dayNumber, weekDays))
                {
                    if (candidate < Start)
                    {
                        continue;
                    }
                    if (candidate > end || (count > 0 && found == count))
                    {
                        yield break;
                    }
                    found++;
                    yield return candidate;
                }
            }
        }

        // The candidate starts of the step-th hour, day, week, month or year after the start.
        private IEnumerable<DateTime> candidates(RecurrenceType type, int step, int dayNumber, List<DayOfWeek> weekDays)
        {
            switch (type)
            {
                case RecurrenceType.Hourly:
                    yield return Start.AddHours(step);
                    break;
                case RecurrenceType.Daily:
                    yield return Start.AddDays(step);
                    break;
                case RecurrenceType.Weekly:
                    DateTime weekStart = Start.Date.AddDays(-(int)Start.DayOfWeek + 7 * step) + Start.TimeOfDay;
                    for (int day = 0; day < 7; day++)
                    {
                        if (weekDays.Contains((DayOfWeek)day))
                        {
                            yield return weekStart.AddDays(day);
                        }
                    }
                    break;
                case RecurrenceType.Monthly:
                    DateTime month = new DateTime(Start.Year, Start.Month, 1).AddMonths(step);
                    yield return month.AddDays(Math.Min(dayNumber, DateTime.DaysInMonth(month.Year, month.Month)) - 1) + Start.TimeOfDay;
                    break;
                default:
                    DateTime year = new DateTime(Start.Year, Start.Month, 1).AddYears(step);
                    yield return year.AddDays(Math.Min(Start.Day, DateTime.DaysInMonth(year.Year, year.Month)) - 1) + Start.TimeOfDay;
                    break;
            }
        }
    }
}
