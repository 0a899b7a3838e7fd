/*
 * Text atom of a parsed document: it keeps its text and its parent element, and writes the text
 * unchanged into the output.
 */
using System;
using System.Text;

namespace ME.Html
{
	/// <summary>
	/// Textovy atom dokumentu.
	/// </summary>
	public class Data : Atom
	{
		private string strText = "";
		private Element elemParent = null;
		public AtomTyp Typ
		{
			get
			{
				return AtomTyp.TypData;
			}
		}
		public Element Parent
		{
			get { return elemParent; }
			set { elemParent = value; }
		}
		/// <summary>
		/// Text atomu, nikdy null.
		/// </summary>
		public string Text
		{
			get { return strText; }
			// Null becomes the empty string, so Text, CloneAtom and GetOuterHTML never see null;
			// the constructor also goes through this setter.
			set { strText = value == null ? "" : value; }
		}
		public Data (string strText, Element elemParent)
		{
			Text = strText;
			this.elemParent = elemParent;
		}

		#region Atom Members
		public Atom CloneAtom ()
		{
			// The clone points to the same parent element as the original.
			return new Data (strText, elemParent);
		}
		public void GetOuterHTML (int nNestedLevel, ref Atom atomPrev, bool bGenerateDoctype, StringBuilder sb)
		{
			sb.Append (strText);
			// Reports this atom back through atomPrev as the last one written; nNestedLevel and
			// bGenerateDoctype play no part for text.
			atomPrev = this;
		}
		#endregion
	}
}
