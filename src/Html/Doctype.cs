/*
 * Holds a doctype declaration as its raw text, as one atom of the HTML tree. When doctype
 * generation is requested, its output is that text, followed by a CRLF unless the text already
 * ends in a line break.
 */
using System;
using System.Text;

namespace ME.Html
{
	public class Doctype : Atom
	{
		private string strOuterHTML = null;
		private Element elemParent = null;
		public AtomTyp Typ
		{
			get
			{
				return AtomTyp.TypDoctype;
			}
		}
		public Element Parent
		{
			get { return elemParent; }
			set { elemParent = value; }
		}
		public Doctype (string strHTML)
		{
			strOuterHTML = strHTML;
		}

		#region Atom Members
		public Atom CloneAtom ()
		{
			Doctype doctype = new Doctype (strOuterHTML);
			doctype.elemParent = elemParent;
			return doctype;
		}
		public void GetOuterHTML (int nNestedLevel, ref Atom atomPrev, bool bGenerateDoctype, StringBuilder sb)
		{
			if (bGenerateDoctype)
			{
				sb.Append (strOuterHTML);
				if (!strOuterHTML.EndsWith ("\r") && !strOuterHTML.EndsWith ("\n"))
					sb.Append ("\r\n");
			}
		}
		#endregion
	}
}
