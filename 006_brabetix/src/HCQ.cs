/*
 * a runs P(p) first, then casts p to Cvw and calls Wj with a new HJw and R.
 */
namespace brabetix
{
    internal class HCQ : HOU, CJ
    {
        #region CJ Members

        public string T()
        {
            string strResult = "";
            return strResult;
        }

        public void a(CvN p)
        {
            P(p);
            ((Cvw)p).Wj(new HJw(), this.R);
        }
        #endregion
    }
}
