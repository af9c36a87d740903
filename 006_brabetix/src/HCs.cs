namespace brabetix
{
    internal class HCs : HOU, Gy
    {
        public string O = "";
        public string w = "";

        private CPx resultTags = new CPx();

        #region Constructors

        public HCs()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Given a serialized web request, parse the response so that it contains the FetchXml
        /// result for this object
        /// </summary>
        /// <param name="p"></param>
        /// <param name="requestParameters"></param>
        /// <param name="dataObject"></param>
        public void h(CvN p, CIx requestParameters, CJ dataObject)
        {
            P(p);
            ((Cvw)p).UF(dataObject, requestParameters, this);

            if (resultTags.f() > 0)
            {
                CUR tagResult = (CUR)resultTags.w(0);
                this.O = tagResult.M(HJO.J);
                this.w = tagResult.M(HJO.p);
            }
            resultTags.Clear();
        }
        #endregion


        #region CIx Members
        public void jG(CIx p)
        {
            CUR dataObject = ((CIt)p).s();

            resultTags.Add(dataObject);
        }
        #endregion
    }
}
