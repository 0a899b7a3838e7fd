/*
 * Holds the declarations of one CSS rule or inline style and converts between declaration text and
 * typed storage. InitFromStyleString takes the pairs that ParserCss.GetPropsFromStatBody returns
 * and hands each one to SetAttribute. SetAttribute puts known properties into dedicated fields and
 * into four-slot side arrays, expanding shorthands such as border, margin, padding and background
 * on the way; any other name goes into the sorted list arrAttrs. Serialising runs the other way:
 * GetAttrList copies arrAttrs and folds the side arrays back into the shortest shorthand that
 * fits, and GetStyleString joins the result. Clone and MergeFrom both round-trip through that
 * text.
 */
#define DEBUG
using System;
using System.Collections;
using System.IO;
using ME.Ut;
using System.Windows.Forms;
using System.Diagnostics;
using ME.Html;
using ME.Css;

namespace ME.Css 
{
	public class RuleSetInner {
		private string strParentTag = null;
		private string strAzimuth = null;
		// Background
		private string strBackgroundAttachment = null;
		private string strBackgroundColor = null;
		private string strBackgroundImage = null;
		private string strBackgroundPosition = null;
		private string strBackgroundRepeat = null;
		// border
		private string strBorderSpacing = null;
		/// <summary>
		/// These indexes are the order that CSS shorthands use (top, right, bottom, left).
		/// TokensToArray, Get4Value and Store4Value rely on this order when they map token
		/// positions to sides.
		/// </summary>
		const int Top = 0;
		const int Right = 1;
		const int Bottom = 2;
		const int Left = 3;
		/// <summary>
		/// The side suffixes are listed in the same index order as the Top..Left constants.
		/// </summary>
		static string[] arrSides = {"-top", "-right", "-bottom", "-left"};
		/// <summary>
		/// Each side array holds one value per side, indexed by Top..Left. A null slot means that
		/// side was never declared. A slot is not removed when a later declaration leaves it out.
		/// </summary>
		private string[] arrBorderColor = new string[4];
		private string[] arrBorderStyle = new string[4];
		private string[] arrBorderWidth = new string[4];
		// cursor
		private string strCursor = null;
		// padding
		private string[] arrPadding = new string[4];
		// position
		private string strPosition = null;
		// margin
		private string[] arrMargin = new string[4];
		// Ostatní atrybuty
		private SortedList arrAttrs = new SortedList();

		/// <summary>
		/// These are the property names whose values can hold a url(...) reference. GetURLFromValue
		/// extracts that reference from a value.
		/// </summary>
		static public string[] CouldContainURL = 
			{"background-image", "content", "cue-after", "cue-before", "cursor", "list-style-image", "play-during"}; 

		/// <summary>
		/// Starts with no parent tag and no declarations.
		/// </summary>
		public RuleSetInner() {
			strParentTag = null;
		}

		/// <summary>
		/// Records the element's tag name, then parses strStyle as a declaration body, with no
		/// braces, into the fields.
		/// </summary>
		public RuleSetInner(Element elem, string strStyle) {
			strParentTag = elem.TagName;
			InitFromStyleString(strStyle);
		}

		/// <summary>
		/// The text is rebuilt on every read. GetAttrList calls ResetStupidValues, so reading this
		/// property can also clear a cursor of "auto" and a background position of "top left".
		/// </summary>
		public string StyleString {
			get {
				return GetStyleString();
			}
		}

		/// <summary>
		/// The keys come from the serialised list, not from raw storage. If all four border sides
		/// match, the list contains "border" rather than "border-top-width" and the other per-side
		/// names.
		/// </summary>
		public string[] AttributeNames {
			get {
				SortedList arrAttrList = GetAttrList();
				return Ut.List.KeysToArray(arrAttrList, typeof(string)) as string[];
			}
		}

		/// <summary>
		/// The getter goes through GetAttribute. The setter goes through SetAttribute, so
		/// shorthands assigned here are expanded into sides.
		/// </summary>
		public string this[string strName] {
			get {
				return GetAttribute(strName);
			}
			set {
				SetAttribute(strName, value);
			}
		}

		public string BackgroundAttachment {
			get {
				return strBackgroundAttachment;
			}
			set {
				strBackgroundAttachment = value;
			}
		}

		public string BackgroundColor {
			get {
				return strBackgroundColor;
			}
			set {
				strBackgroundColor = value;
			}
		}
		
		public string BackgroundPosition {
			get {
				return strBackgroundPosition;
			}
			set {
				strBackgroundPosition = value;
			}
		}
		
		public string BackgroundRepeat {
			get {
				return strBackgroundRepeat;
			}
			set {
				strBackgroundRepeat = value;
			}
		}
		
		public string BackgroundImage {
			get {
				return strBackgroundImage;
			}
			// Goes through SetBackgroundImage, so "none" clears the image instead of storing the
			// word.
			set {
				SetBackgroundImage(value);
			}
		}
		
		public string BorderLeft {
			get {
				return GetAttribute("border-left");
			}
		}
		
