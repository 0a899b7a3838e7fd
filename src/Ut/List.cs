using System;
using System.Collections;
using System.Collections.Generic;
using ME;
using ME.Ut;


namespace ME.Ut
{
    /// <summary>
    /// Pomocné statické metody pro práci s kolečky atp. StringList,...
    /// </summary>
    public class List
	{
		private List() { }

		// Sjednocení seznamů.
		public static void Add(ArrayList arrList, object [] arrNew)
		{
			// Appends every item, including duplicates, in array order.
			foreach (object obj in arrNew)
			{
				arrList.Add(obj);
			}
		}

		// Průničná množina
		public static ArrayList GetInBoth(string [] arrA, string [] arrB)
		{
			SortedList arrA1 = new SortedList();
			SortedList arrB1 = new SortedList();

			// Assigning through the indexer overwrites a repeated key instead of throwing on it.
			foreach(string strA in arrA)
				arrA1[strA] = strA;
			foreach(string strB in arrB)
				arrB1[strB] = strB;

			return GetInBoth(arrA1, arrB1);
		}
		public static ArrayList GetInBoth(SortedList arrA, SortedList arrB)
		{
			ArrayList arr = new ArrayList();
			foreach(DictionaryEntry entr in arrA)
				if (arrB.ContainsKey(entr.Key)) arr.Add(entr.Value);
			return arr;
		}

		// Vrátí seznam položek v prvním seznamu, které nejsou ve druhém.
		public static ArrayList JustInTheFirst(string [] arrA, string [] arrB)
		{
			SortedList arrA1 = new SortedList();
			SortedList arrB1 = new SortedList();

			foreach(string strA in arrA)
				arrA1[strA] = strA;
			foreach(string strB in arrB)
				arrB1[strB] = strB;

			return JustInTheFirst(arrA1, arrB1);
		}

		public static ArrayList JustInTheFirst(SortedList arrA, SortedList arrB)
		{
			ArrayList arr = new ArrayList();
			foreach(DictionaryEntry entr in arrA)
				if (!arrB.ContainsKey(entr.Key)) arr.Add(entr.Value);
			return arr;
		}

		// Uloží hodnoty pole do setříděného seznamu.
		public static SortedList ArrayToSortedList(Array arrSrc)
		{
			SortedList arrOut = new SortedList();
			foreach(object obj in arrSrc)
				arrOut[obj] = obj;
			return arrOut;
		}

		// Uloží klíče (keys) z kolekce do pole.
		public static Array KeysToArray(SortedList arrInput, Type type)
		{
			ArrayList arrOutput = new ArrayList();
			foreach (DictionaryEntry dics in arrInput)
			{
				arrOutput.Add(dics.Key);
			}
			// Throws if any key cannot be stored in an array of the given type.
			return arrOutput.ToArray(type);
		}

		// Uloží hodnoty (values) z kolekce do pole.
		public static Array ValuesToArray (SortedList arrInput, Type type)
		{
			ArrayList arrOutput = new ArrayList();
			foreach (DictionaryEntry dics in arrInput)
			{
				arrOutput.Add(dics.Value);
			}
			return arrOutput.ToArray(type);
		}

		/// <summary>
		/// Vrací TRUE jestlize jsou vsechny prvky seznamu identicke. (Sémantika string)
		/// </summary>
		public static bool AreAllIdentical(string[] arrData)
		{
            // An empty array counts as not identical.
            if (arrData.Length == 0)
                return false;
			string strFirst = arrData[0];
			foreach(string strItem in arrData)
			{
				// For strings, != compares contents, not references.
				if (strItem != strFirst)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Vrací TRUE jestlize jsou vsechny prvky seznamu identicke.
		/// </summary>
		public static bool AreAllIdentical(ArrayList arrData)
		{
			if (arrData.Count == 0)
				return false;
			object objFirst = arrData[0];
			foreach(object objItem in arrData)
			{
				if (objItem != objFirst)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Prida hodnotu prislusejici danemu klici, pokud jiz nejaka existuje.
		/// </summary>
		public static void Add (SortedList arrList, object objKey, decimal decValue)
		{
			// A missing key and a key stored with a null value are both treated as absent. An
			// existing value must be a decimal or the cast throws.
			if (arrList[objKey] != null)
				arrList[objKey] = decValue + (decimal)arrList[objKey];
			else
				arrList[objKey] = decValue;
		}

		/// <summary>
		/// Vrací sjednocení 2 SortedList.
		/// </summary>
		public static SortedList Join(SortedList arrMaster, SortedList arrSecond)
		{
			SortedList arrNew = new SortedList (arrMaster);
			foreach(DictionaryEntry valItem in arrSecond)
			{
				if (!arrMaster.ContainsKey(valItem.Key))
				{
					arrNew.Add(valItem.Key, valItem.Value);
				}
			}
			return arrNew;
		}

		/// <summary>
		/// Vrací TRUE, jestliže je v poli prvek referenčně stejný jako objekt.
		/// </summary>
		public static bool Contains(ArrayList arrList, object obj)
		{
			foreach(object item in arrList)
			{
				if (item == obj)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Throws InvalidCastException if the list holds a non-string item.
		/// </summary>
		public static bool Contains(ArrayList arrList, string str)
		{
			foreach(string item in arrList)
			{
				if (item == str)
					return true;
			}
			return false;
		}

        /// <summary>
		/// Insert the object to a sorted tree, first it could be necessary
		/// to remove it.
		/// </summary>
        public static void AddOrReplace(object objKey, object objValue, SortedList arrList)
		{
            // SortedList.Add throws on an existing key, so any old entry is removed first.
            if (arrList.ContainsKey(objKey))
                arrList.Remove(objKey);
			arrList.Add(objKey, objValue);
		}

		/// <summary>
		/// Pokud hodnota není ve seznamu, tak ji přidá.
		/// </summary>
        public static void AddUnique(string str, SortedList arrList)
		{
			if (!arrList.ContainsKey(str))
			{
				arrList.Add(str, null);
			}
		}

		public static void AddUnique(object objKey, SortedList arrList)
		{
			if (!arrList.ContainsKey(objKey))
			{
				arrList.Add(objKey, null);
			}
		}

		/// <summary>
		/// Pokud existuje nějaký prvek v poli, který je referenčně stejný jako objekt, pak ho nepřidá.
		/// </summary>
        public static void AddUnique(object obj, ArrayList arrList)
		{
			foreach(object item in arrList)
			{
				if (item == obj)
					return;
			}
			arrList.Add (obj);
		}
	}
}
