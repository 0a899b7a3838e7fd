/*
 * Represents one HTML tag as a node in a tree of atoms, holding its tag name, its ordered child
 * atoms and its attributes. It can parse its own content from a character array and write itself
 * back out as HTML. Attributes arrive as raw text and are parsed lazily, the first time an
 * accessor needs them, into a table keyed by lower-case name. Inline style lives apart in a
 * RuleSetInner built on demand from the raw style attribute, and once built it overrides that
 * attribute on output. Parsing runs in ParseFrom, which loops over Parser calls and closes the
 * element early wherever HTML rules imply an end tag. Serialization passes the previously written
 * atom through GetOuterHTML and GetInnerHTML so GetSplitString can decide where line breaks and
 * indentation go.
 */
using System;
using System.Collections;
using System.Text;

using ME.Html;

namespace ME.Html
{
	/// <summary>Implements an atom of type HTML element.</summary>
	public class Element : Atom
	{
		#region Private fields

		/// <summary>
		/// Owning document; used to resolve relative URLs, to read the doctype and
		/// PreserveIncorrectInput flags, and to drop its base cache when a base tag is destroyed.
		/// </summary>
		private Doc                    doc             = null;
		/// <summary>
		/// Stays null until Style is first read. Once built, its StyleString replaces the raw style
		/// attribute in StyleString and GetOuterHTML. Setting the "style" attribute resets it to
		/// null so it is rebuilt from the new text.
		/// </summary>
		private ME.Css.RuleSetInner    css             = null;
		private string                 strTagName      = null;
		/// <summary>
		/// Raw attribute text handed over by the parser. While it is non-null, arrAttribs has not
		/// been built yet; ParseAttribs consumes it and sets it back to null.
		/// </summary>
		private string                 strAttribs      = null;
		private bool                   bIsSelfEnding   = false;
		/// <summary>
		/// Ordered child atoms. Clear sets it to null, and AddData and AddAtom recreate it when
		/// they find it null.
		/// </summary>
		private ArrayList              arrAtoms        = null;
		/// <summary>
		/// Keys are lower-case attribute names. Each value is an Attrib that keeps the name as
		/// written, which is the form GetOuterHTML prints.
		/// </summary>
		private SortedList             arrAttribs      = null;
		private Element                elemParent      = null;
		private bool                   bDestroyed      = false;

		/// <summary>
		/// A null strValue marks an attribute without a value, either parsed without '=' or set by
		/// SetSingleAttribute. CreateKeyValueString then writes the name as the value.
		/// </summary>
		class Attrib
		{
			public string          strOriginalName;
			public string          strValue;

			public Attrib(string strOriginalName, string strValue) {
				this.strOriginalName = strOriginalName;
				this.strValue = strValue;
			}
		}
		#endregion

		#region Public properties

		public string          HREF {
			get {
				return GetAttribute("href");
			}
			set {
				SetAttribute("href", value);
			}
		}

		public string          CLASS {
			get {
				return GetAttribute("class");
			}
			set {
				SetAttribute("class", value);
			}
		}

		public string          SRC {
			get {
				return GetAttribute("src");
			}
			set {
				SetAttribute("src", value);
			}
		}

		/// <summary>
		/// The raw src value passed through the document's base URL resolution.
		/// </summary>
		public string          SRC_Absolute {
			get {
				return doc.MakeURLAbsolute(this.SRC);
			}
		}

		/// <summary>
		/// Parses the effective WIDTH, whether it comes from CSS or the attribute, into an integer
		/// and discards the unit string.
		/// </summary>
		public int             WIDTH_INT {
			get {
				string strUnit = null;
				return Ut.Units.ReadNumberAndUnitInt(WIDTH, out strUnit);
			}
		}

		public int             HEIGHT_INT {
			get {
				string strUnit = null;
				return Ut.Units.ReadNumberAndUnitInt(HEIGHT, out strUnit);
			}
		}

		/// <summary>
		/// Inline CSS wins over the plain attribute, so style="width:50%" width="100" reads "50%".
		/// Reading Style here builds the css object as a side effect.
		/// </summary>
		public string          WIDTH {
			get {
				string str = Style["width"];
				if (str == null) str = this["width"];
				return str;
			}

			// Writes the plain attribute only when CSS has no width and the attribute already
			// exists. Otherwise the value goes into CSS, so an element with neither gets a style
			// width.
			set {
				string str = Style["width"];
				if (str == null && this["width"] != null) this["width"] = value;
				else                                      Style["width"] = value;
			}
		}

		/// <summary>
		/// Same precedence as WIDTH: the CSS height is used first, then the height attribute.
		/// </summary>
		public string          HEIGHT {
			get {
				string str = Style["height"];
				if (str == null) str = this["height"];
				return str;
			}

			// As with WIDTH, an element that has neither a CSS height nor a height attribute
			// receives the value as a CSS height.
			set {
				string str = Style["height"];
				if (str == null && this["height"] != null) this["height"] = value;
				else                                       Style["height"] = value;
			}
		}


		public string          HREF_Absolute {
			get {
				return doc.MakeURLAbsolute(this.HREF);
			}
		}

		/// <summary>Najde atribut elementu. Pro case-insensitive vyhledavani doporucuji prevod strName na
		/// mala pismena. Vraci null, pokud atribut nenajde.</summary>
		public string          this[string strName] {
			get {
				return GetAttribute(strName);
			}
			set {
				SetAttribute(strName, value);
			}
		}

		/// <summary>Vraci AtomTyp.TypElement, tj. ze jde o element.</summary>
		public AtomTyp         Typ {
			get {
				return AtomTyp.TypElement;
			}
		}

		/// <summary>Vrati jmeno tagu malymi pismeny.</summary>
		public string          TagName {
			get {
				return Ut.Text.ToLower(strTagName);
			}

			set {
				strTagName = value;
			}
		}
		
		/// <summary>Vrací původní jméno tagu.</summary>
		public string          TagNameOriginal {
			get {
				return strTagName;
			}
		}

		/// <summary>Nadradeny element, v jehoz deti je tento tag.</summary>
		public Element         Parent {
			get {
				return elemParent;
			}

			set {
				elemParent = value;
			}
		}

		/// <summary>Dokument, ve kterem element leze.</summary>
		public Doc             Document {
			get {
				return doc;
			}
		}

		/// <summary>
		/// Counts links up to the root recursively: a root element gives 0 and its direct child
		/// gives 1.
		/// </summary>
		public int             ParentsCount {
			get {
				if (elemParent == null) return 0;
				else                    return elemParent.ParentsCount + 1;
			}
		}

		/// <summary>
		/// Depth-first, in document order, with each parent listed before its children. This
		/// element itself is not included.
		/// </summary>
		public Element[]       AllElements {
			get {
				ArrayList arrList = new ArrayList();
				GetAllElements(arrList);
				return arrList.ToArray(typeof(Element)) as Element[];
			}
		}

