/*
 * Holds XML declaration settings, with defaults of version "1.0", encoding "utf-8" and standalone
 * true. Clone makes a shallow copy.
 */
namespace App.DataProvider.EvdeFen
{
    class XmlDeclaration : CloneableBase
    {
        private string version = "1.0";
        private string encoding = "utf-8";
        private bool standalone = true;

        public XmlDeclaration()
        {
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
