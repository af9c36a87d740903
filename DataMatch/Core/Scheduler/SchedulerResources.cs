using System.Collections.Generic;

namespace DataMatch.Core.Scheduler
{
    /// <summary>
    /// A resource appointments can be assigned to; the scheduler storage maps these properties
    /// by name.
    /// </summary>
    public class SchedulerResource
    {
        public object Id { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// Image may stay null; an unset Color is Color.Empty.
        /// </summary>
        public System.Drawing.Image Image { get; set; }
        public System.Drawing.Color Color { get; set; }
    }

    /// <summary>
    /// The resources shown by the scheduler storage.
    /// </summary>
    public class SchedulerResources : List<SchedulerResource>
    {
    }
}