		public string BorderRight {
			get {
				return GetAttribute("border-right");
			}
		}
		
		public string BorderTop {
			get {
				return GetAttribute("border-top");
			}
		}
		
		public string BorderBottom {
			get {
				return GetAttribute("border-bottom");
			}
		}

		/// <summary>
		/// The getter is non-null only when all four widths are equal. The setter expands a value
		/// such as "1px 2px" through TokensToArray into top/bottom = 1px and right/left = 2px.
		/// </summary>
		public string BorderWidth {
			get {
				return GetAttribute("border-width");
			}
			set {
				StoreValue("border-width", value);
			}
		}

		public string BorderTopWidth {
			get {
				return arrBorderWidth[Top];
			}
			set {
				arrBorderWidth[Top] = value;
			}
		}
		
		public string BorderLeftWidth {
			get {
				return arrBorderWidth[Left];
			}
			set {
				arrBorderWidth[Left] = value;
			}
		}

		public string BorderRightWidth {
			get {
				return arrBorderWidth[Right];
			}
			set {
				arrBorderWidth[Right] = value;
			}
		}

		public string BorderBottomWidth {
			get {
				return arrBorderWidth[Bottom];
			}
			set {
				arrBorderWidth[Bottom] = value;
			}
		}

		public string BorderColor {
			get {
				return GetAttribute("border-color");
			}
			set {
				StoreValue("border-color", value);
			}
		}

		/// <summary>
		/// The getter reaches the same slot, arrBorderColor[Top], through GetAttribute's switch.
		/// The setter writes that slot directly.
		/// </summary>
		public string BorderTopColor {
			get {
				return GetAttribute("border-top-color");
			}
			set {
				arrBorderColor[Top] = value;
			}
		}
		
		public string BorderLeftColor {
			get {
				return GetAttribute("border-left-color");
			}
			set {
				arrBorderColor[Left] = value;
			}
		}

		public string BorderRightColor {
			get {
				return GetAttribute("border-right-color");
			}
			set {
				arrBorderColor[Right] = value;
			}
		}

		public string BorderBottomColor {
			get {
				return GetAttribute("border-bottom-color");
			}
			set {
				arrBorderColor[Bottom] = value;
			}
		}

		public string BorderStyle {
			get {
				return GetAttribute("border-style");
			}
			set {
				StoreValue("border-style", value);
			}
		}

		public string BorderTopStyle {
			get {
				return arrBorderStyle[Top];
			}
			set {
				arrBorderStyle[Top] = value;
			}
		}
		
		public string BorderLeftStyle {
			get {
				return arrBorderStyle[Left];
			}
			set {
				arrBorderStyle[Left] = value;
			}
		}

		public string BorderRightStyle {
			get {
				return arrBorderStyle[Right];
			}
			set {
				arrBorderStyle[Right] = value;
			}
		}

		public string BorderBottomStyle {
			get {
				return arrBorderStyle[Bottom];
			}
			set {
				arrBorderStyle[Bottom] = value;
			}
		}
		
		public string ListStyleImage {
			get {
				return GetAttribute("list-style-image");
			}
			set {
				SetListStyleImage(value);
			}
		}

		/// <summary>
		/// text-align is not one of SetAttribute's cases, so the setter stores it in arrAttrs, and
		/// the getter reads it back from there.
		/// </summary>
		public string TextAlign {
			get {
				return arrAttrs["text-align"] as string;
			}
			set {
				StoreValue("text-align", value);
			}
		}

		/// <summary>
		/// The copy is built from StyleString, so it holds only what serialisation emits. The
		/// values ResetStupidValues drops are not carried over, and the copy's parent tag is taken
		/// from elem.
		/// </summary>
		public RuleSetInner Clone(Element elem) {
			return new RuleSetInner(elem, StyleString);
		} 

		/// <summary>Vymaze vsechny deklarace, jako u nove instance.</summary>
		protected void ClearDeclarations() {
			// Replaces every field and array with a fresh empty one, so nothing from an earlier
			// parse leaks into the next one. strParentTag is not touched.
			strAzimuth = strBackgroundAttachment = strBackgroundColor = strBackgroundImage = null;
			strBackgroundPosition = strBackgroundRepeat = strBorderSpacing = strCursor = strPosition = null;
			arrBorderColor = new string[4];
			arrBorderStyle = new string[4];
			arrBorderWidth = new string[4];
			arrPadding = new string[4];
			arrMargin = new string[4];
			arrAttrs = new SortedList();
		}

		protected void InitFromStyleString(string strStyle) {
			// Existing values are not cleared first. Each incoming property overwrites or extends
			// what is already stored, and MergeFrom relies on this.
			foreach(DictionaryEntry nod in ParserCss.GetPropsFromStatBody(strStyle)) {
				SetAttribute(nod.Key as string, nod.Value as string);
			}
		}
		
