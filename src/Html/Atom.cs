/*
 * Defines the contract for HTML tree nodes: typed, parented, serializable and cloneable.
 */
using System;
using System.Text;

namespace ME.Html
{
    public interface Atom
    {
        AtomTyp Typ { get; }

        Element Parent { get; set; }

        /// <summary>
        /// Appends markup to sb; atomPrev is by ref, so implementations may replace it.
        /// </summary>
        void GetOuterHTML(int nNestedLevel, ref Atom atomPrev, Boolean bGenerateDoctype, StringBuilder sb);

        Atom CloneAtom();
    }
}
