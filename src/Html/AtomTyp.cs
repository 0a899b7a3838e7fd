/*
 * Kinds of document atoms, each one reported by an atom's Typ property.
 */
namespace ME.Html
{
	public enum AtomTyp
	{
		TypElement,
		TypData,
		TypRemark,
		TypDoctype
	}
}