		/// <summary>
		/// Only the background properties get an alias without a dash, such as "backgroundcolor".
		/// Every other name passes through unchanged, so callers must already use the dashed CSS
		/// form.
		/// </summary>
		protected string NormalizeName(string strName) {
			switch (strName) {
				case "background-attachment":
				case "backgroundattachment":
					return "background-attachment";
				case "background-color":
				case "backgroundcolor":
					return "background-color";
				case "background-image":
				case "backgroundimage":
					return "background-image";
				case "background-position":
				case "backgroundposition":
					return "background-position";
				case "background-repeat":
				case "backgroundrepeat":
					return "background-repeat";
			}
			return strName;
		}

		protected void SetAttribute(string strName, string strValue) {
			// Lower-casing first makes name matching case-insensitive. Values keep their case.
			strName = strName.ToLower();
			// The reversed spellings, such as border-color-left, are rewritten to the standard
			// names before the main switch, because NormalizeName does not know them.
			switch (strName) {
				case "border-color-left":
					strName = "border-left-color";
					break;
				case "border-color-right":
					strName = "border-right-color";
					break;
				case "border-color-top":
					strName = "border-top-color";
					break;
				case "border-color-bottom":
					strName = "border-bottom-color";
					break;
			}
			strName = NormalizeName(strName);
			switch(strName) {
				case "azimuth":
					strAzimuth = strValue;
					break;
				case "background-attachment":
					BackgroundAttachment = strValue;
					break;
				case "background-color":
					BackgroundColor = strValue;
					break;
				case "background-image":
					BackgroundImage = strValue;
					break;
				case "background-position":
					BackgroundPosition = strValue;
					break;
				case "background-repeat":
					BackgroundRepeat = strValue;
					break;
				// The background shorthand is split into its parts by token kind. The parts are
				// stored in the five background fields, and no "background" entry is kept.
				case "background":
					LoadBackgroud(strValue);
					break;
				// border fills all four sides with width, style and color. A part missing from the
				// value leaves that part's existing sides as they were.
				case "border":
					LoadBorder(strValue);
					break;
				case "border-bottom-width":
					arrBorderWidth[Bottom] = strValue;
					break;
				case "border-left-width":
					arrBorderWidth[Left] = strValue;
					break;
				case "border-right-width":
					arrBorderWidth[Right] = strValue;
					break;
				case "border-top-width":
					arrBorderWidth[Top] = strValue;
					break;
				case "border-bottom-style":
					arrBorderStyle[Bottom] = strValue;
					break;
				case "border-left-style":
					arrBorderStyle[Left] = strValue;
					break;
				case "border-right-style":
					arrBorderStyle[Right] = strValue;
					break;
				case "border-top-style":
					arrBorderStyle[Top] = strValue;
					break;
				case "border-bottom-color":
					arrBorderColor[Bottom] = strValue;
					break;
				case "border-left-color":
					arrBorderColor[Left] = strValue;
					break;
				case "border-right-color":
					arrBorderColor[Right] = strValue;
					break;
				case "border-top-color":
					arrBorderColor[Top] = strValue;
					break;
				case "border-bottom":
					LoadBorder3(strValue, Bottom);
					break;
				case "border-left":
					LoadBorder3(strValue, Left);
					break;
				case "border-right":
					LoadBorder3(strValue, Right);
					break;
				case "border-top":
					LoadBorder3(strValue, Top);
					break;
				// The four-side shorthands go through TokensToArray. "1px 2px 3px", for example,
				// sets top 1px, right and left 2px, and bottom 3px.
				case "border-color":
					TokensToArray(strValue, arrBorderColor);
					break;
				case "border-style":
					TokensToArray(strValue, arrBorderStyle);
					break;
				case "border-width":
					TokensToArray(strValue, arrBorderWidth);
					break;
				case "border-spacing":
					strBorderSpacing = strValue;
					break;
				case "cursor":
					strCursor = strValue;
					break;
				case "margin":
					TokensToArray(strValue, arrMargin);
					break;
				case "margin-bottom":
					arrMargin[Bottom] = strValue;
					break;
				case "margin-left":
					arrMargin[Left] = strValue;
					break;
				case "margin-right":
					arrMargin[Right] = strValue;
					break;
				case "margin-top":
					arrMargin[Top] = strValue;
					break;
				case "padding":
					TokensToArray(strValue, arrPadding);
					break;
				case "padding-bottom":
					arrPadding[Bottom] = strValue;
					break;
				case "padding-left":
					arrPadding[Left] = strValue;
					break;
				case "padding-right":
					arrPadding[Right] = strValue;
					break;
				case "padding-top":
					arrPadding[Top] = strValue;
					break;
				case "position":
					strPosition = strValue;
					break;
				// An unknown name is kept verbatim in arrAttrs. A null value removes the entry, so
				// setting null deletes such a property.
				default:
					if (strValue != null) {
						arrAttrs[strName] = strValue;
					} else {
						arrAttrs.Remove(strName);
					}
					break;
			}
		}
		
