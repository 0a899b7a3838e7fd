using System;

namespace ME {
    /// <summary>
    /// Akce prerusena uzivatelem.
    /// </summary>
    public class ExceptionUserBreak:Exception {
        public ExceptionUserBreak()
        {
        }
    }
}
