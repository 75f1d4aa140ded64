/// <summary>
/// Concrete implementation of a transformation which swaps two dimensions or axes
/// </summary>
public class Exchange : BaseTransformation
{
	/// <summary>
	/// This enum holds all combinations of allowed exchanges. Vaues denote the
	/// dimesions which are exchanged.
	/// </summary>
	public enum Exchanges
	{
		XY,
		XZ,
		YZ
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="Exchange"/> class
	/// </summary>
	/// <param name="exchange">The Exchange instance</param>
	/// <param name="gridSize">The dimensions of the level</param>
	public Exchange(Exchanges exchange, Vector gridSize) : base(gridSize)
	{
		_exchange = exchange;
	}

	#region implemented abstract methods
	/// <summary>
	/// This method transforms the point according to the chosen exchange. 
	///
	/// This class checks for cube uniformity. (I.e. swapping dimensions of different sizes is not allowed) 
	/// </summary>
	/// <param name="point">Point</param>
	public override Vector Transform(Vector point)
	{
		// The point is modified in place and also returned, so the caller's Vector changes too.
		switch (_exchange)
		{
			case Exchanges.XY:
				{
					// When the two sizes differ the point is returned unchanged, so on a 3x3x2
					// grid XZ and YZ act as the identity.
					if (_gridSize.X == _gridSize.Y)
					{
						int temp = point.X;
						point.X = point.Y;
						point.Y = temp;
					}

					break;
				}

			case Exchanges.XZ:
				{
					if (_gridSize.X == _gridSize.Z)
					{
						int temp = point.X;
						point.X = point.Z;
						point.Z = temp;
					}

					break;
				}

			case Exchanges.YZ:
				{
					if (_gridSize.Y == _gridSize.Z)
					{
						int temp = point.Y;
						point.Y = point.Z;
						point.Z = temp;
					}

					break;
				}
		}

		return point;
	}

	/// <summary>
	/// Checks whether the current instance is the inverse of <paramref name="transformation"/>.
	/// </summary>
	/// <returns><c>true</c>, the transformation is inverse to the current instance, <c>false</c> otherwise.</returns>
	/// <param name="transformation">The transformation to check against.</param>
	public override bool IsInverseTransformation(BaseTransformation transformation)
	{
		// A swap undoes itself, so an exchange is the inverse of another exchange only when both
		// swap the same pair of axes.
		if (transformation is Exchange)
		{
			return this._exchange == ((Exchange)transformation)._exchange;
		}

		return false;
	}
	#endregion

	/// <summary>
	/// The chosen exchange.
	/// </summary>
	private readonly Exchanges _exchange;
}
