/*
 * Comment or processing-instruction atom that stores its full markup and writes it back exactly as
 * read, so it survives a parse and write unchanged.
 */
using System;
using System.Text;

namespace ME.Html
{
	/// <summary>
	/// Komentar (a instrukce &lt;?...?&gt;), zapisuje se zpet tak, jak byl nacten.
	/// </summary>
	public class Remark : Atom
	{
		private string strOuterHTML = null;
		private Element elemParent = null;
		public AtomTyp Typ
		{
			get
			{
				return AtomTyp.TypRemark;
			}
		}
		public Element Parent
		{
			get { return elemParent; }
			set { elemParent = value; }
		}
		public string Text
		{
			// Returns the whole stored markup as passed to the constructor, not only the comment
			// body.
			get { return strOuterHTML; }
		}
		public Remark (string strHTML, Element elemParent)
		{
			strOuterHTML = strHTML;
			this.elemParent = elemParent;
		}

		#region Atom Members
		public Atom CloneAtom ()
		{
			return new Remark (strOuterHTML, elemParent);
		}
		public void GetOuterHTML (int nNestedLevel, ref Atom atomPrev, bool bGenerateDoctype, StringBuilder sb)
		{
			// Unlike Data, this leaves atomPrev as it was.
			sb.Append (strOuterHTML);
		}
		#endregion
	}
}
