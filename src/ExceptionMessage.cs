using System;

namespace ME {
    /// <summary>
    /// Chyba urcena uzivateli: zobrazi se jen jeji text (Ut.Message.Error).
    /// </summary>
    public class ExceptionMessage:Exception {
        public ExceptionMessage(string strMessage)
            :base(strMessage)
        {
        }
    }
}
