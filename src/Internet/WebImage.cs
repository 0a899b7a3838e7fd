using ME.Ut;

namespace ME.Internet
{
    public class WebImage
    {
        public string strImgSrc = null;   // def. atribut src
        public string strAbsolutePath = null;   // Absolutní adresa na serveru
        public string strAlt = null;
        public string strTitle = null;
        public bool bDownloaded = false;
        public bool bAnalyzed = false;
    }

}