		public string GetAttribute(string strName) {
			// Lookup uses the same lower-casing and aliases as SetAttribute. It also accepts the
			// reversed border-color-side spellings directly in its cases.
			strName = NormalizeName(strName.ToLower());
			switch(strName) {
				case "azimuth":
					return strAzimuth;
				case "background-attachment":
					return BackgroundAttachment;
				case "background-color":
					return BackgroundColor;
				case "background-image":
					return BackgroundImage;
				case "background-position":
					return BackgroundPosition;
				case "background-repeat":
					return BackgroundRepeat;
				case "background":
					// backgroundAttachment, backgroundColor, backgroundImage, backgroundPosition, backgroundRepeat
					Debug.Assert(false, "Not implemented");
					break;
				// The border text is produced the same way serialisation does it. The result is
				// null when the sides differ, because StoreBorder then writes only per-side keys.
				case "border":
					SortedList arrData = new SortedList();
					StoreBorder(arrData);
					return arrData["border"] as string;
				case "border-bottom-width":
					return BorderBottomWidth;
				case "border-left-width":
					return BorderLeftWidth;
				case "border-right-width":
					return BorderRightWidth;
				case "border-top-width":
					return BorderTopWidth;
				case "border-bottom-style":
					return arrBorderStyle[Bottom];
				case "border-left-style":
					return arrBorderStyle[Left];
				case "border-right-style":
					return arrBorderStyle[Right];
				case "border-top-style":
					return arrBorderStyle[Top];
				case "border-color-bottom":
				case "border-bottom-color":
					return arrBorderColor[Bottom];
				case "border-color-left":
				case "border-left-color":
					return arrBorderColor[Left];
				case "border-color-right":
				case "border-right-color":
					return arrBorderColor[Right];
				case "border-color-top":
				case "border-top-color":
					return arrBorderColor[Top];
				// A side's shorthand is returned only when width, style and color are all set for
				// that side.
				case "border-bottom":
					return GetBorderWSC(Bottom);
				case "border-left":
					return GetBorderWSC(Left);
				case "border-right":
					return GetBorderWSC(Right);
				case "border-top":
					return GetBorderWSC(Top);
				// An array whose slots are all null also counts as homogeneous, so an unset border
				// color returns null through arrBorderColor[Top].
				case "border-color":
					if (!IsHomogenous(arrBorderColor)) return null;
					return arrBorderColor[Top];
				case "border-style":
					if (!IsHomogenous(arrBorderStyle)) return null;
					return arrBorderStyle[Top];
				case "border-width":
					if (!IsHomogenous(arrBorderWidth)) return null;
					return arrBorderWidth[Top];
				case "border-spacing":
					return strBorderSpacing;
				case "cursor":
					return strCursor;
				case "margin":
					// Null unless all four sides are set; otherwise the shortest CSS form, for
					// example 1px/2px/1px/2px gives "1px 2px".
					return Get4Value(arrMargin);
				case "margin-bottom":
					return arrMargin[Bottom];
				case "margin-left":
					return arrMargin[Left];
				case "margin-right":
					return arrMargin[Right];
				case "margin-top":
					return arrMargin[Top];
				case "padding":
					return Get4Value(arrPadding);
				case "padding-bottom":
					return arrPadding[Bottom];
				case "padding-left":
					return arrPadding[Left];
				case "padding-right":
					return arrPadding[Right];
				case "padding-top":
					return arrPadding[Top];
				case "position":
					return strPosition;
				default:
					return arrAttrs[strName] as string;
			}
			return null;
		}
		
		/// <summary>
		/// Properties present in styl overwrite same-named ones here. Properties only this instance
		/// has stay. Values that styl's serialisation drops are not merged.
		/// </summary>
		public void MergeFrom(RuleSetInner styl) {
			InitFromStyleString(styl.StyleString);
		}
		
		/// <summary>
		/// Returns the text between url( and the next ')', without surrounding whitespace and one
		/// quote on each side. For example, "url( 'a.png' )" starts at index 4, skips the space to
		/// 5 and the quote to 6, and ends at 13-1 = 12, back to 11 and then 10, giving "a.png". It
		/// returns null when there is no url( or no closing parenthesis.
		/// </summary>
		public static string GetURLFromValue(string strValue) {
			if (strValue == null) return null;
			int nBeginStart = strValue.IndexOf("url(");
			if (nBeginStart < 0) return null;
			int nEndStart = strValue.IndexOf(')', nBeginStart);
			if (nEndStart < nBeginStart) return null;
			
			int nValueLen = strValue.Length;
			// Posuneme za úvodní text
			nBeginStart += 4;
			// Nenalezneme tzv. WS
			while (nBeginStart < nValueLen && Char.IsWhiteSpace(strValue[nBeginStart])) nBeginStart++;
			// Zkusíme úvodní uvozovky
			if (nBeginStart < nValueLen && strValue[nBeginStart] == '\'' || strValue[nBeginStart] == '"') nBeginStart++;
			
			nEndStart--;
			// Zkusíme najít konec WS
			while (nEndStart > 0 && Char.IsWhiteSpace(strValue[nEndStart])) nEndStart--;
			// Zkusíme uvozovky
			if (nEndStart > 0 && strValue[nEndStart] == '\'' || strValue[nEndStart] == '"') nEndStart--;
			
			// Zkusíme, že je něco opravdu zajímavé
			if (nBeginStart > nEndStart) return null;
			return strValue.Substring(nBeginStart, nEndStart-nBeginStart+1); 
		}
		
