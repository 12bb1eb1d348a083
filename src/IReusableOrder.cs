/// <summary>
/// Contract exposing an Order and accepting the IReusablePool it is set up with.
/// </summary>
public interface IReusableOrder
{
	Order GetOrder();
	void SetupReusuable(IReusablePool pool);
}
