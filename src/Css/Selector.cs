/*
 * Holds a selector's text, which Parse stores with surrounding whitespace trimmed and Text
 * exposes.
 */
using System;

namespace ME.Css
{
    public class Selector
    {
        private string strText;
        public string Text
        {
            get { return strText; }
            set { strText = value; }
        }

        public Selector() { }

        public void Parse(string strText)
        {
            this.strText = strText.Trim();
        }
    }
}