		/// <summary>
		/// A non-null value goes through SetAttribute, so shorthands are expanded. A null value
		/// only removes the arrAttrs entry with that exact name.
		/// </summary>
		private void StoreValue(string strName, string strValue) {
			if (strValue != null) SetAttribute(strName, strValue);
			else arrAttrs.Remove(strName);
		}
		
		private SortedList GetAttrList() {
			// Works on a copy so that callers cannot change arrAttrs. The keys are strings in a
			// SortedList, so the output is in sorted key order. The call to ResetStupidValues
			// comes before the fields are read.
			SortedList arrData = new SortedList(arrAttrs);
			string[] arrSingleNames = {"azimuth", "border-spacing", "cursor"};
			// V Atributech nic hromadného není
			ResetStupidValues();
			
			foreach(string strName in arrSingleNames) {
				string strValue = GetAttribute(strName);
				if (strValue != null) arrData[strName] = strValue;
			}
			// ostatní hromadné záležitosti
			StoreBackground(arrData);
			StoreBorder(arrData);
			Store4Value("padding", arrPadding, "", arrData);
			Store4Value("margin", arrMargin, "", arrData);
			StorePosition(arrData);
			
			return arrData;
		}
		
		protected void ResetStupidValues() {
			// These two values are dropped from the fields themselves, not only from the output,
			// so later reads see null.
			if (strCursor == "auto") strCursor = null;
			if (strBackgroundPosition == "top left" || strBackgroundPosition == "left top") strBackgroundPosition = null;
		}
		
		/// <summary>
		/// Each part that Get3Border found is copied to all four sides. With "solid", for example,
		/// only the style slots change.
		/// </summary>
		protected void LoadBorder(string strValue) {
			string strWidth, strStyle, strColor;
			Get3Border(strValue, out strWidth, out strStyle, out strColor);
			for(int i=0; i<4; i++) {
				SetValue(arrBorderWidth, i, strWidth);
				SetValue(arrBorderStyle, i, strStyle);
				SetValue(arrBorderColor, i, strColor);
			}
		}

		protected void LoadBorder3(string strValue, int nIdx) {
			string strWidth, strStyle, strColor;
			Get3Border(strValue, out strWidth, out strStyle, out strColor);
			SetValue(arrBorderWidth, nIdx, strWidth);
			SetValue(arrBorderStyle, nIdx, strStyle);
			SetValue(arrBorderColor, nIdx, strColor);
		}

		/// <summary>
		/// Only parts that are set are written, always as separate longhand keys and never as one
		/// background value.
		/// </summary>
		protected void StoreBackground(SortedList arrData) {
			if (BackgroundAttachment != null) arrData["background-attachment"] = BackgroundAttachment;
			if (BackgroundColor != null) arrData["background-color"] = BackgroundColor;
			if (BackgroundImage != null) arrData["background-image"] = BackgroundImage;
			if (BackgroundPosition != null) arrData["background-position"] = BackgroundPosition;
			if (BackgroundRepeat != null) arrData["background-repeat"] = BackgroundRepeat;
		}
		
		protected void StorePosition(SortedList arrData) {
			if (strPosition != null) arrData["position"] = strPosition;
		}
		
		protected void StoreBorder(SortedList arrData) {
			// Folding into one border value is possible only when width, style and color are each
			// equal on all four sides.
			bool bIsWidth = IsHomogenous(arrBorderWidth);
			bool bIsStyle = IsHomogenous(arrBorderStyle);
			bool bIsColor = IsHomogenous(arrBorderColor);
			if (bIsWidth && bIsStyle && bIsColor) {
				// Je trasně homogenní. Mám zapsat do Border
				string strBorderWidth = GetCommonValue(arrBorderWidth);
				string strBorderStyle= GetCommonValue(arrBorderStyle);
				string strBorderColor = GetCommonValue(arrBorderColor);
				if (strBorderWidth == null && strBorderStyle == null && strBorderColor == null) return; // holt není co dávat
				
				// A zero width or a style of none collapses the whole border to "none", and the
				// color is discarded.
				bool bZeroW = false;
				switch(Ut.Text.ToLower(strBorderWidth)) {
					case "0":
					case "0px":
					case "0pt":
						bZeroW = true;
						break;
				}
				if (Ut.Text.ToLower(strBorderStyle) == "none") bZeroW = true;
				
				string strBorder = null;
				if (bZeroW) {
					strBorder = "none";
				} else {
					// Width null with style "solid" gives null + " solid", which is " solid", and
					// the Trim on output turns it into "solid".
					if (strBorderWidth != null) strBorder = strBorderWidth;
					if (strBorderStyle != null) strBorder += " " + strBorderStyle;
					if (strBorderColor != null) strBorder += " " + strBorderColor;
				}
				if (strBorder != null) arrData["border"] = strBorder.Trim();
			} else {
				// If any of the three differs between sides, each of them is written through
				// Store4Value, either as its own shorthand such as border-width or as per-side
				// keys such as border-top-width.
				Store4Value("border", arrBorderWidth, "-width", arrData);
				Store4Value("border", arrBorderStyle, "-style", arrData);
				Store4Value("border", arrBorderColor, "-color", arrData);
			}
		}
		
