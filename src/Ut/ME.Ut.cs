/*
 * Static helpers are grouped into two classes that cannot be instantiated. Xml runs XPath lookups
 * over XmlDocument and XmlElement trees, finds or creates child nodes, reads and writes CDATA
 * text, and reads attributes. Most document overloads hand off to the root element, so their paths
 * are evaluated relative to that root. GetNodes turns any XPath failure into null, which callers
 * read as "no match". Obj holds value conversions with defaults for null and DBNull, date and
 * number formatting, rounding, reflection access and literal text for database queries. The
 * decimal separator is detected once and cached in a static field, and GetDecimal and
 * ConvertToDecimal rely on it.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Diagnostics;
using System.Collections;
using System.Reflection;

namespace ME.Ut
{
	#region class Xml

	public class Xml
	{
		/// <summary>
		/// The constructor is private, so every member is used statically.
		/// </summary>
		private Xml()
		{
		}

		/// <summary>
		/// Looks only at direct children, in document order. The first child with a matching Name
		/// decides the result: if its NodeType differs from type, an exception is thrown and later
		/// siblings are not checked. Returns null when no child has that name.
		/// </summary>
		public static System.Xml.XmlNode FindChild( System.Xml.XmlNode nodeParent, string strNodeName, System.Xml.XmlNodeType type )
		{
			foreach( System.Xml.XmlNode nd in nodeParent.ChildNodes )
				if( nd.Name == strNodeName )
				{
					if( nd.NodeType != type )
						throw new Exception( "Porušena konzistence dat" );

					return nd;
				}
			return null;
		}

		/// <summary>
		/// strName is an XPath relative to elem. The result is null when nothing matches, when the
		/// first match is not an element, or when the XPath is invalid.
		/// </summary>
		public static string GetFirstElementText( System.Xml.XmlElement elem, string strName )
		{
			System.Xml.XmlElement nd = GetFirstElement( elem, strName );
			if( nd != null )
				return nd.InnerText;
			else
				return null;
		}
		public static string GetFirstElementText( System.Xml.XmlDocument doc, string strName )
		{
			System.Xml.XmlElement nd = GetFirstElement( doc, strName );
			if( nd != null )
				return nd.InnerText;
			else
				return null;
		}
		

		/// <summary>
		/// For CDATA the name plays no part in the search, and the first CDATA child is reused
		/// whatever its name. Other types go through FindChild, which throws on a name match of the
		/// wrong type. A missing node is created with an empty namespace and appended as the last
		/// child, so nodeParent must belong to a document.
		/// </summary>
		public static System.Xml.XmlNode FindOrCreateChild( System.Xml.XmlNode nodeParent, string strChildName, System.Xml.XmlNodeType type )
		{
			System.Xml.XmlNode nodeFound = null;

			switch( type )
			{
				case System.Xml.XmlNodeType.CDATA:
					// najdi CDATA sekci
					foreach( System.Xml.XmlNode nd in nodeParent.ChildNodes )
						if( nd.NodeType == System.Xml.XmlNodeType.CDATA )
						{
							nodeFound = nd;
							// This break leaves only the foreach; the switch's own break follows.
							break;
						}
					break;
				default:
					nodeFound = FindChild( nodeParent, strChildName, type );
					break;
			}

			if( nodeFound == null )
			{
				nodeFound = nodeParent.OwnerDocument.CreateNode( type, strChildName, "" );
				nodeParent.AppendChild( nodeFound );
			}
			return nodeFound;
		}

		public static System.Xml.XmlNode FindOrCreateChild( System.Xml.XmlDocument doc, string strNodePath, string strChildName, System.Xml.XmlNodeType type )
		{
			return FindOrCreateChild( doc.DocumentElement, strNodePath, strChildName, type );
		}
		
		/// <summary>
		/// strNodePath is relative to xmlElem. For CDATA, the first CDATA child of the first node
		/// matching the path is returned. Otherwise "path/childName" is looked up. For example,
		/// with path "a/b" and child "c", "a/b/c" is tried first. If it is missing, exactly one
		/// "a/b" must exist, and a new "c" is appended to it.
		/// </summary>
		public static System.Xml.XmlNode FindOrCreateChild( System.Xml.XmlElement xmlElem, string strNodePath, string strChildName, System.Xml.XmlNodeType type )
		{
			System.Xml.XmlNode nodeFound = null;
			System.Xml.XmlNode nodeParent;

			switch( type )
			{
				case System.Xml.XmlNodeType.CDATA:
					// najdi CDATA sekci
					nodeParent = GetFirstNode( xmlElem, strNodePath );
					if( nodeParent != null )
					{
						foreach( System.Xml.XmlNode nd in nodeParent.ChildNodes )
							if( nd.NodeType == System.Xml.XmlNodeType.CDATA )
								return nd;
					}

					// Reached when no CDATA child exists, and also when the path matched nothing.
					// Creation below then needs a unique parent.
					break;
				default:
					nodeFound = GetFirstNode( xmlElem, strNodePath+"/"+strChildName );
					break;
			}

			if( nodeFound != null )
				return nodeFound;

			// GetUniqueNode throws unless the path selects exactly one node, so a new child is
			// never attached to one of several candidates.
			nodeParent = GetUniqueNode( xmlElem, strNodePath );

			if( nodeFound == null )
			{
				nodeFound = nodeParent.OwnerDocument.CreateNode( type, strChildName, "" );
				nodeParent.AppendChild( nodeFound );
			}
			return nodeFound;
		}

		/// <summary>
		/// A null node is a no-op. Any other node must have a parent, which is checked only by
		/// Debug.Assert in debug builds.
		/// </summary>
		public static void Remove( XmlNode node )
		{
			if( node == null ) return;
			Debug.Assert( node.ParentNode != null );

			node.ParentNode.RemoveChild( node );
		}

		/// <summary>
		/// Returns null for a missing attribute. This lets callers tell an absent attribute from an
		/// empty one.
		/// </summary>
		public static string GetStringAttribute( XmlNode node, string strAttrName )
		{
			XmlNode nd = node.Attributes.GetNamedItem( strAttrName );
			if( nd != null )
			{
				return nd.Value;
			}
			else
				return null;
		}

		/// <summary>
		/// XmlElement.GetAttribute returns "" for a missing attribute, so missing and empty both
		/// yield nDefault. Other text goes through Convert.ToInt32, which throws on non-numeric or
		/// out-of-range text. For example, "12" gives 12.
		/// </summary>
		public static int GetIntAttribute( XmlElement elem, string strAttrName, int nDefault )
		{
			string str = elem.GetAttribute( strAttrName );

			if( str != null && str.Length > 0 )
			{
				return Convert.ToInt32( str );
			}
			else
			{
				return nDefault;
			}
		}

		#region HELPERS
		/// <summary>
		/// Only works for iterators over XmlDocument or XmlNode navigators, whose positions
		/// implement IHasXmlNode. MoveNext must already have returned true.
		/// </summary>
		public static XmlNode GetNodeFromIter( XPathNodeIterator Iter )
		{
			IHasXmlNode HasNode = (IHasXmlNode)Iter.Current;
			return HasNode.GetNode();
		}
		public static XmlElement GetElementFromIter( XPathNodeIterator Iter )
		{
			IHasXmlNode HasNode = (IHasXmlNode)Iter.Current;
			return  (XmlElement)HasNode.GetNode();
		}
		#endregion

		/// <summary>
		/// Only element matches are kept; matched attributes or text nodes are skipped. An invalid
		/// XPath yields an empty array rather than null.
		/// </summary>
		public static XmlElement[] GetNodesArray( XmlDocument doc, string strXPathSelect )
		{
			ArrayList arr = new ArrayList();

			XPathNodeIterator it = GetNodes( doc, strXPathSelect );

			if( it != null )
			{
				while( it.MoveNext() )
				{
					XmlElement elem = GetNodeFromIter( it ) as XmlElement;

					if( elem != null )
						arr.Add( elem );
				}
			}
			return arr.ToArray(typeof(XmlElement)) as XmlElement[];
		}
		public static XmlElement[] GetNodesArray( XmlElement elemParent, string strXPathSelect )
		{
			ArrayList arr = new ArrayList();

			XPathNodeIterator it = GetNodes( elemParent, strXPathSelect );

			if( it != null )
			{
				while( it.MoveNext() )
				{
					XmlElement elem = GetNodeFromIter( it ) as XmlElement;

					if( elem != null )
						arr.Add( elem );
				}
			}
			return arr.ToArray(typeof(XmlElement)) as XmlElement[];
		}

		/// <summary>
		/// Every exception is swallowed. An invalid query therefore yields null, while a valid
		/// query with no matches yields an empty iterator.
		/// </summary>
		public static XPathNodeIterator GetNodes( XmlDocument doc, string strXPathSelect )
		{
			try
			{
				XPathNavigator navigator = doc.CreateNavigator();
				return navigator.Select( strXPathSelect );
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// The root's own attribute is not included, because the walk starts at its children.
		/// Duplicate values are kept, in document order.
		/// </summary>
		public static string[] GetListOfAllAttributes( XmlDocument xmlDoc, string strAttrName )
		{
			ArrayList arr = new ArrayList();
			AddListOfAllAttributes( xmlDoc.DocumentElement, strAttrName, arr );
			return arr.ToArray(typeof(String)) as String[];
		}
		/// <summary>
		/// Pre-order recursion: an element's value, if Text.IsNotEmpty accepts it, is added before
		/// the values of its descendants. Recursion depth equals nesting depth.
		/// </summary>
		public static void AddListOfAllAttributes( XmlElement xmlElem, string strAttrName, ArrayList arrList )
		{
			XmlElement elem;
			string strValue;

			foreach( XmlNode nd in xmlElem.ChildNodes )
			{
				elem = nd as XmlElement;
				if( elem != null )
				{
					strValue = elem.GetAttribute( strAttrName );
					if( Text.IsNotEmpty(strValue) )
						arrList.Add( strValue );

					AddListOfAllAttributes( elem, strAttrName, arrList );
				}
			}

		}

		public static XPathNodeIterator GetNodes( XmlNode node, string strXPathSelect )
		{
			try
			{
				XPathNavigator navigator = node.CreateNavigator();
				return navigator.Select( strXPathSelect );
			}
			catch
			{
				return null;
			}
		}

		public static System.Xml.XmlElement GetFirstElement( XmlDocument doc, string strNodePath )
		{
			return GetFirstNode( doc, strNodePath ) as XmlElement;
		}
		public static System.Xml.XmlElement GetFirstElement( XmlElement elem, string strNodePath )
		{
			return GetFirstNode( elem, strNodePath ) as System.Xml.XmlElement;
		}
		/// <summary>
		/// Returns the first match in document order. Returns null for no match or an invalid path.
		/// </summary>
		public static System.Xml.XmlNode GetFirstNode( XmlElement elem, string strNodePath )
		{
			XPathNodeIterator Iter = Xml.GetNodes( elem, strNodePath);

			if( Iter != null && Iter.MoveNext() )
			{
				return GetNodeFromIter( Iter );
			}
			else
				return null;
		}
		/// <summary>
		/// The path is evaluated with the root element as context. For example, in
		/// &lt;cfg&gt;&lt;a/&gt;&lt;/cfg&gt; the path "a" finds &lt;a&gt;, while the relative
		/// "cfg/a" finds nothing.
		/// </summary>
		public static System.Xml.XmlNode GetFirstNode( XmlDocument doc, string strNodePath )
		{
			return GetFirstNode( doc.DocumentElement, strNodePath );
		}
		public static System.Xml.XmlElement[] GetAllElements( XmlDocument doc, string strNodePath )
		{
			return GetAllElements( doc.DocumentElement, strNodePath );
		}
		/// <summary>
		/// Non-element matches such as attributes are dropped.
		/// </summary>
		public static System.Xml.XmlElement[] GetAllElements( System.Xml.XmlElement elem, string strNodePath )
		{
			ArrayList arr = new ArrayList();
			XPathNodeIterator it = Xml.GetNodes( elem, strNodePath);

			while( it.MoveNext() )
			{
				XmlNode nd = GetNodeFromIter( it );
				if( nd is XmlElement )
					arr.Add( nd );
			}

			return arr.ToArray(typeof(System.Xml.XmlElement)) as System.Xml.XmlElement[];
		}
		public static XmlNode GetUniqueNode( XmlDocument doc, string strNodePath )
		{
			return GetUniqueNode( doc.DocumentElement, strNodePath );
		}
		/// <summary>
		/// Count walks a clone of the iterator, so MoveNext can still position it on the single
		/// match afterwards.
		/// </summary>
		public static XmlNode GetUniqueNode( XmlElement xmlElem, string strNodePath )
		{
			XPathNodeIterator it = Xml.GetNodes( xmlElem, strNodePath);
			if( it.Count != 1 || ! it.MoveNext() )
			{
				throw new Exception( "Nekonzistentní data: " + strNodePath );
			}
			return GetNodeFromIter( it );
		}

		/// <summary>
		/// Always appends a new element, even when one with the same name already exists. The
		/// namespace URI is null.
		/// </summary>
		public static System.Xml.XmlElement AddChildElement( System.Xml.XmlNode nodeParent, string strChildName )
		{
			XmlNode node = nodeParent.OwnerDocument.CreateNode( System.Xml.XmlNodeType.Element, strChildName, null );
			return nodeParent.AppendChild( node ) as XmlElement;
		}

		/// <summary>
		/// Only CDATA children are read; plain text children are ignored. Returns null when no
		/// CDATA child exists.
		/// </summary>
		public static string GetCDATAFromElement( XmlElement elem  )
		{
			foreach( System.Xml.XmlNode nd in elem.ChildNodes )
				if( nd.NodeType == System.Xml.XmlNodeType.CDATA )
				{
					return nd.Value;
				}
			return null;
		}
		public static string GetCDATAFromNode( XmlDocument xmlDoc, string strNodePath )
		{
			return GetCDATAFromNode( xmlDoc.DocumentElement, strNodePath );
		}
		/// <summary>
		/// Appending "/text()" selects the text children of the matched node; the XmlDocument
		/// navigator treats CDATA sections as text. For example, path "note" on
		/// &lt;root&gt;&lt;note&gt;&lt;![CDATA[x]]&gt;&lt;/note&gt;&lt;/root&gt; gives "x". Returns
		/// null when the path or the text is missing.
		/// </summary>
		public static string GetCDATAFromNode( XmlElement xmlElem, string strNodePath )
		{
			strNodePath += "/text()";

			XmlNode xmlNode = GetFirstNode( xmlElem, strNodePath );
			if( xmlNode != null )
					return xmlNode.Value;

			return null;
		}

		public static void SetCDATAToNode( XmlDocument xmlDoc, string strNodePath, string strCDATA )
		{
			SetCDATAToNode( xmlDoc.DocumentElement, strNodePath, strCDATA );
		}
		/// <summary>
		/// Reuses an existing CDATA section under the first node matching the path. Otherwise a
		/// section is created under the node the path uniquely selects, and several or zero matches
		/// throw. Setting Value replaces the section's whole content.
		/// </summary>
		public static void SetCDATAToNode( XmlElement xmlElem, string strNodePath, string strCDATA )
		{
			XmlNode xmlNode = FindOrCreateChild( xmlElem, strNodePath, "#cdata-section", XmlNodeType.CDATA );

			xmlNode.Value = strCDATA;
		
		}

		public static XmlEnumerator SelectNodes( XmlDocument xmlDoc, string strXPathSelect )
		{
			return SelectNodes( xmlDoc.DocumentElement, strXPathSelect );
		}
		/// <summary>
		/// The iterator may be null after an invalid XPath, and it is passed to XmlEnumerator as it
		/// is.
		/// </summary>
		public static XmlEnumerator SelectNodes( XmlElement elem, string strXPathSelect )
		{
			XPathNodeIterator it = GetNodes( elem, strXPathSelect );
			return new XmlEnumerator( it );
		}
	}

	#endregion
}

namespace ME.Ut
{
	public class Obj
	{
		private Obj()
		{
		}

		#region Enum support

		/// <summary>
		/// Sorts an enum's FieldInfo list so the instance field "value__" comes first and the
		/// constants follow in order of underlying value. Both arguments must be FieldInfo.
		/// </summary>
		public class FieldComparer : IComparer
		{
			public int Compare( object objA, object objB )
			{
				FieldInfo fA = objA as FieldInfo;
				FieldInfo fB = objB as FieldInfo;

				if( fA.Name == fB.Name )
					return 0;

				if( fA.Name == "value__" )
					return -1;

				if( fB.Name == "value__" )
					return 1;

				// Only static constants get here, so a null target is enough for GetValue.
				object val1 = fA.GetValue(null);
				object val2 = fB.GetValue(null);

				return Comparer.Default.Compare( val1, val2 );
			}

		}

		/// <summary>
		/// Type.GetFields returns an enum's public constants and its public instance field
		/// "value__". After sorting by value, "value__" is skipped and negative values are dropped.
		/// For example, {A=2, B=-1, C=0} yields [C, A]. The (int) unboxing requires an int-based
		/// enum.
		/// </summary>
		public static object[] GetEnumFields( Type t )
		{
			ArrayList arr = new ArrayList();

			FieldInfo[] fields = t.GetFields();

			Array.Sort( fields, fieldComparer );

			foreach( FieldInfo fInfo in fields )
				if( fInfo.Name != "value__" )
				{
					object enumVal = fInfo.GetValue(null);

					if( (int)enumVal >= 0 )
 					    arr.Add( enumVal );
				}

			return arr.ToArray(typeof(object)) as object[];
		}
		#endregion

		#region Conversions

		/// <summary>
		/// null, DBNull and "" map to DateTime.MinValue. Strings are parsed with the current
		/// culture. A date before year 1900 keeps only its time of day, placed on
		/// DateTime.MinValue.
		/// </summary>
		public static DateTime GetDateTime(object obj)
		{
			if( obj == null || obj is DBNull || obj as string == "" )
				return DateTime.MinValue;
			
			DateTime dt = Convert.ToDateTime(obj);
			if( dt.Year < 1900 )
			{
				DateTime dt1 = DateTime.MinValue;
				return dt1.AddMilliseconds(dt.TimeOfDay.TotalMilliseconds);
			}

			return dt;
		}

		public static bool GetBool(object obj)
		{
			return GetBool(obj, false);
		}
		/// <summary>
		/// The original object goes to Convert.ToBoolean. Strings must therefore read "True" or
		/// "False" in any case, or a FormatException is thrown. Non-zero numbers give true.
		/// </summary>
		public static bool GetBool(object obj, bool bDefault)
		{
			if( obj == null || obj is DBNull )
				return bDefault;

			string str = obj.ToString();
			if( Text.IsEmpty( str ) )
				return bDefault;

			return Convert.ToBoolean(obj);
		}
	
		/// <summary>
		/// A one-character string whose code is 8211 returns -1. Ordinary and non-breaking spaces
		/// are stripped before parsing, so "1 234" gives 1234. A null strData throws.
		/// </summary>
		public static int ParseInt(string strData)
		{
			if( strData.Length == 1 && strData[0] == 8211 )
				return -1;

			strData = strData.Replace( " ", "" );
			strData = strData.Replace( "\u00A0", "" );

			return Int32.Parse(strData);
		}
	
		public static int GetInt(object obj)
		{
			return GetInt(obj, 0);
		}

		/// <summary>
		/// Convert.ToInt32 rounds floating values to the nearest even number, so 2.5 gives 2 and
		/// 3.5 gives 4.
		/// </summary>
		public static int GetInt(object obj, int nDefault)
		{
			if( obj == null || obj is DBNull )
				return nDefault;
			
			string str = obj.ToString();
			if( Text.IsEmpty( str ) )
				return nDefault;

			return Convert.ToInt32(obj);
		}

		/// <summary>
		/// Zero maps to null; any other value is returned boxed.
		/// </summary>
		public static object GetRefOrNull(int nVal)
		{
			if( nVal == 0 )
				return null;

			return nVal;
		}

		public static long GetLong(object obj)
		{
			return GetLong(obj, 0);
		}
		public static long GetLong(object obj, long nDefault)
		{
			if( obj == null || obj is DBNull )
				return nDefault;

			string str = obj.ToString();
			if( Text.IsEmpty( str ) )
				return nDefault;

			return Convert.ToInt64(obj);
		}

		public static decimal GetDecimal(object obj)
		{
			return GetDecimal(obj,0);
		}
		/// <summary>
		/// Both '.' and ',' are rewritten to the detected separator before Convert.ToDecimal reads
		/// the text with the current culture. On a comma culture "12.5" becomes "12,5", which is
		/// 12.5. Non-string inputs also take this ToString path.
		/// </summary>
		public static decimal GetDecimal(object obj, decimal decDefault)
		{
			if( obj == null || obj is DBNull )
				return decDefault;

			string str = obj.ToString();
			if( Text.IsEmpty( str ) )
				return decDefault;

			if( str != null )
			{
				switch( DecimalPoint )
				{
					case ',' :
						str = str.Replace( ".", "," );
						break;
					case '.' :
						str = str.Replace( ",", "." );
						break;
				}
				obj = str;
			}
			return Convert.ToDecimal(obj);
		}
		#endregion

		public static bool IsToday( DateTime dtDate )
		{
			return DateEquals( dtDate, DateTime.Today );
		}

		public static bool DateEquals( DateTime dtA, DateTime dtB )
		{
			return dtA.Date == dtB.Date;
		}

		public static object CreateObject( Type type )
		{
			return type.InvokeMember( null, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance | BindingFlags.DeclaredOnly, null, null, null );
		}
	
		/// <summary>
		/// Length decides first, so a shorter array always orders first: [9] against [1,1] gives
		/// -1. For equal lengths the result is the difference at the first differing byte: [1,2]
		/// against [1,5] gives -3.
		/// </summary>
		public static int Compare( byte[] arr1, byte[] arr2 )
		{
			int iRet = arr1.Length - arr2.Length;
			if( iRet != 0 ) return iRet;

			int i, iLen = arr1.Length;
			for( i =0; i < iLen; i++ )
			{
				iRet = arr1[i] - arr2[i];
				if( iRet != 0 )
					return iRet;
			}

			return 0;
		}

		/// <summary>
		/// Snaps to the integer below when the fraction is 0.1 or less, and to the next integer
		/// when it is 0.99 or more. Otherwise the value is unchanged: 5.08 gives 5, 5.995 gives 6,
		/// 5.5 stays. Floor makes the fraction non-negative for negative values too.
		/// </summary>
		public static decimal RoundToNice1(decimal decVal)
		{
			decimal decInt = decimal.Floor( decVal );
			decimal decMore =  decVal - decInt;

			if( decMore <= 0.1m )
				return decInt;
			else if( decMore >= 0.99m )
				return decInt + 1;
			else
				return decVal;

		}

		/// <summary>
		/// Expects "year-month", as produced by GetMonthIdent. Anything other than two
		/// dash-separated parts throws, and non-numeric parts make Int32.Parse throw.
		/// </summary>
		public static DateTime GetFirstDayInMonth( string strMonthIdent )
		{
			string[] arr = Text.SplitToSectionsStr( strMonthIdent, '-');
			if( arr.Length != 2 )
				throw new Exception( "Nesprávný formát MonthIdent" );

			int nY = Int32.Parse( arr[0] );
			int nM = Int32.Parse( arr[1] );

			return new DateTime( nY, nM, 1 ).Date;
		}

		/// <summary>
		/// The month is padded to two digits, so month 3 gives "-03".
		/// </summary>
		public static string GetMonthIdent( DateTime date )
		{
			string strM = date.Month.ToString();
			if( date.Month <= 9 )
				strM = "0"+strM;

			return date.Year.ToString() + "-" + strM;
		}

		/// <summary>
		/// Rounds to the nearest 0.5, with quarter points going up. For example, 3.24 gives 3, 3.25
		/// gives 3.5, 3.74 gives 3.5 and 3.75 gives 4.
		/// </summary>
		public static decimal RoundTo50Hal(decimal decVal)
		{
			decimal decInt = decimal.Floor( decVal );
			decimal decMore =  decVal - decInt;

			if( decMore < 0.25m )
				return decInt;
			else if( decMore < 0.75m )
				return decInt + 0.5m;
			else
				return decInt + 1;
		}

		/// <summary>
		/// 0 gives "". A four-digit number is returned unchanged. A five-digit number is split 3+2,
		/// so 12345 gives "123 45". Any other length throws an ArgumentException.
		/// </summary>
		public static string PSCToString( int nPSC )
		{
			if( nPSC == 0 )
				return "";

			string str = nPSC.ToString();
			if( str.Length == 4 )
				return str;

			if( str.Length != 5 )
				throw new ArgumentException( "Neexistující PSČ: " + str );

			return str.Substring( 0, 3 ) + " " + str.Substring( 3 );
		}

		/// <summary>
		/// Spaces are removed first, so "123 45" gives 12345. Null, non-numeric text and values
		/// outside 10000–99999 all throw.
		/// </summary>
		public static int StringToPSC( string strText )
		{
			if( strText == null )
				throw new Exception( "PSČ není definováno" );

			strText = strText.Trim().Replace( " ", "" );
			int nPSC = Convert.ToInt32( strText );
			if( nPSC < 10000 || nPSC > 99999 )
				throw new Exception( "Chybné PSČ: " + strText );

			return nPSC;
		}

		/// <summary>
		/// Null, or text that Text.IsPureNumber rejects, gives 0. There is no range check, so "123"
		/// gives 123.
		/// </summary>
		public static int StringToPSCSafe( string strText )
		{
			if( strText == null )
				return 0;

			strText = strText.Trim().Replace( " ", "" );
			if( ! Text.IsPureNumber( strText ) )
				return 0;

			return Convert.ToInt32( strText );
		}

		/// <summary>
		/// The first pass sums the lengths to size one char buffer, and the second pass copies into
		/// it. Every element must be a non-null string.
		/// </summary>
		public static string MergeArrayToString( ArrayList arrData )
		{
			int nLen = 0;
			foreach( string str in arrData )
				nLen += str.Length;

			char[] chars = new char[nLen];
			int nPos = 0;
			foreach( string str in arrData )
			{
				str.CopyTo( 0, chars, nPos, str.Length );
				nPos += str.Length;
			}
			return new string( chars );
		}

		/// <summary>
		/// Formats 12.34m with the current culture and keeps whichever of '.' or ',' appears. It
		/// throws when neither or both appear. The value is cached, so later culture changes are
		/// not seen.
		/// </summary>
		private static char DecimalPoint
		{
			get
			{
				if( _cDecimalPoint == '\0' )
				{
					string str = 12.34m.ToString();

					int iDots = Text.CountChars( str, '.' );
					int iKommas = Text.CountChars( str, ',' );
					
					if( iDots + iKommas != 1 )
						throw new Exception( "Neznámý formát desetinné čárky" );

					if( iDots == 1 )
						_cDecimalPoint = '.';
					else
						_cDecimalPoint = ',';
				}
				return _cDecimalPoint;
			}
		}

		private static FieldComparer fieldComparer = new FieldComparer();

		/// <summary>
		/// '\0' marks "not yet detected".
		/// </summary>
		private static char _cDecimalPoint = '\0';
		/// <summary>
		/// A fixed culture makes TrimZeroes use ',' as the decimal separator whatever the current
		/// culture is.
		/// </summary>
		private static IFormatProvider providerCzech = System.Globalization.CultureInfo.CreateSpecificCulture("cs-CZ");

		public static object NullIfZero(int nVal)
		{
			if( nVal == 0 )
				return null;

			return nVal;
		}

		/// <summary>
		/// Formats with the fixed culture, cuts trailing zeros after the ',', and parses again,
		/// which drops the decimal's stored scale. For example, 1.500m becomes "1,500", then "1,5",
		/// then 1.5m. Values without a fraction are returned unchanged.
		/// </summary>
		public static decimal TrimZeroes( decimal decValue )
		{
			string str = decValue.ToString( providerCzech );
			if( str.IndexOf(',') >= 0 )
			{
				for( int i = str.Length-1; i >=0; i-- )
				{
					if( str[i] != '0' )
					{
						str = str.Substring( 0, i+1 );
						decValue = decimal.Parse( str, providerCzech );
						break;
					}
				}
			}
			return decValue;
		}

		/// <summary>
		/// Returns null only when the old value is null and the new value counts as empty, so an
		/// absent value stays absent instead of turning into "". In every other case strNew is
		/// returned unchanged.
		/// </summary>
		public static string NormalizeText( string strNew, string strOld )
		{
			if( strOld == null && Text.IsEmpty(strNew) )
				return null;

			return strNew;
		}

		public static string ToString( object obj )
		{
			if( obj == null )
				return null;
			return obj.ToString();
		}

		public static DateTime GetFirstMonthDay( DateTime dtDate )
		{
			return new DateTime( dtDate.Year, dtDate.Month, 1 );
		}

		/// <summary>
		/// null and "" give 0. Other text must parse, or Convert.ToInt32 throws.
		/// </summary>
		public static int ConvertToInt32( string strValue )
		{
			if( strValue == null || strValue == "" )
				return 0;
			return Convert.ToInt32(strValue);
		}

		/// <summary>
		/// Both separators are rewritten to the detected one. For example, on a '.' culture "1,5"
		/// becomes "1.5", which is 1.5.
		/// </summary>
		public static decimal ConvertToDecimal( string strValue )
		{
			if( strValue == null || strValue == "" )
				return 0;

			switch( DecimalPoint )
			{
				case ',':
					strValue = strValue.Replace( '.', ',' );
					if( strValue == "0,00" )
						return 0;
					break;
				case '.':
					strValue = strValue.Replace( ',', '.' );
					if( strValue == "0,00" )
						return 0;
					break;
			}
			return Convert.ToDecimal( strValue );
		}

		/// <summary>
		/// Days here are 8-hour blocks. For example, 1000 minutes gives 2 blocks (960 minutes) plus
		/// 40 minutes, which is TimeSpan 2.00:40. The span's TotalMinutes therefore differs from
		/// the input.
		/// </summary>
		public static TimeSpan GetSpanFromMinutes( int nMin )
		{
			int nDayM = nMin / (8*60);
			nMin %= (8*60);
			int nHour = nMin / 60;
			int nMinut = nMin % 60;

			return new TimeSpan( nDayM, nHour, nMinut, 0 );
		}

		/// <summary>
		/// Hours are not capped at 24, and minutes are padded to two digits. For example, 125 gives
		/// "2:05" and 1500 gives "25:00".
		/// </summary>
		public static string MinutesToHHMM( long nMinut )
		{
			string strRet = ( nMinut / 60 ) + ":";
			string strRest = ( nMinut % 60 ) + "";
			if( strRest.Length == 2 )
				return strRet + strRest;
			else
				return strRet + "0" + strRest;
		}
		public static string MinutesToHHMMOrNull( int nMinut )
		{
			// Zero maps to null instead of "0:00".
			if( nMinut == 0 ) return null;
			
			string strRet = ( nMinut / 60 ) + ":";
			string strRest = ( nMinut % 60 ) + "";
			if( strRest.Length == 2 )
				return strRet + strRest;
			else
				return strRet + "0" + strRest;
		}

		/// <summary>
		/// An optional leading sign, then digits only, with at least one digit. A lone "-" is
		/// false. There is no length check, so a string too long for Int32 still returns true.
		/// </summary>
		public static bool IsInt( string strStr )
		{
			bool foundNumber = false;
			if( strStr == null || strStr.Length == 0 ) return false;
			int i=0;
			if( strStr[i] == '-' || strStr[i] == '+' )
				i++;
			for( ; i < strStr.Length; i++ )
			{
				if( ! Char.IsDigit(strStr[i]) )
					return false;
				foundNumber = true;
			}

			return foundNumber; 
		}
		/// <summary>
		/// Non-string objects and "" give null. Other strings are trimmed, so a whitespace-only
		/// string gives "" rather than null.
		/// </summary>
		public static string PureString( object objText )
		{
			string strText = objText as string;
			if( strText == null || strText == "" )
				return null;
			return strText.Trim();
		}
		
		#region DPH Calculation Helpers
		/// <summary>
		/// Multiplies by (100 + percent) / 100, then rounds to 2 places. For example, 100 at 21
		/// gives 121.00.
		/// </summary>
		public static decimal WithDPH_Round2( decimal decValue, int nDPHProc )
		{
			return Round2( WithDPH_Presna( decValue, nDPHProc ) );
		}
		public static decimal WithDPH_Presna( decimal decValue, int nDPHProc )
		{
			return decValue * ((100m + (decimal)nDPHProc) / 100m );
		}
		public static decimal Round2( decimal decValue )
		{
			// Math.Round on decimal rounds half to even, so 0.125 gives 0.12 and 0.135 gives 0.14.
			return System.Math.Round( decValue, 2 );
		}

		public static decimal Round0( decimal decValue )
		{
			return System.Math.Round( decValue, 0 );
		}

		#endregion

		#region Decimal tools

		/// <summary>
		/// Rounds half to even (2.5 gives 2), formats with "N" in the current culture, and cuts at
		/// the first ','.
		/// </summary>
		public static string DecToStringNoFrac( decimal decValue )
		{
			decValue = Math.Round( decValue, 0 );
			string str = decValue.ToString("N");
			int nc = str.IndexOf(',');
			if( nc > 0 )
			{
				str = str.Substring( 0, nc );

			}
			return str;
		}

		/// <summary>
		/// Pads so the text always ends with two digits after ','. A value with no ',' gets ",00",
		/// and one with a single digit gets another "0".
		/// </summary>
		public static string MenaToString( decimal decValue )
		{
			decValue = Math.Round( decValue, 2 );
			string str = decValue.ToString("N");
			int nc = str.IndexOf(',');
			if( nc < 0 )
			{
				str += ",00";
			}
			else if( str.Length - nc == 2 )
			{
				str += "0";
			}
			return str;
		}

		/// <summary>
		/// The default DateTime gives "". Day and month are not padded.
		/// </summary>
		public static string DateToString( DateTime dt )
		{
			if( dt == default(DateTime ) )
				return "";

			return dt.Day+"."+ dt.Month+"."+dt.Year;
		}

		public static string DateToStringRev( DateTime dt )
		{
			if( dt == default(DateTime) )
				return "";

			// Month and day are zero-padded to two digits.
			return dt.Year+"-"+ ToStringFill(dt.Month,2)+"-"+ToStringFill(dt.Day,2);
		}

		/// <summary>
		/// Only the Hours component is used, so a span of 1 day and 2 hours gives "02:00:00".
		/// </summary>
		public static string ToHHMMSS( TimeSpan span )
		{
			return ToStringFill(span.Hours,2)+":"+ToStringFill(span.Minutes,2)+":"+ToStringFill(span.Seconds,2);
		}

		/// <summary>
		/// Pads on the left with zeros and never truncates. For example, 7 at width 2 gives "07",
		/// and 123 at width 2 gives "123".
		/// </summary>
		public static string ToStringFill( int nNumber, int nMinSize )
		{
			string str = nNumber.ToString();
			int nLen = nMinSize - str.Length;
			if( nLen > 0 )
			{
				return new string( '0', nLen ) + str;
			}
			else
				return str;
		}
		
		/// <summary>
		/// Empty text gives default(DateTime). Input must be day.month.year. Years 0–19 gain 2000
		/// and years 20–99 gain 1900. Any parse or range failure is rethrown as a general Exception
		/// with the text in its message.
		/// </summary>
		public static DateTime StringToDate( string str )
		{
			if( Text.IsEmpty( str) )
				return default(DateTime);

			str = str.Trim();
			ArrayList arr = Text.SplitToSections( str, '.' );
			if( arr.Count != 3 )
				throw new Exception( "Datum " + str + " je nesprávně zadáno" );

			try
			{
				int nDay = Convert.ToInt32( arr[0] );
				int nMonth = Convert.ToInt32( arr[1] );
				int nYear = Convert.ToInt32( arr[2] );

				if( nYear < 20 ) nYear += 2000;
				else
				if( nYear < 100 ) nYear += 1900;

				return new DateTime( nYear, nMonth, nDay );
			}
			catch
			{
				throw new Exception( "Datum " + str + "je nesprávně zadáno" );
			}
		}

		#endregion

		#region Enum and reflection
		/// <summary>
		/// Only null falls back to objDefault; an unknown name still throws.
		/// </summary>
		public static object StringToEnum( Type t, string strValue, object objDefault )
		{
			if( strValue == null )
				return objDefault;

			return StringToEnum( t, strValue );
		}

		/// <summary>
		/// Matches the name against public fields exactly and case-sensitively, and returns the
		/// boxed enum value.
		/// </summary>
		public static object StringToEnum( Type t, string strValue )
		{
			FieldInfo[] fields = t.GetFields();

			foreach( FieldInfo fInfo in fields )
			{
				if( fInfo.Name == strValue )
					return fInfo.GetValue(null);
			}

			throw new Exception( String.Format( "Can't convert {0} to {1}",
				strValue, t.ToString() ) );
		}

		/// <summary>
		/// Finds public and non-public instance properties by name. A missing property makes
		/// InvokeMember throw.
		/// </summary>
		public static object GetProperty( object obj, string strPropName )
		{
			Type t = obj.GetType();
			return t.InvokeMember( strPropName, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, obj, null );
		}

		public static void SetProperty( object obj, string strPropName, object propValue )
		{
			Type t = obj.GetType();
			t.InvokeMember(strPropName, BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, obj, new object[]{ propValue } );
		}

		/// <summary>
		/// DeclaredOnly limits the lookup to fields declared on the object's runtime type, so
		/// fields of base classes are not found.
		/// </summary>
		public static object GetField( object obj, string strFieldName )
		{
			Type t = obj.GetType();
			return t.InvokeMember(strFieldName, BindingFlags.GetField | BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic , null, obj, null );
		}
		public static void SetField( object obj, string strFieldName, object fieldValue )
		{
			Type t = obj.GetType();
			t.InvokeMember(strFieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetField | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, obj, new object[]{ fieldValue } );
		}
		#endregion

		#region общего назначения методы
		/// <summary>
		/// Unpadded d/m/yyyy. Time is appended only when hour, minute or second is non-zero;
		/// milliseconds are ignored.
		/// </summary>
		public static string GetDateStr( DateTime dt )
		{
			if( dt.Hour == 0 && dt.Minute == 0 && dt.Second == 0 )
				return dt.Day+"/"+dt.Month+"/"+ dt.Year;
			else
				return dt.Day+"/"+dt.Month+"/"+ dt.Year+" "+dt.Hour+":"+dt.Minute+":"+dt.Second;
		}
	
		/// <summary>
		/// The same layout as GetDateStr, but with dots, and DateTime.MinValue gives "".
		/// </summary>
		public static string GetDateTimeString( DateTime dt )
		{
			if( dt == DateTime.MinValue )
				return "";

			if( dt.Hour == 0 && dt.Minute == 0 && dt.Second == 0 )
				return dt.Day+"."+dt.Month+"."+ dt.Year;
			else
				return dt.Day+"."+dt.Month+"."+ dt.Year+" "+dt.Hour+":"+dt.Minute+":"+dt.Second;
		}

		#endregion
		#region методы для работы с БД

		/// <summary>
		/// Reads the property through reflection and formats it with GetDataString.
		/// </summary>
		public static string GetPropertyDB( object obj, string strPropName  )
		{
			object val = ME.Ut.Obj.GetProperty( obj, strPropName );
			return ME.Ut.Obj.GetDataString( val );
		}

		/// <summary>
		/// Wraps the GetDateStr text in a CDate('...') expression.
		/// </summary>
		public static string ConvertForDB( DateTime dtValue )
		{
			return "CDate('" + ME.Ut.Obj.GetDateStr( dtValue ) + "')";
		}
	
		public static string GetDataString( object objValue )
		{
			return GetDataString( objValue, true );
		}
	
		/// <summary>
		/// The branch is chosen by the runtime type's Name, and enums are routed to the string
		/// branch. Strings are wrapped in double quotes unless they contain a double quote, in
		/// which case single quotes are used. If both kinds appear, double quotes become single
		/// quotes: ab gives "ab", a"b gives 'a"b', and a"b'c gives "a'b'c". null, DBNull and the
		/// default DateTime give the text null.
		/// </summary>
		public static string GetDataString( object objValue, bool  bReplaceCarka)
		{
			if( objValue != null )
			{
				string strType = null;

				if( objValue != null ) strType=objValue.GetType().Name;

				if( ME.Ut.Obj.IsEnumType(objValue) )
					strType = "System.Enum";

				switch( strType )
				{	
					case "String" :
					case "System.Enum" :
					{
						string strValue = Convert.ToString( objValue );
						int nDblQuotes = ME.Ut.Text.CountChars( strValue, '\"' );
						int nSngQuotes = ME.Ut.Text.CountChars( strValue, '\'' );

						if( nDblQuotes > 0 && nSngQuotes > 0 )
						{
							strValue = strValue.Replace( '"', '\'' );
							nDblQuotes = 0;
						}

						if( nDblQuotes > 0 )
							return "'" + strValue + "'";
						else
							return "\"" + strValue + "\"";
					}

					case "DateTime" :
					{
						DateTime dtVal = (DateTime)objValue;
						if( dtVal == default(DateTime) )
							return "null";

						string strDate = GetDateStr( dtVal );
						return "\""+strDate+"\"";
					}

					case "Decimal" :
					{
						if( bReplaceCarka )
						{
							// Decimals print with the current culture; when bReplaceCarka is set,
							// ',' is turned into '.'.
							return objValue.ToString().Replace( ',', '.' );
						}
						else
							return objValue.ToString();
					}

					case "DBNull" :
						return "null";

					default :
						return Convert.ToString(objValue );
				}
			}
			else
			{
				return "null";
			}
		}



	
		/// <summary>
		/// Walks the base-type chain looking for a type named "Enum", which every enum value has
		/// through System.Enum.
		/// </summary>
		public static bool IsEnumType( object objValue )
		{
			for( Type t = objValue.GetType(); t != null; t = t.BaseType )
			{
				if( t.Name == "Enum" )
					return true;
			}
			return false;
		}
#endregion

	}

}
