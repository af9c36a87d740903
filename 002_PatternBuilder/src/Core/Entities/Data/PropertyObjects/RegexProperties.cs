/*
 * Holds regex-building settings as typed properties over the base class's dictionary: a
 * quantifier, greediness, a From/To range and an optional named group. The properties carry
 * ComponentModel category, display-name and description attributes for property-grid style
 * editing. FromXml rebuilds an instance from XML, and Applay hands an expression and this instance
 * to RegexHelper.ApplyRegexPropertiesToRegex. Every setter goes through SetValue, so each change
 * raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using PatternBuilder.Core.Helpers;

namespace PatternBuilder.Core.Entities.Data.PropertyObjects
{
    public class RegexProperties : PropertiesBase
    {
        /// <summary>
        /// Only Greedy, AddName and GroupName get explicit defaults. Quantifier, From and To are
        /// not stored here, so they read as default(RegexQuantifiers) and 0 until set.
        /// </summary>
        public RegexProperties()
        {
            this.Greedy = true;
            this.AddName = false;
            this.GroupName = string.Empty;
        }

        [Category("General")]
        [Description("Specify the number of instances of the selected pattern(s)")]
        public RegexQuantifiers Quantifier
        {
            get
            {
                return this.GetValue<RegexQuantifiers>("Quantifier");
            }
            set
            {
                this.SetValue("Quantifier", value);
            }
        }

        [DisplayName("Greedy")]
        [Category("General")]
        [Description("In Greedy mode it will match to the maximal possible number of characters from the input, otherwise it will stop at minimal possible match.")]
        public bool Greedy
        {
            get
            {
                return this.GetValue<bool>("Greedy");
            }
            set
            {
                this.SetValue("Greedy", value);
            }
        }

        [Category("Range options")]
        [Description("For quantifiers involving exact numbers (M or N) you can specify the values of these numbers.")]
        [DisplayName("From (N)")]
        public int From
        {
            get
            {
                return this.GetValue<int>("From");
            }
            set
            {
                this.SetValue("From", value);
            }
        }

        [Description("For quantifiers involving exact numbers (M or N) you can specify the values of these numbers.")]
        [DisplayName("To (M)")]
        [Category("Range options")]
        public int To
        {
            get
            {
                return this.GetValue<int>("To");
            }
            set
            {
                this.SetValue("To", value);
            }
        }

        [Description("Set true to add named groups to the regular expression")]
        [DisplayName("Add name")]
        [Category("Named groups")]
        public bool AddName
        {
            get
            {
                return this.GetValue<bool>("AddName");
            }
            set
            {
                this.SetValue("AddName", value);
            }
        }

        [DisplayName("Group name")]
        [Category("Named groups")]
        [Description("Determines the name of a group of the regular expression")]
        public string GroupName
        {
            get
            {
                return this.GetValue<string>("GroupName");
            }
            set
            {
                this.SetValue("GroupName", value);
            }
        }

        /// <summary>
        /// Null or empty input throws ArgumentException before any parsing. XmlSerializer builds
        /// the object through the parameterless constructor and then assigns the properties present
        /// in the XML, so any that are missing keep the constructor defaults. DTDs are prohibited
        /// and no resolver is set, so input containing a DTD fails with an XmlException and no
        /// external resources are fetched.
        /// </summary>
        public static RegexProperties FromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentException("Message", nameof(xml));
            }

            XmlSerializer serializer = new XmlSerializer(typeof(RegexProperties));
            using (StringReader reader = new StringReader(xml))
            using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return (RegexProperties)serializer.Deserialize(xmlReader);
            }
        }

        /// <summary>
        /// The result depends entirely on RegexHelper; this method only passes the expression and
        /// this instance along.
        /// </summary>
        public string Applay(string expression)
        {
            return RegexHelper.ApplyRegexPropertiesToRegex(expression, this);
        }
    }
}