		/// <summary>
		/// For example, "url(x.png) left top no-repeat #fff" sets the image, then the position
		/// "left top", then the repeat, and "#fff" falls through to the color.
		/// </summary>
		protected void LoadBackgroud(string strValue) {
			ArrayList arrTokens = GetTokens(strValue);
			foreach (string strToken in arrTokens) {
				if (IsBackgroundImage(strToken)) {
					BackgroundImage = strToken;
				} else if (IsBackgroundPosition(strToken)) {
					// Position tokens are appended to any position already stored, including one
					// from an earlier declaration.
					if (BackgroundPosition == null) BackgroundPosition = strToken;
					else BackgroundPosition = BackgroundPosition + " " + strToken;
				} else if (IsBackgroundRepeat(strToken)) {
					BackgroundRepeat = strToken;
				} else if (IsBackgroundAttachment(strToken)) {
					BackgroundAttachment = strToken;
				} else {
					// Any token that no test recognises becomes the color, so with several such
					// tokens the last one wins.
					BackgroundColor = strToken;
				}
			}
		}

		protected bool IsBackgroundRepeat(string strValue) {
			switch (strValue.ToLower()) {
				case "repeat":
				case "repeat-x":
				case "repeat-y":
				case "no-repeat":
					return true;
			}
			return false;
		}
		
