/// <summary>
/// BaseTransformation is a superclass for all matrix transformations. It provides a common interface for all derived
/// transformations. 
/// </summary>
public abstract class BaseTransformation
{
	/// <summary>
	/// A reference of the level size dimensions
	/// </summary>
	protected readonly Vector _gridSize;

	/// <summary>
	/// This methods transforms the point according the derived transformation instance 
	/// </summary>
	/// <returns>The point.</returns>
	/// <param name="point">Point.</param>
	public abstract Vector Transform(Vector point);

	/// <summary>
	/// Check whether the current transformation and another are the inverse of each other
	/// </summary>
	/// <returns><c>true</c>, if both transformations are inverse of each other, <c>false</c> otherwise.</returns>
	/// <param name="transformation">The compared transformation.</param>
	public abstract bool IsInverseTransformation(BaseTransformation transformation);

	/// <summary>
	/// Instanciate a new matix transformation
	/// </summary>
	/// <param name="gridSize">The level dimensions</param>
	public BaseTransformation(Vector gridSize)
	{
		// Kept by reference; Vector is a mutable class, so later changes to the caller's instance
		// change how this transformation maps points.
		_gridSize = gridSize;
	}
}
