/*
 * Stores property values in a string-keyed dictionary and raises PropertyChanged whenever a value
 * is added or replaced; subclasses wrap GetValue and SetValue in typed properties.
 */
using System;
using System.Collections.Generic;

namespace PatternBuilder.Core.Entities.Data.PropertyObjects
{
    public class PropertiesBase
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event EventHandler PropertyChanged;

        public PropertiesBase()
        {
        }

        /// <summary>
        /// A name that was never set yields default(T), such as 0 or false; a stored value of
        /// another type makes the cast throw InvalidCastException.
        /// </summary>
        protected T GetValue<T>(string name)
        {
            if (! this._values.ContainsKey(name))
            {
                return default(T);
            }

            return (T) this._values[name];
        }

        protected void SetValue(string name, object value)
        {
            if (!this._values.ContainsKey(name))
            {
                this._values.Add(name, value);

                this.OnPropertyChanged();

                return;
            }

            // object == compares references, so storing the very same instance again returns
            // without raising the event.
            if (this._values[name] == value)
            {
                return;
            }

            this._values[name] = value;

            this.OnPropertyChanged();
        }

        private void OnPropertyChanged()
        {
            if (this.PropertyChanged != null)
            {
                // Passes EventArgs.Empty, so handlers learn that something changed but not which
                // name changed.
                this.PropertyChanged(this, EventArgs.Empty);
            }
        }
    }
}