		protected bool IsBackgroundAttachment(string strValue) {
			switch (strValue.ToLower()) {
				case "scroll":
				case "fixed":
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Accepts the five keywords, any value IsLength accepts and any value IsPercetage accepts,
		/// so "10px" and "50%" count as positions.
		/// </summary>
		protected bool IsBackgroundPosition(string strValue) {
			switch (strValue.ToLower()) {
				case "left":
				case "center":
				case "right":
				case "top":
				case "bottom":
					return true;
			}
			if (IsLength(strValue)) return true;
			if (IsPercetage(strValue)) return true;
			return false;
		}
		
		private void SetBackgroundImage(string strValue) {
			// Null clears the image.
			if (strValue == null) {
				strBackgroundImage = null;
				return;
			}
			// The comparison uses the value after Ut.File.PurifyPath and lower-casing, while the
			// original text is what gets stored. The value "none" also defaults the background
			// color to transparent when no color is set.
			string strPureValue = Ut.File.PurifyPath(strValue).ToLower();
			if (strPureValue == "none" || strPureValue.EndsWith("images/none")) {
				strBackgroundImage = null;
				if (strBackgroundColor == null) strBackgroundColor = "transparent";
			}
			else strBackgroundImage = strValue;
		}
		
		private void SetListStyleImage(string strValue) {
			// Null removes the property.
			if (strValue == null) {
				arrAttrs.Remove("list-style-image");
				return;
			}
			arrAttrs["list-style-image"] = strValue;
		}
		
		/// <summary>
		/// Checked before the position, repeat and attachment tests in LoadBackgroud, so "none" in
		/// a background value is always taken as the image.
		/// </summary>
		protected bool IsBackgroundImage(string strValue) {
			strValue = strValue.ToLower();
			return strValue == "none" || strValue.StartsWith("url(");
		}
		
		/// <summary>
		/// Tokens are classed in the order style, width, color. Any token that is neither a style
		/// nor a width is taken as the color, and when there are repeats the last one wins.
		/// </summary>
		protected void Get3Border(string strValue, out string strWidth, out string strStyle, out string strColor) {
			strWidth = null;
			strStyle = null;
			strColor = null;
			ArrayList arrTokens = GetTokens(strValue);
			foreach(string strToken in arrTokens) {
				if (IsStyle(strToken)) {
					strStyle = strToken;
				} else if (IsWidth(strToken)) {
					strWidth = strToken;
				} else {
					strColor = strToken;
				}
			}
		}
		
		protected bool IsStyle(string strValue) {
			switch (strValue.ToLower()) {
				case "none":
				case "hidden":
				case "dotted":
				case "dashed":
				case "solid":
				case "double":
				case "groove":
				case "ridge":
				case "inset":
				case "outset":
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Lower-casing before IsLength lets "10PX" pass, because the unit suffix test is
		/// case-sensitive.
		/// </summary>
		protected bool IsWidth(string strValue) {
			strValue = strValue.ToLower();
			switch (strValue) {
				case "thin":
				case "medium":
				case "thick":
					return true;
			}
			return IsLength(strValue);
		}
		
		/// <summary>
		/// Obsahuje numerickou hodnotu a ukončení jednotek
		/// </summary>
		protected bool IsLength(string strValue)
		{
			// Requires a leading digit and a digit or space just before a two-letter unit. For
			// example, "10px" has the character '0' at index 1 and ends with px, so it is
			// accepted. A string that Ut.Text.IsPureNumber accepts is also treated as a length.
			if (strValue.Length >= 3 && Char.IsDigit(strValue[0])) 
			{
				char ch = strValue[strValue.Length-3];
				if (Char.IsDigit(ch) || ch == ' ') {
					if (strValue.EndsWith("em")
					    || strValue.EndsWith("px")
					    || strValue.EndsWith("ex")
					    || strValue.EndsWith("in")
					    || strValue.EndsWith("cm")
					    || strValue.EndsWith("mm")
					    || strValue.EndsWith("pt")
					    || strValue.EndsWith("pc")) return true;
				}
			}
			if (Ut.Text.IsPureNumber(strValue)) return true;
			return false;
		}

		/// <summary>
		/// Obsahuje numerickou hodnotu a ukončení procent
		/// </summary>
		protected bool IsPercetage(string strValue)
		{
			// "50%" has the character '0' before the percent sign and is accepted. A value
			// accepted by Ut.Text.IsPureNumber also passes.
			if (strValue.Length >= 2 && Char.IsDigit(strValue[0])) 
			{
				char ch = strValue[strValue.Length-2];
				if (Char.IsDigit(ch) || ch == ' ') {
					if (strValue.EndsWith("%")) return true;
				}
			}
			if (Ut.Text.IsPureNumber(strValue)) return true;
			return false;
		}
		
		/// <summary>
		/// A null value leaves the slot unchanged. This is how a partial shorthand keeps the
		/// earlier values of the parts it omits.
		/// </summary>
		protected void SetValue(string[] arrData, int nPos, string strValue) {
			if (strValue != null) {
				arrData[nPos] = strValue;
			}
		}
		
		// Inteligentní převod hodnot
		protected string Get4Value(string[] arrData) {
			// Returns null when every side is null. Otherwise the forms are tried from shortest to
			// longest: top=bottom=10px with left=right=2em gives "10px 2em".
			if (! IsNotNull(arrData)) return null;
			string strValue = GetCommonValue(arrData);
			// pokud jsou všechny stejné, tak to dám
			if (strValue != null) return strValue;
			// padding: 10px 2em 0
			if (arrData[Top] == arrData[Bottom] && arrData[Left] == arrData[Right]
				&& arrData[Top] != null && arrData[Left] != null) 
				return arrData[Top] + " " + arrData[Left];
			// padding: 2em 1em 3em
			if (arrData[Left] == arrData[Right] 
				&& arrData[Top] != null && arrData[Bottom] != null && arrData[Left] != null) 
				return arrData[Top] + " " + arrData[Left] + " " + arrData[Bottom];
			// padding: 2em 1em 3em 4em; with a side unset no shorthand fits
			if (Array.IndexOf(arrData, null) >= 0) return null;
			return arrData[Top] + " " + arrData[Right] + " " + arrData[Bottom] + " " + arrData[Left];
		}
		
		/// <summary>
		/// This is the same search as Get4Value, but the result goes into arrOut. When no shorthand
		/// fits, each set side gets its own key. With only the top border width at 1px, for
		/// example, the only key written is "border-top-width".
		/// </summary>
		protected void Store4Value(string strBegin, string[] arrData, string strEnd, SortedList arrOut) {
			if (! IsNotNull(arrData)) return;
			string strValue = GetCommonValue(arrData);
			// pokud jsou všechny stejné, tak to dám
			if (strValue != null) arrOut[strBegin+strEnd] = strValue;
			// padding: 10px 2em 0
			else if (arrData[Top] == arrData[Bottom] && arrData[Left] == arrData[Right]
				&& arrData[Top] != null && arrData[Left] != null) 
				arrOut[strBegin+strEnd] = arrData[Top] + " " + arrData[Left];
			// padding: 2em 1em 3em
			else if (arrData[Left] == arrData[Right] 
				&& arrData[Top] != null && arrData[Bottom] != null && arrData[Left] != null) 
				arrOut[strBegin+strEnd] = arrData[Top] + " " + arrData[Left] + " " + arrData[Bottom];
			// padding: 2em 1em 3em 4em
			else {
				// Na pozicích mohou být hodnoty, nemusí být
				if (arrData[Top] != null) arrOut[strBegin+"-top"+strEnd] = arrData[Top];
				if (arrData[Right] != null) arrOut[strBegin+"-right"+strEnd] = arrData[Right];
				if (arrData[Bottom] != null) arrOut[strBegin+"-bottom"+strEnd] = arrData[Bottom];
				if (arrData[Left] != null) arrOut[strBegin+"-left"+strEnd] = arrData[Left];
			}
		}
		
		// GetCommonValue
		// If all values are the same, return value
		// Else return null
		protected string GetCommonValue(string[] arrData) {
			// Equality is string value equality. If all four slots are null, the result is null,
			// the same as when they differ.
			string strFirstValue = arrData[0];
			foreach(string str in arrData) if (str != strFirstValue) return null;
			return strFirstValue;
		}
		
		// IsHomogenous
		// Return true if all values are the same
		protected bool IsHomogenous(string[] arrData) {
			// Four null slots count as homogeneous.
			string strFirstValue = arrData[0];
			foreach(string str in arrData) if (str != strFirstValue) return false;
			return true;
		}
		
		// IsNotNull
		protected bool IsNotNull(string[] arrData) {
			// The result is true as soon as one slot has a value.
			foreach(string str in arrData) if (str != null) return true;
			return false;
		}
		
		// Nastav všem hodnoty na...
		protected void Set(bool[] arrData, bool bValue) {
			for (int i=0; i<arrData.Length; i++) {
				arrData[i] = bValue;
			}
		}
		
		// <border-top-width> || <border-style> || <border-color>
		private string GetBorderWSC(int nSide) {
			// Any unset part makes the whole side null, so the result is always three
			// space-separated parts.
			if (arrBorderWidth[nSide] == null 
				|| arrBorderStyle[nSide] == null 
				|| arrBorderColor[nSide] == null) return null;
			return Ut.Text.SureString(arrBorderWidth[nSide])
				 	+ " " + Ut.Text.SureString(arrBorderStyle[nSide])
				 	+ " " + Ut.Text.SureString(arrBorderColor[nSide]);
		}
		
		protected void TokensToArray(string strStyle, string[] arrData) {
				// A null or empty value leaves the array unchanged, unlike a single token, which
				// overwrites all four sides.
				if (strStyle==null || strStyle=="") return;
			Debug.Assert(arrData.Length == 4);
			
			ArrayList arrList = GetTokens(strStyle);
			
			// A value with more than four tokens matches no case and leaves the array unchanged.
			switch (arrList.Count) {
				case 0:
					break;
				case 1:
					arrData[Top] = arrData[Right] = arrData[Bottom] = arrData[Left] = arrList[0] as string;
					break;
				case 2:
					arrData[Top] = arrData[Bottom] = arrList[0] as string;
					arrData[Right] = arrData[Left] = arrList[1] as string;
					break;
				case 3:
					arrData[Top] = arrList[0] as string;
					arrData[Right] = arrData[Left] = arrList[1] as string;
					arrData[Bottom] = arrList[2] as string;
					break;
				case 4:
					arrData[Top] = arrList[0] as string;
					arrData[Right] = arrList[1] as string;
					arrData[Bottom] = arrList[2] as string;
					arrData[Left] = arrList[3] as string;
					break;
			}
		}
		
		// prvek: hodnota, oddělovač: mezera
		protected string GetStyleString() {
			// This is the text behind StyleString, built from the folded property list.
			SortedList arrData = GetAttrList();
			return GetStyleString(arrData);
		}
		
		protected string GetStyleString(SortedList arrData) {
			// Each pair becomes "name: value; ", and the trailing space is trimmed. For example,
			// color red and margin 0 give "color: red; margin: 0;". An empty list gives null
			// rather than an empty string.
			string str = "";
			foreach(DictionaryEntry node in arrData) {
				string strName = node.Key as string;
				string strValue = node.Value as string;
				str = str + strName + ": " + strValue + "; ";
			}
			str = str.TrimEnd();
			if (str == "") return null;
			else return str;
		}
		
		/// <summary>
		/// Splits on whitespace, except that a function token such as url( or rgb( runs to the closing
		/// parenthesis, so spaces inside a URL or between a color's numbers stay in one token.
		/// </summary>
		protected ArrayList GetTokens(string strValue) {
			// A null value gives an empty list, so callers can loop over the result without a
			// check.
			ArrayList arrTokens = new ArrayList();
			if (strValue == null) return arrTokens;
			int nPos = 0;
			int nLen = strValue.Length;
			
			while (true) {
				// nech mezery
				while (nPos < nLen && Char.IsWhiteSpace(strValue[nPos])) nPos++;
				if (nPos >= nLen) return arrTokens;
				int nTokenEnd = nPos;
				// Pokud je to URL nebo jiná funkce (rgb(, rgba(...), tak tam mu chci podstrkovat rovnou všechno
				int nName = nTokenEnd;
				while (nName < nLen && (Char.IsLetter(strValue[nName]) || strValue[nName] == '-')) nName++;
				// A run of letters or dashes directly followed by '(' starts a function token.
				// Scanning then jumps to the ')', so "rgb(1, 2, 3)" stays one token. Without a ')'
				// the token runs to the end of the value.
				if (nName > nTokenEnd && nName < nLen && strValue[nName] == '(') {
					nTokenEnd = nName;
					while (nTokenEnd < nLen && strValue[nTokenEnd] != ')') nTokenEnd++; // není dovolen odpad uprostřed
				}
				// najdi další mezeru
				while (nTokenEnd < nLen && ! Char.IsWhiteSpace(strValue[nTokenEnd])) {
					nTokenEnd++;
				}
				// After a function's ')', the scan goes on to the next whitespace, so text stuck
				// to the parenthesis stays part of the same token.
				arrTokens.Add(strValue.Substring(nPos, nTokenEnd-nPos));
				nPos = nTokenEnd;
			}
		}
	}
}
