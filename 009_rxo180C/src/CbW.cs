/*
 * Implements the open operation, which creates a workbook under a new handle that later operations
 * can reuse.
 */
namespace rxo180C
{
    internal class CbW : CWO, NO
    {
        public string J()
        {
            string value = "<rsb:info desc='Open an existing Excel workbook.'>" +
                           "<input name=file desc='The path to the Excel workbook.' required='false'/>" +
                           "<input name=version desc='The version of Excel you are using.' default='AUTO' values='AUTO,95,97-2003,2007' />" +
                           "<output name=handle     desc='The handle which is used to execute other ops.' />" +
                           "</rsb:info>";

            return value;

        }

        public void k(NRa ra)
        {
            bool isValid = o(ra);

            if (isValid)
            {
                string handle = i();

                CWk book = K(ra);

                // Setting book.r before CbR.u makes CbR store the workbook under this handle.
                // Operations that pass the handle later find it cached and leave it open in their
                // finally blocks.
                book.r = handle;
                CbR.u(book, Y(ra));

                ra.fO("handle", handle);
                ra.eU();
            }
            else
            {
                throw CWV.E("OpenException", "This Excel file version is not supported.");
            }
        }
    }
}
