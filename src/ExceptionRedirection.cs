/*
 * Exception type carrying an optional message through to the base Exception.
 */
using System;

namespace ME {
    public class ExceptionRedirection:Exception {
        public ExceptionRedirection()
        {
        }
        public ExceptionRedirection(string strMessage)
            :base(strMessage)
        {
        }
    }
}
