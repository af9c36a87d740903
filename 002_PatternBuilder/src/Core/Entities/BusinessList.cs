/*
 * Pairs a list of items with a TotalCount that is stored separately and never computed from the
 * list, so the two values can differ. List starts out null until it is assigned.
 */
using System.Collections.Generic;

namespace PatternBuilder.Core.Entities
{
    public class BusinessList<T>
    {
        private long _totalCount;
        private List<T> _list;

        public BusinessList()
        {
        }

        public long TotalCount
        {
            get
            {
                return _totalCount;
            }

            set
            {
                _totalCount = value;
            }
        }

        public List<T> List
        {
            get
            {
                return _list;
            }

            set
            {
                _list = value;
            }
        }
    }
}
