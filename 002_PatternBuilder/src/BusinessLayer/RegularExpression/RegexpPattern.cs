/*
 * Wraps one stored Regexp and loads its relations from storage the first time they are read,
 * through a service created and disposed around that single query. RegexpRelationItem adds the
 * related Regexp and a project id and name to the stored relation fields.
 */
using System.Collections.Generic;
using PatternBuilder.Core.Entities.Data;
using PatternBuilder.Storage.MsSqlStorage;

namespace PatternBuilder.BusinessLayer.RegularExpression
{
    public class RegexpPattern
    {
        #region [ Properties ]

        private Regexp _pattern;

        public RegexpPattern(Regexp reg)
        {
            Pattern = reg;
        }


        public Regexp Pattern
        {
            get => _pattern;
            set => _pattern = value;
        }
        private List<RegexpRelationItem> _relations;

        public List<RegexpRelationItem> Relations
        {
            get
            {
                // Loads only on first access with a pattern set; with Pattern null the getter
                // returns whatever the field holds, which is null unless the setter assigned a
                // list.
                if (_relations == null && Pattern != null)
                {
                    // The using block disposes the service as soon as the query returns, so no
                    // connection is held between reads of Relations.
                    using (var service = Services.ServiceFactory.CreateRegexpService(true))
                    {
                        _relations = service.GetRegexpRelationsByParentId(Pattern.Id);
                    }

                    // An empty list replaces a null result, so callers can enumerate without a
                    // null check and later reads do not query again; assigning null through the
                    // setter forces a fresh load on the next read.
                    if (_relations == null)
                    {
                        _relations = new List<RegexpRelationItem>();
                    }
                }

                return _relations;
            }
            set => _relations = value;
        }

        #endregion
    }

    public class RegexpRelationItem : RegexpItemRelations
    {
        #region [ Fields ]

        private Regexp _regularExpression;

        #endregion
        #region [ Properties ]

        public Regexp RegularExpression
        {
            get
            {
                return _regularExpression;
            }
            set
            {
                _regularExpression = value;
            }
        }

        private System.Guid? _projectId;
        public System.Guid? ProjectId
        {
            get
            {
                return _projectId;
            }
            set
            {
                _projectId = value;
            }
        }

        private string _projectName;
        public string ProjectName
        {
            get
            {
                return _projectName;
            }
            set
            {
                _projectName = value;
            }
        }

        #endregion
    }
}
