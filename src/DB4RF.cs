namespace LANNOLOR.DB4CLR
{

/// <summary>
/// Today the place holder for what will likely some day be a safe pointer into the buffer.
/// </summary>
public struct DB4RF 
{
	/// <summary>
	/// A single byte gives the struct a non-zero size.
	/// </summary>
	public byte dummy;
}

}
