/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace TelreTix
{
    class AccuImportChangesInfo
    {

        public AccuImportChangesInfo()
        { 
        }

    }
}
