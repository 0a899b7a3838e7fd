/*
 * Strips Office-style markup from a parsed document: Optimize runs RemoveMsoStuff over every
 * element.
 */
using System;
namespace ME.Html
{
	/// <summary>
	/// Summary description for Processing.
	/// </summary>
	public class Processing
	{
		public Processing()
		{
			
		}
		public static void Optimize( Doc doc)
		{
			RemoveMsoStuff( doc);
		}
		static void RemoveMsoStuff( Doc doc)
		{
			string strClass;
			foreach( Element elem in doc.AllElements)
			{
				foreach( string strAttr in elem.AttributeNames)
				{
					if( strAttr.StartsWith("mso"))
						elem.RemoveAttribute(strAttr);
				}
				strClass = elem.GetAttribute("class");
				// Attribute names are matched case-sensitively, but the class value is lowered
				// first, so a class of MsoNormal is removed.
				if( strClass != null && strClass.ToLower().StartsWith("mso"))
					elem.RemoveAttribute("class");
			}
		}
	}
}
