/*
 * Scores one candidate category by wrapping a CategoryInfo. It passes that category's id, name,
 * path, total weight and attribute counts through read-only, and adds its own mutable results:
 * Weight, ScorePercents, MatchedAttributesCount, IsBest, IsPreffered and MarketInsightScore. The
 * wrapped category is held by reference, so changes made to that CategoryInfo later show through
 * these getters.
 */
using System;

namespace PatternBuilder.Core.Entities.Data
{
    public class CategoryScore
    {
        /// <summary>
        /// readonly fixes which category is wrapped at construction, but the category's own fields
        /// can still change.
        /// </summary>
        private readonly CategoryInfo _category;
        private short _weight;
        private short _scorePercents;
        private short _matchedAttributesCount;
        private bool _isBest;
        private bool _isPreffered;
        private double _marketInsightScore;

        public CategoryScore()
        {
            // A placeholder category with an empty path and name, so DefinitionName and
            // CategoryPath read as empty strings rather than null, and DefinitionId reads as
            // Guid.Empty.
            _category = new CategoryInfo() {CategoryPath = "", DefinitionName = ""};
            ScorePercents = 0;
        }

        public CategoryScore(CategoryInfo category)
        {
            _category = category;
            // The category is stored as given; if it is null, every pass-through getter throws
            // when read.
            ScorePercents = 0;
        }

        public Guid DefinitionId
        {
            get
            {
                return _category.DefinitionId;
            }
        }

        public string DefinitionName
        {
            get
            {
                return _category.DefinitionName;
            }
        }

        public string CategoryPath
        {
            get
            {
                return _category.CategoryPath;
            }
        }

        public short TotalCategoryWeight
        {
            get
            {
                return _category.TotalCategoryWeight;
            }
        }

        public short TotalAttributesCount
        {
            get
            {
                return _category.TotalAttributesCount;
            }
        }

        public short RequiredAttributesCount
        {
            get
            {
                return _category.RequiredAttributesCount;
            }
        }

        public short PrimaryAttributesCount
        {
            get
            {
                return _category.PrimaryAttributesCount;
            }
        }

        /// <summary>
        /// This score's own weight, set independently of TotalCategoryWeight from the wrapped
        /// category.
        /// </summary>
        public short Weight
        {
            get
            {
                return _weight;
            }

            set
            {
                _weight = value;
            }
        }

        public short ScorePercents
        {
            get
            {
                return _scorePercents;
            }

            set
            {
                _scorePercents = value;
            }
        }

        public short MatchedAttributesCount
        {
            get
            {
                return _matchedAttributesCount;
            }

            set
            {
                _matchedAttributesCount = value;
            }
        }

        public bool IsBest
        {
            get
            {
                return _isBest;
            }

            set
            {
                _isBest = value;
            }
        }

        public bool IsPreffered
        {
            get { return _isPreffered; }
            set { _isPreffered = value; }
        }

        public double MarketInsightScore
        {
            get { return _marketInsightScore; }
            set { _marketInsightScore = value; }
        }
    }
}