		public Remark[]        AllRemarks {
			get {
				ArrayList arrList = new ArrayList();
				GetAllRemarks(arrList);
				return arrList.ToArray(typeof(Remark)) as Remark[];
			}
		}

		public Atom[]          AllAtoms {
			get {
				ArrayList arrList = new ArrayList();
				GetAllAtoms(arrList);
				return arrList.ToArray(typeof(Atom)) as Atom[];
			}
		}

		public Data[]          AllData {
			get {
				ArrayList arrList = new ArrayList();
				GetAllData(arrList);
				return arrList.ToArray(typeof(Data)) as Data[];
			}
		}

		public Data[]          AllHtmlData {
			get {
				ArrayList arrList = new ArrayList();
				GetAllHtmlData(arrList);
				return arrList.ToArray(typeof(Data)) as Data[];
			}
		}

		/// <summary>
		/// Returns a copy, so changing the returned array does not change the tree.
		/// </summary>
		public Atom[]          ChildAtoms {
			get {
				return arrAtoms.ToArray(typeof(Atom)) as Atom[];
			}
		}

		public Element[]       ChildElements {
			get {
				ArrayList resultArray = new ArrayList();
				foreach (Atom atom in this.arrAtoms)
					if (atom.Typ == AtomTyp.TypElement) resultArray.Add(atom);
				return resultArray.ToArray(typeof(Element)) as Element[];
			}
		}

		/// <summary>
		/// Names come back lower-cased and in the SortedList's key order, not in source order.
		/// </summary>
		public string[]        AttributeNames {
			get {
				ParseAttribs();
				ArrayList arrNames = new ArrayList(this.arrAttribs.Count);
				foreach (DictionaryEntry entry in this.arrAttribs)
					arrNames.Add(entry.Key as string);
				return arrNames.ToArray(typeof(string)) as string[];
			}
		}

		/// <summary>Celkovy obsah tagu jako HTML.</summary>
		public string          InnerHTML {
			// Starts with no previous atom, so the first child never gets a leading line break.
			get {
				Atom prev = null;
				System.Text.StringBuilder sb = new StringBuilder();
				GetInnerHTML(0, ref prev, doc.GenerateDoctype, sb);
				return sb.ToString();
			}

			// Replaces the children with the top-level atoms of a freshly parsed document; they
			// and their children then belong to this element and its document.
			set {
				// This local doc hides the field. Adopt rebinds the adopted elements to this
				// element's own document through this.doc, not to this temporary one.
				Doc doc = new Doc();
				doc.LoadFromString(value);
				this.arrAtoms = new ArrayList(doc.TopLevelAtoms);
				foreach (Atom atom in this.arrAtoms) Adopt(atom);
			}
		}

		public string          OuterHTML {
			get {
				Atom prev = null;
				System.Text.StringBuilder sb = new StringBuilder();
				GetOuterHTML(0, ref prev, doc.GenerateDoctype, sb);
				return sb.ToString();
			}
		}

		public string          InnerText {
			get {
				return GetInnerText();
			}
			set {
				SetInnerText(value);
			}
		}

		/// <summary>Vrati primo vnorene atomy tohoto elementu.</summary>
		public Atom[]          TopLevelAtoms {
			get {
				return arrAtoms.ToArray(typeof(Atom)) as Atom[];
			}
		}

		public bool            IsInnerHTMLEmpty {
			get {
				return arrAtoms.Count == 0;
			}
		}

		/// <summary>Vrati true, pokud je tag self-ending, napr. &lt;br /&gt;.</summary>
		public bool            SelfEnding {
			get {
				return bIsSelfEnding;
			}
		}

		/// <summary>Vrati true, pokud byl element odstranen z DOMu.</summary>
		public bool            Destroyed {
			get {
				return bDestroyed;
			}
		}

		/// <summary>
		/// Once the css object exists, its serialized form is returned even if the raw attribute
		/// differs.
		/// </summary>
		public string          StyleString {
			get {
				if (css != null) return css.StyleString;
				else             return this.GetAttribute("style");
			}
			set {
				SetAttribute("style", value);
			}
		}

		/// <summary>
		/// Built from GetAttributeRaw rather than GetAttribute, because GetAttribute("style")
		/// itself reads Style and would recurse.
		/// </summary>
		public ME.Css.RuleSetInner Style {
			get {
				if (css == null)
					css = new ME.Css.RuleSetInner(this, this.GetAttributeRaw("style"));
				return css;
			}
		}

		/// <summary>Zjisti, zda je tag inline element, jako &lt;a&gt; nebo &lt;span&gt;.</summary>
		public bool            IsInline {
			// Uses the tag name as written; IsInlineElement upper-cases it, so letter case does
			// not matter.
			get {
				return IsInlineElement(this.strTagName);
			}
		}

		/// <summary>Zjisti, zda je tag blokovy element, jako &lt;div&gt; nebo &lt;p&gt;.</summary>
		public bool            IsBlock {
			get {
				return !this.IsInline;
			}
		}

		/// <summary>
		/// Besides the ASCII blanks, the zero-width space is also counted as white space.
		/// </summary>
		static char[]          arrHtmlWhiteSpaces = new char[] { ' ', '\t', '\r', '\n', '\f', '\u200B' };

