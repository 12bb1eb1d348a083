namespace NBidi
{
	//http://unicode.org/Public/UNIDATA/UnicodeData.txt: GeneralCategory
	public enum ArabicShapeJoiningType
	{
		/// <summary>
		/// Declaration order sets the values, from R as 0 to T as 5.
		/// </summary>
		R, //Right joining
		L, //Left joining
		D, //Dual joining
		C, //Join causing
		U, //Non-joining
		T  //Transparent
	}
}
