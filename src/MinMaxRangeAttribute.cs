/*
 * Marks a Vector2 field as a min/max range; the constructor overload chosen sets UseFloat for int
 * or float.
 */
using UnityEngine;

public class MinMaxRangeAttribute : PropertyAttribute
{
	public Vector2 MinMax;
	public bool UseFloat;

	public MinMaxRangeAttribute(int min, int max)
	{
		UseFloat = false;
		this.MinMax = new Vector2(min, max);
	}
	public MinMaxRangeAttribute(float min, float max)
	{
		UseFloat = true;
		this.MinMax = new Vector2(min, max);
	}
}
