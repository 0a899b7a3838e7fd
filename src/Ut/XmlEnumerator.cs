/*
 * Adapts an XPathNodeIterator so foreach can walk matched nodes, unwrapping each position into an
 * XmlNode.
 */
using System.Xml;
using System.Diagnostics;
using System.Collections;

namespace ME.Ut
{
	public class XmlEnumerator : System.Collections.IEnumerator
	{
		private System.Xml.XPath.XPathNodeIterator iter;

		public XmlEnumerator( System.Xml.XPath.XPathNodeIterator iter)
		{
			this.iter = iter;
		}
		public object Current { get	{ return ((System.Xml.IHasXmlNode)iter.Current).GetNode(); } }
		
		public bool MoveNext() { return iter.MoveNext(); }
		
		public void Reset() 
		{
			Debug.Assert( false);
		}

		/// <summary>
		/// Returns itself, so one foreach uses up this single pass of the iterator.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return this;
		}	
	}
}
