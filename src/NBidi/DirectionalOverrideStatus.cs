/*
 * Three override states for text direction: neutral, right-to-left, left-to-right.
 */
namespace NBidi
{
	public enum DirectionalOverrideStatus
	{
		Neutral,
		RTL,
		LTR
	}
}