		/// <summary>Znaky, ktere jsou white-spaces neboli prazdne znaky v HTML.</summary>
		public static char[]   HtmlWhiteSpaces {
			get {
				// Returns a clone so callers cannot change the shared static array.
				return arrHtmlWhiteSpaces.Clone() as char[];
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Starts with an empty child list and no attribute text, so attributes stay empty until
		/// ParseFrom or SetAttribute supply them.
		/// </summary>
		public Element(string strTagName, Element elemParent, Doc doc) {
			this.elemParent = elemParent;
			this.doc = doc;
			this.strTagName = strTagName;
			this.arrAtoms = new ArrayList();
		}
		public Element(Element elemParent, Doc doc)
			: this(null, elemParent, doc)
		{
		}
		public Element(string strTagName, Doc doc)
			: this(strTagName, null, doc)
		{}

		#endregion

		#region Public methods
		// Nejblizsi nadrazeny tag daneho typu, vcetne sebe
		public Element GetAncestorOrSelfOfType(string strTagName) {
			// Compares without regard to case and walks up through Parent links. It returns null
			// when neither this element nor any ancestor matches.
			if (Ut.Text.EqualNoCase(strTagName, this.TagName)) return this;
			else if (Parent != null) return Parent.GetAncestorOrSelfOfType(strTagName);
			else return null;
		}

		/// <summary>Duplikuje element.</summary>
		public Element Clone() {
			return CloneAtom() as Element;
		}

		/// <summary>
		/// Deep copy. Each child is cloned and re-parented to the new element, the attribute text
		/// or table is copied, and the css object is cloned bound to the new element. The result
		/// ends up detached from any parent.
		/// </summary>
		public Atom CloneAtom() {
			Element elem = new Element(this.elemParent, this.doc);

			if (css != null) elem.css = css.Clone(elem);
			else elem.css = null;

			elem.strTagName = this.strTagName;
			elem.strAttribs = this.strAttribs;
			elem.bIsSelfEnding = this.bIsSelfEnding;

			// deti
			elem.arrAtoms = new ArrayList();
			foreach (Atom atom in arrAtoms) {
				Atom newAtom = atom.CloneAtom();
				newAtom.Parent = elem;
				elem.arrAtoms.Add(newAtom);
			}

			// The SortedList copy shares its Attrib objects with the original. SetAttribute always
			// stores a new Attrib rather than editing one in place, so later edits do not leak
			// between the copies.
			if (this.arrAttribs != null) elem.arrAttribs = new SortedList(this.arrAttribs);
			else this.arrAttribs = null;

			// Set to null even though the constructor was given the parent, so the clone belongs
			// to no parent list until it is inserted.
			elem.elemParent = null;

			elem.bDestroyed = this.bDestroyed;
			return elem;
		}

		/// <summary>Najde rekurzivne vsechny datove atomy v tomto elementu.</summary>
		public void GetAllHtmlData(ArrayList arrData) {
			foreach (Atom atom in this.arrAtoms) {
				if (atom.Typ == AtomTyp.TypData)
					arrData.Add(atom);
				else if (atom.Typ == AtomTyp.TypElement) {
					Element elem = atom as Element;
					elem.GetAllHtmlData(arrData);
				}
			}
		}

		/// <summary>Funkce vlozi novy element jako sourozence za tento element.</summary>
		public void InsertSyblinkAfter(Element elemNew) {
			// The precondition is checked only in debug builds; in release, a missing parent fails
			// at the call.
			System.Diagnostics.Debug.Assert(Parent != null);
			Parent.InsertChildAfter(this, elemNew);
		}

		/// <summary>Funkce vlozi novy element jako sourozence pred tento element.</summary>
		public void InsertSyblinkBefore(Element elemNew) {
			System.Diagnostics.Debug.Assert(Parent != null);
			Parent.InsertChildBefore(elemNew, this);
		}

		/// <summary>
		/// Rebuilds the child list and inserts only after the first reference-equal match. Example:
		/// [A,B] with atomCurr=A gives [A,new,B]. With no match, atomNew is neither added nor
		/// re-parented.
		/// </summary>
		public void InsertChildAfter(Atom atomCurr, Atom atomNew) {
			System.Diagnostics.Debug.Assert(atomNew.Parent == null);
			ArrayList arrNewAtoms = new ArrayList();
			bool bFound = false;
			foreach (Atom atom in this.arrAtoms) {
				arrNewAtoms.Add(atom);
				if (!bFound && Object.ReferenceEquals(atom, atomCurr)) {
					arrNewAtoms.Add(atomNew);
					atomNew.Parent = this;
					bFound = true;
				}
			}
			this.arrAtoms = arrNewAtoms;
			System.Diagnostics.Debug.Assert(bFound, "Html.Element.InsertChildAfter - nenalezen match");
		}

		/// <summary>
		/// Mirror of InsertChildAfter: [A,B] with atomCurr=B gives [A,new,B]. Note the argument
		/// order: the new atom comes first here.
		/// </summary>
		public void InsertChildBefore(Atom atomNew, Atom atomCurr) {
			System.Diagnostics.Debug.Assert(atomNew.Parent == null);
			ArrayList arrNewAtoms = new ArrayList();
			bool bFound = false;
			foreach (Atom atom in this.arrAtoms) {
				if (!bFound && Object.ReferenceEquals(atom, atomCurr)) {
					arrNewAtoms.Add(atomNew);
					atomNew.Parent = this;
					bFound = true;
				}
				arrNewAtoms.Add(atom);
			}
			this.arrAtoms = arrNewAtoms;
			System.Diagnostics.Debug.Assert(bFound, "Html.Element.InsertChildBefore - nenalezen match");
		}

		/// <summary>Vrati prapocestny element urceny odstupovou hloubkou. Funkce vrati null, pokud nemohla najit.</summary>
		public Element GetParent(int nDepth) {
			Element elem = this;
			for (; nDepth > 0; nDepth--) {
				elem = elem.Parent;
				if (elem == null) return null;
			}
			return elem;
		}

		/// <summary>Da tento element na misto parametru a naopak.</summary>
		public void Exchange(Element elem2) {
			// Swaps both the Parent links and the child-list slots. Both indices are read before
			// either slot is written, so siblings swap correctly: [A,B] with A.Exchange(B) gives
			// nIx1=0 and nIx2=1, then [B,A].
			if (this == elem2) return;
			Element elemParent1 = this.Parent;
			Element elemParent2 = elem2.Parent;
			this.Parent = elemParent2;
			elem2.Parent = elemParent1;

			int nIx1 = -1;
			int nIx2 = -1;
			if (elemParent1 != null) nIx1 = elemParent1.arrAtoms.IndexOf(this);
			if (elemParent2 != null) nIx2 = elemParent2.arrAtoms.IndexOf(elem2);

			if (elemParent1 != null) elemParent1.arrAtoms[nIx1] = elem2;
			if (elemParent2 != null) elemParent2.arrAtoms[nIx2] = this;
		}

		/// <summary>Vrati true, pokud atribut je rovno true.</summary>
		public bool IsAttributeTrue(string strName) {
			// Case-insensitive match of the value "true" only. "True" passes, while "1" or a
			// value-less attribute does not.
			string str = this[strName];
			if (str != null && str.ToLower() == "true") return true;
			else return false;
		}

		/// <summary>
		/// Unwraps this element: its children take its place in the parent. Without a parent,
		/// nothing happens.
		/// </summary>
		public void RemoveTagButNoContents() {
			Element elemParent = this.Parent;
			if (elemParent != null)
				elemParent.RemoveTagButNoContents(this);
		}

		/// <summary>
		/// Example: children [X, W(a,b), Y] with W removed become [X,a,b,Y], with a and b
		/// re-parented to this element.
		/// </summary>
		public void RemoveTagButNoContents(Element elemToRemove) {
			int nIx = this.arrAtoms.IndexOf(elemToRemove);
			System.Diagnostics.Debug.Assert(nIx >= 0);

			foreach (Atom atom in elemToRemove.arrAtoms) {
				atom.Parent = this;
			}

			// Detaching first stops the Destroy call below from removing the element from this
			// list a second time.
			elemToRemove.Parent = null;

			arrAtoms.RemoveAt(nIx);
			arrAtoms.InsertRange(nIx, elemToRemove.arrAtoms);

			// The child list is emptied first so Destroy does not walk into the moved children and
			// mark them destroyed.
			elemToRemove.arrAtoms.Clear();
			elemToRemove.Destroy();
		}

		/// <summary>
		/// Writes the start tag, its attributes and its children, and when there are children also
		/// the end tag. Attribute order is name, id, class and http-equiv first, then the rest in
		/// key order, and style last. atomPrev carries the last written atom so line breaks can be
		/// placed between block siblings.
		/// </summary>
		public void GetOuterHTML(int nNestedLevel, ref Atom atomPrev, bool bGenerateDoctype, StringBuilder sb) {
			// pokud nemam jmeno tagu, tak jsem asi HTML nebo text
			if (Ut.Text.IsEmpty(strTagName)) {
				GetInnerHTML(nNestedLevel, ref atomPrev, bGenerateDoctype, sb);
				return;
			}

			// A doctype element always writes this fixed declaration, whatever text was parsed.
			if (this.TagName == "!doctype") {
				sb.Append("<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Strict//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd\">\r\n");
				return;
			}

			GetSplitString(atomPrev, this, nNestedLevel, sb);

			bool bHasEnding = true;
			sb.Append("<");
			sb.Append(TagName);

			this.ParseAttribs();

			// Style
			string strStyle;
			if (css != null) strStyle = css.StyleString;
			else             strStyle = this["style"];
			// mame specialni atributy, ktere jdou na prvni misto
			Attrib attr = arrAttribs["name"] as Attrib;
			if (attr != null) { sb.Append(" "); CreateKeyValueString(attr, sb); }
			attr = arrAttribs["id"] as Attrib;
			if (attr != null) { sb.Append(" "); CreateKeyValueString(attr, sb); }
			attr = arrAttribs["class"] as Attrib;
			if (attr != null) { sb.Append(" "); CreateKeyValueString(attr, sb); }
			attr = arrAttribs["http-equiv"] as Attrib;
			if (attr != null) { sb.Append(" "); CreateKeyValueString(attr, sb); }
			// Skips the names written above, and style, which is added last from the css object or
			// the raw text.
			foreach (DictionaryEntry entry in arrAttribs) {
				attr = entry.Value as Attrib;
				switch (Ut.Text.ToLower(attr.strOriginalName)) {
				case "style":
				case "name":
				case "class":
				case "id":
				case "http-equiv":
					continue;
				}
				sb.Append(" ");
				CreateKeyValueString(attr, sb);
			}

			//Style
			if (strStyle != null) {
				sb.Append(" style=\"");
				sb.Append(strStyle);
				sb.Append("\"");
			}

			// An end tag is needed only when there are children and the tag was not marked
			// self-ending.
			bHasEnding = (arrAtoms.Count > 0 && !bIsSelfEnding);

			// A tag name starting with '/' is a stray end tag kept as an element, and it is closed
			// with a plain '>'.
			bool bEndTag = (strTagName[0] == '/');
			if (bHasEnding || bEndTag) sb.Append(">");
			else {
				// Without children, void tags become "<br />", while other tags get an explicit
				// pair such as "<div></div>".
				if (CanHaveShortEnd(TagName))
					sb.Append(" />");
				else {
					sb.Append("></");
					sb.Append(TagName);
					sb.Append(">");
				}
			}
			// Marking this element as the previous atom means the split before the first child is
			// judged against the opening tag.
			atomPrev = this;

			if (bHasEnding) {
				GetInnerHTML(nNestedLevel + 1, ref atomPrev, bGenerateDoctype, sb);
				// The split before the end tag uses the last atom written inside and this
				// element's own nesting level.
				GetSplitString(atomPrev, this, nNestedLevel, sb);
				sb.Append("</");
				sb.Append(TagName);
				sb.Append(">");
				atomPrev = this;
			}
		}

		/// <summary>
		/// Name and value both pass through entity enforcement. A null value repeats the name, so
		/// checked comes out as checked="checked".
		/// </summary>
		void CreateKeyValueString(Attrib attr, StringBuilder sb) {
			string strKey = Parser.EnforceEntities(attr.strOriginalName);
			string strValue = Parser.EnforceEntities(attr.strValue, false);

			sb.Append(strKey);
			sb.Append("=\"");
			if (strValue != null) sb.Append(strValue);
			else                  sb.Append(strKey);
			sb.Append("\"");
		}

		/// <summary>
		/// Each child writes itself and updates atomPrev, so every child's split is measured
		/// against the atom written just before it.
		/// </summary>
		public void GetInnerHTML(int nNestedLevel, ref Atom atomPrev, bool bGenerateDoctype, StringBuilder sb) {
			foreach (Atom atom in this.arrAtoms)
				atom.GetOuterHTML(nNestedLevel, ref atomPrev, bGenerateDoctype, sb);
		}

		public void AddData(string strData) {
			Data data = new Data(strData, this);
			if (this.arrAtoms == null) this.arrAtoms = new ArrayList();
			this.arrAtoms.Add(data);
		}

		/// <summary>
		/// A doctype atom is kept only when the list is still empty; any other atom is appended.
		/// The atom is then re-parented to this element.
		/// </summary>
		public void AddAtom(Atom atom) {
			if (this.arrAtoms == null) this.arrAtoms = new ArrayList();
			if (atom.Typ == AtomTyp.TypDoctype) {
				if (this.arrAtoms.Count == 0)
					this.arrAtoms.Add(atom);
			} else {
				this.arrAtoms.Add(atom);
			}
			atom.Parent = this;
		}

		public void RemoveChildren() {
			arrAtoms.Clear();
		}

		// Prida HTML tagy, ktere jsou primo ve strHTML.
		public void AddHTML(string strHTML) {
			// Parses the text as a separate document and appends that document's top-level atoms.
			// The array is a snapshot, so re-parenting inside the loop cannot disturb the
			// iteration.
			Doc doc = new Doc();
			doc.LoadFromString(strHTML);

			Atom[] arrStaticReference = doc.MainElement.TopLevelAtoms;
			for (int i = 0; i < arrStaticReference.Length; i++)
			{
				Atom atom = arrStaticReference[i];
				AddAtom(atom);
				Adopt(atom);
			}
		}

		// Atom prevzaty z jineho dokumentu patri i se svymi detmi tomuto elementu a jeho dokumentu.
		private void Adopt(Atom atom) {
			atom.Parent = this;
			Element elem = atom as Element;
			if (elem == null) return;
			elem.doc = this.doc;
			foreach (Atom kid in elem.arrAtoms) elem.Adopt(kid);
		}

		/// <summary>Odstranuje aktualni prvek z DOMu.</summary>
		public void Destroy() {
			// DOM
			if (elemParent != null) {
				elemParent.arrAtoms.Remove(this);
				elemParent = null;
			}

			// vymazat deti rekurzivne
			Element[] arrKids = ChildElements;
			foreach (Element elem in arrKids) elem.Destroy();

			// logika
			bDestroyed = true;
			// Removing a base tag changes how URLs resolve, so the document's cached base is
			// cleared.
			if (TagName == "base") doc.BaseDirDeleteCache();
		}

		public bool ContainsAttribute(string strName) {
			ParseAttribs();
			// Lookup is case-insensitive because the table keys are lower-case.
			return this.arrAttribs.ContainsKey(strName.ToLower());
		}

		/// <summary>
		/// "style" is served through the Style object, so the result reflects CSS edits and builds
		/// the css object as a side effect.
		/// </summary>
		public string GetAttribute(string strName) {
			strName = strName.ToLower();
			if (strName == "style")
				return Style.StyleString;
			else
				return GetAttributeRaw(strName);
		}

		string GetAttributeRaw(string strName) {
			ParseAttribs();
			Attrib attr = arrAttribs[strName] as Attrib;
			if (attr != null)
				return attr.strValue;
			else
				return null;
		}

		/// <summary>
		/// Stores a value-less attribute. On output it is written as name="name".
		/// </summary>
		public void SetSingleAttribute(string strName) {
			strName = strName.ToLower();
			ParseAttribs();
			this.arrAttribs[strName] = new Attrib(strName, null);
		}

		/// <summary>
		/// Names are lower-cased, so the case written in the source is lost for attributes set this
		/// way. A null value removes the attribute.
		/// </summary>
		public void SetAttribute(string strName, string strValue) {
			strName = strName.ToLower();
			// Setting the whole style drops the parsed CSS. The next Style read then rebuilds it
			// from the new raw value stored below.
			if (strName == "style") this.css = null;
			// A "style." prefix addresses one CSS property: SetAttribute("style.color", "red")
			// sets Style["color"] and leaves the other properties alone.
			if (strName.ToLower().StartsWith("style.")) {
				strName = strName.Substring(6);
				Style[strName] = strValue;
			} else {
				ParseAttribs();
				if (strValue != null) this.arrAttribs[strName] = new Attrib(strName, strValue);
				else                  this.arrAttribs.Remove(strName);
			}
		}

		/// <summary>Prohleda atributy, jestli obsahuje konkretni atribut.</summary>
		public bool HasAttribute(string strName) {
			// For style, the answer goes through StyleString, so a css object with content counts
			// even if no raw style attribute was parsed.
			strName = strName.ToLower();
			if (strName == "style")
				return StyleString != null;
			else {
				if (this.strAttribs != null) {
					ParseAttribs();
				}
				if (this.arrAttribs != null)
					return this.arrAttribs.ContainsKey(strName);
				else
					return false;
			}
		}

		/// <summary>Odebere atribut z jeho kolekce. Tag tedy bude bez tohoto atributu generovan.</summary>
		public void RemoveAttribute(string strAttrName) {
			ParseAttribs();
			this.arrAttribs.Remove(strAttrName.ToLower());
		}

		/// <summary>Najde vsechny atomy, vcetne komentaru, textu a dalsiho (rekurzivni funkce).</summary>
		public void GetAllAtoms(ArrayList arrAllAtoms) {
			// Depth-first in document order; each element is added before its own descendants, and
			// this element is not included.
			foreach (Atom atom in this.arrAtoms) {
				arrAllAtoms.Add(atom);
				if (atom.Typ == AtomTyp.TypElement) {
					Element elem = atom as Element;
					elem.GetAllAtoms(arrAllAtoms);
				}
			}
		}

		/// <summary>Najde vsechny atomy, typu element. Prohledava rekurzivne s hloubkou.</summary>
		public void GetAllElements(ArrayList arrElems) {
			foreach (Atom atom in this.arrAtoms) {
				if (atom.Typ == AtomTyp.TypElement) {
					Element elem = atom as Element;
					arrElems.Add(elem);
					elem.GetAllElements(arrElems);
				}
			}
		}

		/// <summary>Najde rekurzivne vsechny komentare v tomto elementu.</summary>
		public void GetAllRemarks(ArrayList arrRemarks) {
			foreach (Atom atom in this.arrAtoms) {
				switch (atom.Typ) {
				case AtomTyp.TypRemark:
					arrRemarks.Add(atom);
					break;
				case AtomTyp.TypElement:
					Element elem = atom as Element;
					elem.GetAllRemarks(arrRemarks);
					break;
				}
			}
		}

		/// <summary>Najde vsechny atomy typu Data (rekurzivni funkce).</summary>
		public void GetAllData(ArrayList arrData) {
			foreach (Atom atom in this.arrAtoms) {
				switch (atom.Typ) {
				case AtomTyp.TypData:
					arrData.Add(atom);
					break;
				case AtomTyp.TypElement:
					Element elem = atom as Element;
					elem.GetAllData(arrData);
					break;
				}
			}
		}

		/// <summary>Najde vsechny atomy daneho typu.</summary>
		public Element[] ElementsOfType(string strTagNameSmall) {
			ArrayList elemsData = new ArrayList();
			GetElementsOfType(strTagNameSmall, elemsData);
			return elemsData.ToArray(typeof(Element)) as Element[];
		}

		/// <summary>Prohleda deti (vsechny, do hloubky!), ktere jsou daneho typu a vrati prvni.
		/// Pokud nic nenajde, vraci null.</summary>
		public Element GetFirstElementOfType(string strTag) {
			// Collects every match in the subtree before taking the first, so the whole subtree is
			// always traversed.
			Element[] arrElems = this.GetElementsOfType(strTag);
			if (arrElems.Length > 0) return arrElems[0];
			else return null;
		}

		/// <summary>Najde vsechny potomky daneho typu (rekurzivne do hloubky).</summary>
		public Element[] GetElementsOfType(string strTagName) {
			ArrayList elemsData = new ArrayList();
			GetElementsOfType(strTagName, elemsData);
			return elemsData.ToArray(typeof(Element)) as Element[];
		}

		/// <summary>Vrati prvniho primeho potomka daneho typu.</summary>
		public Element GetFirstKidOfType(string strTagNameSmall) {
			Element[] elemsData = GetKidsOfType(strTagNameSmall);
			if (elemsData.Length > 0) return elemsData[0];
			else return null;
		}

		/// <summary>Najde vsechny prime potomky daneho typu.</summary>
		public Element[] GetKidsOfType(string strTagNameSmall) {
			// Looks at direct children only. The argument is lower-cased, so the match is
			// case-insensitive.
			strTagNameSmall = strTagNameSmall.ToLower();
			ArrayList elemsData = new ArrayList();

			foreach (Atom atom in this.arrAtoms) {
				if (atom.Typ != AtomTyp.TypElement) continue;
				Element elem = atom as Element;
				if (elem.TagName == strTagNameSmall) elemsData.Add(elem);
			}
			return elemsData.ToArray(typeof(Element)) as Element[];
		}

		/// <summary>Najde vsechny potomky daneho typu (rekurzivne do hloubky).</summary>
		public void GetElementsOfType(string strTagNameSmall, ArrayList arrElems) {
			// Collects matching descendants in document order, excluding this element. The search
			// continues inside matches, so nested elements of the same tag are found as well.
			strTagNameSmall = strTagNameSmall.ToLower();

			foreach (Atom atom in this.arrAtoms) {
				if (atom.Typ == AtomTyp.TypElement) {
					Element elem = atom as Element;
					if (elem.TagName == strTagNameSmall) {
						arrElems.Add(elem);
					}
					elem.GetElementsOfType(strTagNameSmall, arrElems);
				}
			}
		}

		/// <summary>Najde prvni element daneho typu, ktery ma dany atribut. Pokud nenajde, vraci null.</summary>
		public Element GetFirstElement(string strTag, string strAttribName, string strAttribValue) {
			Element[] elems = GetElements(strTag, strAttribName, strAttribValue);
			if (elems.Length > 0) return elems[0];
			else return null;
		}

		/// <summary>Najde vsechny elementy daneho typu, ktere maji dany atribut s danou hodnotou.</summary>
		public Element[] GetElements(string strTag, string strAttribName, string strAttribValue) {
			ArrayList elemsData = new ArrayList();
			this.GetElements(strTag, strAttribName, strAttribValue, elemsData);
			return elemsData.ToArray(typeof(Element)) as Element[];
		}

		/// <summary>Najde vsechny potomky daneho typu s danou hodnotou atributu (rekurzivne do hloubky).</summary>
		public void GetElements(string strTag, string strAttribName, string strAttribValue, ArrayList arrElems) {
			// strTag is compared with the lower-case TagName without being lowered itself, so it
			// must be given in lower case. The value comparison is exact and case-sensitive. A
			// null strAttribValue matches elements that lack the attribute, because GetAttribute
			// then returns null.
			foreach (Atom atom in this.arrAtoms) {
				if (atom.Typ == AtomTyp.TypElement) {
					Element elem = atom as Element;
					if (elem.TagName == strTag) {
						string strMy = elem.GetAttribute(strAttribName);
						if (strMy == strAttribValue) {
							arrElems.Add(elem);
						}
					}
					elem.GetElements(strTag, strAttribName, strAttribValue, arrElems);
				}
			}
		}

		public ArrayList GetElementsHavingAttr(string strAttrName)
		{
			ArrayList arrListElems = new ArrayList();
			GetElementsHavingAttr(strAttrName, arrListElems);
			return arrListElems;
		}

		/// <summary>
		/// Uses HasAttribute for each descendant, so for "style" an element counts when its
		/// StyleString is non-null.
		/// </summary>
		public void GetElementsHavingAttr(string strAttrName, ArrayList arrElems) {
			foreach (Atom atom in this.arrAtoms) {
				if (atom.Typ == AtomTyp.TypElement) {
					Element elem = atom as Element;
					if (elem.HasAttribute(strAttrName)) {
						arrElems.Add(elem);
					}
					elem.GetElementsHavingAttr(strAttrName, arrElems);
				}
			}
		}

		/// <summary>Vymaze veskerou data a obsah tagu. Bude pripraveno ke znovu nacteni (pomoci load).</summary>
		public void Clear() {
			// Afterwards arrAtoms is null. AddData and AddAtom recreate the list, and ParseFrom
			// rebuilds it.
			this.strTagName = null;
			this.strAttribs = null;
			this.arrAtoms = null;
			this.bIsSelfEnding = false;
		}

		/// <summary>Zjisti, zda je tento tag nebo jeden z jeho parentu daneho typu. Je case insensitive.</summary>
		public bool IsInElementOfType(string strTagName) {
			// Compares the tag name as written, case-insensitively, before falling back to the
			// ancestors.
			if (Ut.Text.EqualNoCase(this.strTagName, strTagName)) return true;
			else return HasParentOfType(strTagName);
		}

		/// <summary>Zjisti, jeslti ma jeden z parent pozadovany typ tagu.</summary>
		public bool HasParentOfType(string strTagName) {
			// Starts from the parent, so this element itself never counts. The argument is lowered
			// to match TagName.
			strTagName = Ut.Text.ToLower(strTagName);
			for (Element elem = this.Parent; elem != null; elem = elem.Parent) {
				if (elem.TagName == strTagName) return true;
			}
			return false;
		}

		/// <summary>Zjisti, jeslti ma jeden z parent pozadovany typ tagu.</summary>
		public bool HasParentOfType(StringContent stcTagName) {
			for (Element elem = this.Parent; elem != null; elem = elem.Parent) {
				if (Ut.Text.EqualNoCase(stcTagName, elem.TagName)) return true;
			}
			return false;
		}

		/// <summary>
		/// On entry nPos points just past this element's start tag. On return it is either past
		/// this element's own end tag, or at the start of a tag that closed it implicitly, which
		/// the caller then parses. An element that is self-ending, by syntax or by definition,
		/// reads no content.
		/// </summary>
		public bool ParseFrom(char[] arrHTML, ref int nPos, string strAttribsIn, bool bIsSelfEndingIn) {
			arrAtoms = new ArrayList();
			this.strAttribs = strAttribsIn;
			this.bIsSelfEnding = bIsSelfEndingIn;
			if (!bIsSelfEnding && IsEndingByDefinition(this.strTagName)) {
				bIsSelfEnding = true;
			}
			if (bIsSelfEnding) return true;

			bool bInline = IsInlineElement(this.strTagName);
			bool bInside = IsInlineInside(this.strTagName);
			// The end tag name to look for, for example "/div" for a div.
			string strEndTagName = '/' + this.TagName;
			bool bScript = this.TagName == "script";

			int nHTMLLen = arrHTML.Length;

			// Each pass skips white space, peeks at the next tag to decide whether this element
			// ends before it, and otherwise lets ParseAtom consume the next atom.
			while (true) {
				// preskocit whitespaces
				Parser.SkipHTMLWhiteSpaces(arrHTML, ref nPos);
				if (nPos >= nHTMLLen) {
					break;
				}
				// Je pocatek jineho noveho tagu
				if (Parser.IsItElementTag(arrHTML, nPos)) {
					int nStartTemp = nPos;
					int nEndTemp = Parser.FindTagEnd(arrHTML, nPos);
					StringContent stcName;
					StringContent stcAttribs;
					bool bSelfEnd;
					Parser.ParseTag(arrHTML, nStartTemp, nEndTemp, out stcName, out stcAttribs, out bSelfEnd);

					// An inline element, or p or h1–h6, ends implicitly at a block tag. For
					// "<span>a<div>", the span ends and the div becomes its sibling.
					// PreserveIncorrectInput turns this rule off.
					if ((bInline || bInside) && IsBlockLevelElement((string)stcName) && !doc.PreserveIncorrectInput) {
						break;	// chybi uzaviraci element
					}
					if (Ut.Text.EqualNoCase(strTagName, "p") &&
						Ut.Text.EqualNoCase(stcName, "table"))
					{
						break;
					}
					if (Ut.Text.EqualNoCase(strTagName, "a") &&
						Ut.Text.EqualNoCase(stcName, "a")) {
						break;
					}
					// This element's own end tag is consumed. An end tag that belongs to an
					// ancestor also closes this element but is left for that ancestor: in
					// "<div><b>x</div>" the b stops and the div consumes "</div>". Any other end
					// tag falls through to ParseAtom.
					if (stcName.Length > 0 && stcName[0] == '/') {	// konec tagu
						if (Ut.Text.EqualNoCase(stcName, strEndTagName)) {
							nPos = nEndTemp;
							break;
						} else {
							StringContent stcClosedName = stcName.Substring(1);
							if (HasParentOfType(stcClosedName)) {
								break;
							} else if (bInline && IsBlockLevelElement((string)stcName)) {
								break;
							}
						}
					}
					// Checks the table of implied closings; for example, a li ends at the next li.
					if (MustEndBefore((string)stcName)) {
						break;
					}
				}
				bool bCanContinue;
				// A null atom with bCanContinue still true means there was nothing to keep at this
				// position, and the loop goes on.
				Atom atom = Parser.ParseAtom(doc, arrHTML, this, ref nPos, out bCanContinue, bScript);
				if (atom == null) {
					if (!bCanContinue) break;
				} else arrAtoms.Add(atom);
			}
			return true;
		}

		/// <summary>
		/// Case-insensitive; true only for li, tr and td.
		/// </summary>
		public static bool CannotBeNested(string strTagName) {
			string strSmal = strTagName.ToLower();
			switch (strSmal) {
			case "li":
			case "tr":
			case "td":
				return true;
			}
			return false;
		}

		/// <summary>
		/// Tags whose content is treated like inline content while parsing: ParseFrom closes them
		/// at a block tag in the same way as inline elements.
		/// </summary>
		public static bool IsInlineInside(string strTagName) {
			switch (strTagName.ToUpper()) {
			// block level elements
			case "P":
			case "H1":
			case "H2":
			case "H3":
			case "H4":
			case "H5":
			case "H6":
				return true;
			}
			return false;
		}

		/// <summary>
		/// Any tag not listed returns false, so unknown tags count as block for IsBlock and
		/// GetSplitString.
		/// </summary>
		public static bool IsInlineElement(string strTagName) {
			switch (strTagName.ToUpper()) {
			// these are straight from http://www.w3schools.com/tags/ref_html_dtd.asp
			case "A":
			case "ABBR":
			case "ACRONYM":
			case "B":
			case "BASEFONT":
			case "BDO":
			case "BIG":
			case "BR":
			case "CITE":
			case "CODE":
			case "DFN":
			case "EM":
			case "FONT":
			case "I":
			case "IMG":
			case "INPUT":
			case "KBD":
			case "LABEL":
			case "Q":
			case "S":
			case "SAMP":
			case "SELECT":
			case "SMALL":
			case "SPAN":
			case "STRIKE":
			case "STRONG":
			case "SUB":
			case "SUP":
			case "TEXTAREA":
			case "TT":
			case "U":
			case "VAR":
				return true;
			case "APPLET":
			case "BUTTON":
			case "DEL":
			case "IFRAME":
			case "INS":
			case "MAP":
			case "OBJECT":
			case "SCRIPT":
				return false;

			case "EMBED": // this tag is not a standard, but seems to be inline
				return true;
			}
			return false;
		}

		/// <summary>
		/// These tags separate words in GetInnerText: all block tags plus br and a.
		/// </summary>
		public static bool IsWordBreakingElement(string strTagName) {
			if (IsBlockLevelElement(strTagName)) return true;
			string strSmal = strTagName.ToLower();
			switch (strSmal) {
			case "br":
			case "a":
				return true;
			}
			return false;
		}

		/// <summary>
		/// A leading '/' is stripped, so end tags such as "/div" are classified like their start
		/// tags.
		/// </summary>
		public static bool IsBlockLevelElement(string strTagName) {
			if (strTagName.Length > 0 && strTagName[0] == '/')
				strTagName = strTagName.Substring(1);
			switch (strTagName.ToUpper()) {
			case "ADDRESS":
			case "BLOCKQUOTE":
			case "CENTER":
			case "DIR":
			case "DIV":
			case "DL":
			case "FIELDSET":
			case "FORM":
			case "H1":
			case "H2":
			case "H3":
			case "H4":
			case "H5":
			case "H6":
			case "HR":
			case "ISINDEX":
			case "MENU":
			case "NOFRAMES":
			case "NOSCRIPT":
			case "OL":
			case "P":
			case "PRE":
			case "TABLE":
			case "UL":
			case "DD":
			case "DT":
			case "FRAMESET":
			case "LI":
			case "TBODY":
			case "TD":
			case "TFOOT":
			case "TH":
			case "THEAD":
			case "TR":
				return true;
			}
			return false;
		}
		/// <summary>
		/// Writes a line break only between two elements that are both block. Text, remarks or an
		/// inline element on either side suppress it. A li directly after its opening ul or ol
		/// stays on the same line. Example:
		/// "&lt;ul&gt;&lt;li&gt;a&lt;/li&gt;\r\n\t&lt;li&gt;b&lt;/li&gt;\r\n&lt;/ul&gt;".
		/// </summary>
		public static void GetSplitString(Atom atom1, Atom atom2, int nNestedLevel, StringBuilder sb) {
			Element elem1 = atom1 as Element;
			Element elem2 = atom2 as Element;

			bool bEl1Inline = elem1 == null || IsInlineElement(elem1.TagName);
			bool bEl2Inline = elem2 == null || IsInlineElement(elem2.TagName);
			if (elem1 != null && elem2 != null) {
				switch (elem1.TagName) {
				case "ul":
				case "ol":
					switch (elem2.TagName) {
					case "li":
						bEl2Inline = true;
						break;
					}
					break;
				}
			}
			if (bEl1Inline || bEl2Inline || atom1 == null) return;
			GenSplitString(nNestedLevel, sb);
		}

		/// <summary>Nalezne vsechny prvky, ktere by vyhovyly danemu filtru. Filtr je stejny jako filtr na soubory v adresari.
		/// Například strXPath="book/page/picture", vrati vsechny tagy "picture", ktere jsou v tagu "page" tagu "book" v mem stringu.</summary>
		public Element[] XPathGetElements(string strXPath) {
			string strElem = null;
			string strNextXPath = null;

			int nIx = strXPath.IndexOf('/');
			if (nIx >= 0) {
				strElem = strXPath.Substring(0, nIx);
				strNextXPath = strXPath.Substring(nIx + 1);
			} else {
				strElem = strXPath;
				strNextXPath = null;
			}
			ArrayList arrChild = new ArrayList();
			foreach (Element elemChild in this.ChildElements) {
				if (!Ut.Text.EqualNoCase(elemChild.TagName, strElem)) continue;
				if (strNextXPath == null) arrChild.Add(elemChild);
				else                      foreach (Element elemFound in elemChild.XPathGetElements(strNextXPath))
					arrChild.Add(elemFound);
			}
			return arrChild.ToArray(typeof(Element)) as Element[];
		}

		#endregion

		#region Private methods
		/// <summary>
		/// CRLF followed by one tab per nesting level: level 2 gives "\r\n\t\t".
		/// </summary>
		static void GenSplitString(int nLevel, StringBuilder sb) {
			sb.Append("\r\n");
			sb.Append('\t', nLevel);
		}

		/// <summary>
		/// Decides whether this element ends before the next tag, which may be an end tag such as
		/// "/ul". An option ends before any tag at all; the other cases list their closers.
		/// </summary>
		bool MustEndBefore(string strNextName) {
			strNextName = strNextName.ToLower();
			switch (this.TagName) {
			case "option":
				return true;
			case "li":
				switch (strNextName) {
				case "li":
				case "/ul":
				case "/ol":
					return true;
				}
				break;
			case "p":
				switch (strNextName) {
				case "p":
				case "tr":
				case "td":
				case "tbody":
					return true;
				}
				break;
			case "td":
				switch (strNextName) {
				case "td":
				case "tr":
				case "tbody":
					return true;
				}
				break;
			case "tr":
				switch (strNextName) {
				case "tr":
				case "tbody":
				case "table":
					return true;
				}
				break;
			case "tbody":
				switch (strNextName) {
				case "tbody":
				case "table":
					return true;
				}
				break;
			}
			return false;
		}

		bool CanHaveShortEnd(string strTag) {
			if (IsEndingByDefinition(strTag)) return true;
			return false;
		}

		/// <summary>
		/// Void tags: ParseFrom treats them as self-ending even without "/&gt;", and GetOuterHTML
		/// writes them in the short form.
		/// </summary>
		bool IsEndingByDefinition(string strTag) {
			switch (Ut.Text.ToLower(strTag)) {
			case "area":
			case "base":
			case "basefont":
			case "br":
			case "col":
			case "frame":
			case "hr":
			case "img":
			case "input":
			case "isindex":
			case "link":
			case "meta":
			case "param":
			case "bgsound":
			case "!doctype":
				return true;
			}
			return false;
		}

		/// <summary>
		/// Runs once per raw attribute text. After that strAttribs is null and later calls keep the
		/// existing table. With duplicate names the later one wins: a="1" A="2" keeps the key "a"
		/// with the name "A" and the value "2".
		/// </summary>
		private void ParseAttribs() {
			if (this.strAttribs == null) {
				if (this.arrAttribs == null) this.arrAttribs = new SortedList();
				return;
			}

			this.arrAttribs = new SortedList();
			string strAttrName;
			string strAttrValue;
			int nPos = 0;
			while (ParseNextAttribute(this.strAttribs, out strAttrName, out strAttrValue, ref nPos)) {
				// href and src stay as written, not URL-decoded.
				Attrib attr = new Attrib(strAttrName, strAttrValue);
				this.arrAttribs[strAttrName.ToLower()] = attr;
			}
			strAttribs = null;
		}

		/// <summary>
		/// Reads one attribute starting at nPos and advances nPos past it, returning false at the
		/// end of the text. A name ends at '=' or white space. A name without '=' gets a null
		/// value. Entities are decoded in both the name and the value.
		/// </summary>
		bool ParseNextAttribute(string strSrc, out string strName, out string strValue, ref int nPos) {
			char[] arrSrc = strSrc.ToCharArray();
			strName = null;
			strValue = null;
			int nLen = arrSrc.Length;
			Parser.SkipHTMLWhiteSpaces(arrSrc, ref nPos);
			if (nPos >= nLen) return false;
			// att name
			int nStart = nPos;
			while (nPos < nLen && arrSrc[nPos] != '=' && !Parser.IsHtmlWhiteSpace(arrSrc[nPos]))
				nPos++;
			strName = new String(arrSrc, nStart, (nPos - nStart));
			// jeste att value
			Parser.SkipHTMLWhiteSpaces(arrSrc, ref nPos);
			if (nPos < nLen && arrSrc[nPos] == '=') {
				nPos++;
				Parser.SkipHTMLWhiteSpaces(arrSrc, ref nPos);
				if (nPos < nLen) {
					// A quoted value runs to the matching quote, so the other quote kind may
					// appear inside it. An unterminated quote takes the rest of the text.
					if (arrSrc[nPos] == '"' || arrSrc[nPos] == '\'') {
						// v uvozovkach
						char cFinal = arrSrc[nPos];
						nPos++;
						int nIx = Array.IndexOf(arrSrc, cFinal, nPos);
						if (nIx < 0) {
							strValue = new String(arrSrc, nPos, arrSrc.Length - nPos);
							nPos = arrSrc.Length;
						} else {
							strValue = new String(arrSrc, nPos, (nIx - nPos));
							nPos = nIx + 1;
						}
					} else {
						// bez uvozovek
						nStart = nPos;
						// An unquoted value runs to the next white space, so in x=a b the value is
						// "a" and b becomes its own attribute.
						while (nPos < nLen && !Parser.IsHtmlWhiteSpace(arrSrc[nPos]))
							nPos++;
						strValue = new String(arrSrc, nStart, (nPos - nStart));
					}
				}
			}
			strName = Parser.ReplaceEntities(strName);
			strValue = Parser.ReplaceEntities(strValue);
			return true;
		}

		/// <summary>
		/// Adds a single space unless the text is empty or already ends in white space.
		/// </summary>
		static string AppendSpaceSeparator(string strText) {
			if (strText.Length > 0) {
				char c = strText[strText.Length - 1];
				if (!Char.IsWhiteSpace(c))
					strText += " ";
			}
			return strText;
		}

		/// <summary>
		/// Adds a separate " " item only when the last item is non-empty and does not end in white
		/// space, so separators never double up.
		/// </summary>
		static void AppendSpaceSeparator(ArrayList arrList) {
			if (arrList == null || arrList.Count == 0) return;
			string str = (string)arrList[arrList.Count - 1];
			if (str.Length > 0) {
				char c = str[str.Length - 1];
				if (!Char.IsWhiteSpace(c))
					arrList.Add(" ");
			}
		}

		/// <summary>
		/// Collects text from the children in order, skips the content of style and script, and
		/// surrounds word-breaking elements with separators. Example:
		/// "&lt;p&gt;a&lt;/p&gt;&lt;p&gt;b&lt;/p&gt;" collects the items "a", " ", "b", " ".
		/// </summary>
		string GetInnerText() {
			ArrayList arr = new ArrayList();

			foreach (Atom atom in arrAtoms) {
				switch (atom.Typ) {
				case AtomTyp.TypData:
					arr.Add(((Data)atom).Text);
					break;
				case AtomTyp.TypElement:
					Element elem = atom as Element;
					bool bBreakSeparator = IsWordBreakingElement(elem.TagName);
					if (bBreakSeparator) AppendSpaceSeparator(arr);
					switch (elem.TagName) {
					case "style":
					case "script":
						break;
					default:
						arr.Add(elem.InnerText);
						break;
					}
					if (bBreakSeparator) AppendSpaceSeparator(arr);
					break;
				}
			}

			return Ut.Text.ArrayToText(arr);
		}

		/// <summary>
		/// Replaces all children with one text atom. A null or empty text leaves the element with
		/// no children.
		/// </summary>
		void SetInnerText(string strText) {
			this.arrAtoms.Clear();
			if (Ut.Text.IsNotEmpty(strText)) {
				Data data = new Data(strText, this);
				arrAtoms.Add(data);
			}
		}
		#endregion
	}
}
