/*
 * Thirty Unicode general category codes, with implicit values from zero in declaration order.
 */
namespace NBidi
{
	//http://unicode.org/Public/UNIDATA/UnicodeData.txt: GeneralCategory
	public enum UnicodeGeneralCategory
	{
		Lu, Ll, Lt, Lm, Lo, Mn, Mc, Me, Nd, Nl,
		No, Pc, Pd, Ps, Pe, Pi, Pf, Po, Sm, Sc,
		Sk, So, Zs, Zl, Zp, Cc, Cf, Cs, Co, Cn
	}
}
