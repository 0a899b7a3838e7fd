/*
 * Static helpers for object, list, string, byte and char arrays: property-keyed sorting,
 * element-by-element equality checks, common prefix and suffix lengths, char array splicing, and
 * reading one row of a two-dimensional Array as strings, objects or a header-keyed SortedList. The
 * methods don't depend on each other, except that Join copies through Copy, and none of them keeps
 * state.
 */
using System;
using System.Collections;
using System.Reflection;

namespace ME.Ut 
{
	public class Arrays
	{
		/// <summary>
		/// Reads the named property from every element into a parallel key array, then
		/// Array.Sort(keys, items) reorders arrData in place by those keys; the keys must be
		/// mutually comparable or the sort throws InvalidOperationException.
		/// </summary>
		public static void Sort (object[] arrData, Type type, string strPropName)
		{
			PropertyInfo propInf = type.GetProperty (strPropName);
			if (propInf == null)
				throw new ArgumentException ("Typ " + type.FullName + " neobsahuje property \"" + strPropName + "\"");

			object[] arrSortObj = new object [arrData.Length];
			for (int i=0; i < arrData.Length; i++)
				arrSortObj[i] = propInf.GetValue (arrData[i], null);

			Array.Sort (arrSortObj, arrData);
		}

		public static bool Equal (ArrayList arrA, ArrayList arrB)
		{
			if (arrA.Count != arrB.Count)
				return false;
			
			// Elements are typed object here, so != compares references, not values.
			for (int i=0; i < arrA.Count; i++)
				if (arrA[i] != arrB[i])
					return false;
			
			return true;
		}

		public static bool EqualInt (ArrayList arrA, ArrayList arrB)
		{
			if (arrA.Count != arrB.Count)
				return false;
			
			// Unboxes each element, so any element that is not a boxed int throws
			// InvalidCastException.
			for (int i=0; i < arrA.Count; i++)
				if ((int) arrA[i] != (int) arrB[i])
					return false;
			
			return true;
		}

		public static bool Equal (string[] arrA, string[] arrB)
		{
			if (arrA.Length != arrB.Length)
				return false;
			
			for (int i=0; i < arrA.Length; i++)
				if (arrA[i] != arrB[i])
					return false;
			
			return true;
		}

		public static bool Equal (int[] arrA, int[] arrB)
		{
			if (arrA.Length != arrB.Length)
				return false;
			
			for (int i=0; i < arrA.Length; i++)
				if (arrA[i] != arrB[i])
					return false;
			
			return true;
		}

		public static bool Equal (byte[] arrA, byte[] arrB)
		{
			if (arrA.Length != arrB.Length)
				return false;
			
			for (int i=0; i < arrA.Length; i++)
				if (arrA[i] != arrB[i])
					return false;
			
			return true;
		}

