/// <summary>
/// Contract for objects that reset their state through a single PrepareForReuse call.
/// </summary>
public interface IReusable
{
	void PrepareForReuse();
}
