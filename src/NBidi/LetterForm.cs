/*
 * Positional letter forms numbered zero to three: initial, medial, final, isolated.
 */
namespace NBidi
{
	public enum LetterForm
	{
		Initial = 0,
		Medial,
		Final,
		Isolated
	}
}
