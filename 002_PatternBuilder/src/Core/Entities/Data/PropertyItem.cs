/*
 * Plain data holder for a property's id, name, description and special flag. Every member is
 * simple get/set storage with no checks, so Name and Description start as null and Id starts as
 * Guid.Empty until set.
 */
using System;

namespace PatternBuilder.Core.Entities.Data
{
    public class PropertyItem
    {
        private Guid _id;
        private string _name;
        private string _description;
        private bool _isSpecial;

        public PropertyItem()
        {
        }

        public Guid Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
            }
        }

        public bool IsSpecial
        {
            get
            {
                return _isSpecial;
            }

            set
            {
                _isSpecial = value;
            }
        }
    }
}
