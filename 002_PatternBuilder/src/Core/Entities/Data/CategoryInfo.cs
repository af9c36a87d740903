/*
 * Holds a category definition's identity, parent link, name, path, weight and attribute counts,
 * plus a public dictionary of PropertyInfo entries keyed by Guid. Every member is plain get/set
 * storage except CategoryPathArray, which splits CategoryPath on its "->" separator each time it
 * is read. CategoryScore wraps an instance and exposes most of these values read-only.
 */
using System;
using System.Collections.Generic;

namespace PatternBuilder.Core.Entities.Data
{
    public class CategoryInfo
    {
        private Guid _definitionId;
        /// <summary>
        /// A nullable Guid that starts as null until it is assigned.
        /// </summary>
        private Guid? _parentDefinitionId;
        private string _definitionName;
        private bool _isDisabled;
        private string _categoryPath;
        /// <summary>
        /// The weight and count fields are short, so their values are limited to -32768..32767.
        /// </summary>
        private short _totalCategoryWeight;
        private short _totalAttributesCount;
        private short _requiredAttributesCount;
        private short _primaryAttributesCount;

        /// <summary>
        /// A public field created with each instance, so it is non-null unless it is reassigned.
        /// </summary>
        public Dictionary<Guid, PropertyInfo> Attributes = new Dictionary<Guid, PropertyInfo>();

        public CategoryInfo()
        {
        }

        public Guid DefinitionId
        {
            get
            {
                return _definitionId;
            }

            set
            {
                _definitionId = value;
            }
        }

        public Guid? ParentDefinitionId
        {
            get
            {
                return _parentDefinitionId;
            }

            set
            {
                _parentDefinitionId = value;
            }
        }

        public string DefinitionName
        {
            get
            {
                return _definitionName;
            }

            set
            {
                _definitionName = value;
            }
        }

        public bool IsDisabled
        {
            get
            {
                return _isDisabled;
            }

            set
            {
                _isDisabled = value;
            }
        }

        public string CategoryPath
        {
            get
            {
                return _categoryPath;
            }

            set
            {
                _categoryPath = value;
            }
        }

        /// <summary>
        /// Splits on every "-&gt;" and drops empty pieces without trimming: "A-&gt;B-&gt;-&gt;C"
        /// gives ["A", "B", "C"], and "A -&gt; B" gives ["A ", " B"]. A new array is built on each
        /// read, and CategoryPath must not be null.
        /// </summary>
        public string[] CategoryPathArray
        {
            get
            {
                return CategoryPath.Split(new[] { "->" }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        public short TotalCategoryWeight
        {
            get
            {
                return _totalCategoryWeight;
            }

            set
            {
                _totalCategoryWeight = value;
            }
        }

        public short TotalAttributesCount
        {
            get
            {
                return _totalAttributesCount;
            }

            set
            {
                _totalAttributesCount = value;
            }
        }

        public short RequiredAttributesCount
        {
            get
            {
                return _requiredAttributesCount;
            }

            set
            {
                _requiredAttributesCount = value;
            }
        }

        public short PrimaryAttributesCount
        {
            get
            {
                return _primaryAttributesCount;
            }

            set
            {
                _primaryAttributesCount = value;
            }
        }
    }
}