		public static bool Equal (SortedList a, SortedList b)
		{
			if (a.Count != b.Count)
				return false;
			
			// Looks up every key of a in b; a key that b lacks yields null from the indexer, so it
			// matches only a null value in a.
			foreach (DictionaryEntry entryA in a) 
			{
				object valB = b [entryA.Key];

				if (valB != entryA.Value)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the length of the common prefix, e.g. "abcx" and "abyz" give 2; a null argument
		/// gives 0.
		/// </summary>
		public static int GetBeginningEqualLength (char[] arrA, char[] arrB)
		{
			if (arrA == null || arrB == null)
				return 0;

			int nMaxEquLen = Math.Min (arrA.Length, arrB.Length);
			for (int i=0; i < nMaxEquLen; i++)
				if (arrA[i] != arrB[i])
					return i;

			return nMaxEquLen;
		}


		public static int GetEndingEqualLength (char[] arrA, char[] arrB)
		{
			if (arrA == null || arrB == null)
				return 0;

			int i, j;

			// Walks both arrays backwards from their ends until a mismatch or until either runs
			// out. For "xabc" and "abc" the loop stops at i=0 with j=-1, giving 4-0-1=3.
			for (i = arrA.Length - 1, j = arrB.Length - 1; i >= 0 && j >= 0; i--, j--)
				if (arrA[i] != arrB[j])
					break;

			return arrA.Length - i - 1;
		}

		public static bool Equal (char[] arrA, char[] arrB)
		{
			// Unlike DataEquals, two null arrays are reported as unequal here.
			if (arrA == null || arrB == null)
				return false;
			
			if (arrA.Length != arrB.Length)
				return false;
			
			int nLen = arrA.Length;
            
			for (int i=0; i < nLen; i++)
				if (arrA[i] != arrB[i])
					return false;
			
			return true;
		}

		/// <summary>
		/// Keeps the first nBytesAbove and the last nBytesBelow chars of arrPrev and puts arrMiddle
		/// between them, e.g. "abcdef" with 2 above, "XY" and 1 below gives "abXYf".
		/// </summary>
		public static char[] Join (char[] arrPrev, int nBytesAbove, char[] arrMiddle, int nBytesBelow)
		{
			int nLen = nBytesAbove + arrMiddle.Length + nBytesBelow;
			char[] arrNew = new char [nLen];

			Copy (arrNew, 0, arrPrev, 0, nBytesAbove);
			Copy (arrNew, nBytesAbove, arrMiddle, 0, arrMiddle.Length);
			Copy (arrNew, nBytesAbove + arrMiddle.Length, arrPrev, arrPrev.Length-nBytesBelow, nBytesBelow);

			return arrNew;
		}

		public static void Copy (char[] arrTgt, int nTgtPos, char[] arrSrc, int nSrcPos, int nSrcLen)
		{
			for (int i=0; i < nSrcLen; i++)
				arrTgt [nTgtPos + i] = arrSrc [nSrcPos + i];
		}

		public static char[] CreateNew (char[] arrData, int nStart, int nLength)
		{
			char[] arrNew = new char [nLength];

			for (int i=0; i < nLength; i++)
				arrNew [i] = arrData[i + nStart];

			return arrNew;
		}

		public static bool DataEquals (byte[] arrA, byte[] arrB)
		{
			// Both null counts as equal, exactly one null as unequal, before the lengths are
			// compared.
			if (arrA == null && arrB == null)
				return true;

			if (arrA == null && arrB != null)
				return false;

			if (arrA != null && arrB == null)
				return false;

			if (arrA.Length != arrB.Length)
				return false;

			int nLen = arrA.Length;

			for (int i=0; i < nLen; i++)
				if (arrA[i] != arrB[i])
					return false;
			
			return true;
		}

		public static bool IsRowEmpty (Array arr, int nRadek)
		{
			if (arr.Rank != 2)
				throw new ExceptionMessage ("Pole není dvojrozměrné");

			// Only the second dimension's bounds are read; nRadek is passed straight to GetValue
			// as a first-dimension index, so it must lie within that dimension's own bounds.
			int nFirst = arr.GetLowerBound (1);
			int nLast = arr.GetUpperBound (1);

			for (int i = nFirst; i <= nLast; i++)
			{
				object val = arr.GetValue (nRadek, i);
				if (val != null)
					return false;
			}

			return true;
		}

		public static string[] GetRowStrings (Array arr, int nRadek)
		{
			if (arr.Rank != 2)
				throw new ExceptionMessage ("Pole není dvojrozměrné");

			int nFirst = arr.GetLowerBound (1);
			int nLast = arr.GetUpperBound (1);

			ArrayList arrNew = new ArrayList ();
			for (int i = nFirst; i <= nLast; i++)
			{
				object val = arr.GetValue (nRadek, i);
				// Null cells stay null in the result instead of becoming empty strings, so the
				// result has one entry per column.
				if (val != null)
					arrNew.Add (val.ToString ());
				else
					arrNew.Add (null);
			}

			return arrNew.ToArray (typeof (string)) as string[];
		}

		public static object[] GetRowData (Array arr, int nRadek)
		{
			if (arr.Rank != 2)
				throw new ExceptionMessage ("Pole není dvojrozměrné");

			int nFirst = arr.GetLowerBound (1);
			int nLast = arr.GetUpperBound (1);

			ArrayList arrNew = new ArrayList ();
			for (int i = nFirst; i <= nLast; i++)
			{
				object val = arr.GetValue (nRadek, i);
				arrNew.Add (val);
			}

			return arrNew.ToArray (typeof (object)) as object[];
		}

		public static SortedList GetKeyValuePairsFromRow (Array arr, string[] arrHeader, int nRadek)
		{
			if (arr.Rank != 2)
				throw new ExceptionMessage ("Pole není dvojrozměrné");

			int nFirst = arr.GetLowerBound (1);
			int nLast = arr.GetUpperBound (1);

			// The header needs exactly one name per column; arrHeader is indexed from 0 while the
			// columns may start at another lower bound, hence i-nFirst.
			if (nLast -nFirst + 1 != arrHeader.Length)
				throw new ExceptionMessage ("Hlavička tabulky má jiný počet prvků než řádek");

			SortedList sl = new SortedList ();
			for (int i = nFirst; i <= nLast; i++)
			{
				object val = arr.GetValue (nRadek, i);
				string key = arrHeader[i-nFirst];

				// Columns with a null header are skipped; a repeated header name keeps the value
				// of its last column, and the SortedList orders entries by key rather than by
				// column.
				if (key != null)
                    sl[key] = val;
			}

			return sl;
		}
	}
}
