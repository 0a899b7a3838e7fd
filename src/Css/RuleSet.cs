#define DEBUG
using System;
using System.Collections;
using ME.Ut;
using System.Windows.Forms;
using System.Diagnostics;
using ME.Html;

namespace ME.Css 
{
	/// <summary>
	/// A rule: a list of selectors plus the declaration block inherited from RuleSetInner.
	/// </summary>
	public class RuleSet : RuleSetInner {
		public Selector[] Selectors {
			get {
				if (arrSelectors != null) return arrSelectors.ToArray(typeof(Selector)) as Selector[];
				else return new Selector[0];
			}
		}

		private ArrayList arrSelectors = null;

		public RuleSet() : base() {
		}

		/// <summary>
		/// On return nPos is one past the closing brace; Reset clears the selectors and the
		/// declarations of an earlier parse. Returns false when no further rule ('{')
		/// follows nPos, so a caller can loop over a style sheet.
		/// </summary>
		public bool Parse(string strData, ref int nPos) {
			if (nPos >= strData.Length || strData.IndexOf('{', nPos) < 0) return false;
			Reset();
			// Selectory
			ParseSelectors(strData, ref nPos);
			return ParseBlock(strData, ref nPos);
		}

		private void Reset() {
			arrSelectors = new ArrayList();
			ClearDeclarations();
		}

		private void ParseSelectors(string strData, ref int nPos) {
			int nBlockBegin = strData.IndexOf('{', nPos);
			// Parse returns before this when no '{' follows nPos.
			if (nBlockBegin < 0) return;
			string strSelectorText = strData.Substring(nPos, nBlockBegin-nPos);
			string[] arrParsedText = Text.SplitToSectionsStr(strSelectorText, ',');
			foreach(string strSelector in arrParsedText) {
				string strTrimmed = strSelector.Trim();
				if (strTrimmed.Length == 0) continue;
				Selector selector = new Selector();
				selector.Parse(strTrimmed);
				arrSelectors.Add(selector);
			}
			nPos = nBlockBegin;
		}

		private bool ParseBlock(string strData, ref int nPos) {
			Debug.Assert(strData[nPos] == '{');
			int nEnd = strData.IndexOf('}', nPos+1);
			// A missing '}' takes the rest of the text as the block.
			if (nEnd < 0) nEnd = strData.Length;
			string strBlock = strData.Substring(nPos+1, nEnd-nPos-1);
			InitFromStyleString(strBlock);
			nPos = nEnd+1;
			return true;
		}
	}
}
