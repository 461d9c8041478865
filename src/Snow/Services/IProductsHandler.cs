namespace Snow.Services
{
	/// <summary>
	/// Grants a purchased product; the store calls it when a purchase completes. Returns false for
	/// a product it does not know.
	/// </summary>
	public interface IProductsHandler
	{
		bool HandleProduct( string productId );
	}
}
