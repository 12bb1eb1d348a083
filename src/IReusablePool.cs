//! \brief Reusable pool structure, with an initializer
//! 
public interface IReusablePool
{
	/// <summary>
	/// Acquire returns an untyped object; callers cast it and later pass that same object to
	/// Release.
	/// </summary>
	object Acquire();
	void Release(object handle);
}
