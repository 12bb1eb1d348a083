/*
 * Compatibility formatting tags of Unicode decomposition mappings, with None listed first as value
 * zero.
 */
namespace NBidi
{
	//http://unicode.org/Public/UNIDATA/UnicodeData.txt: Decomposition Mapping
	public enum UnicodeDecompositionType
	{
		None,
		Font,
		NoBreak,
		Initial,
		Medial,
		Final,
		Isolated,
		Circle,
		Super,
		Sub,
		Vertical,
		Wide,
		Narrow,
		Small,
		Square,
		Fraction,
		Compat
	}
}
