namespace AlneNex.Licensing
{
	/// <summary>All possible products</summary>
	public enum Product
	{
		/// <summary>
		/// Explicit value; keep it stable, since it identifies this product.
		/// </summary>
		SlimKeys = 8,
	}
}
