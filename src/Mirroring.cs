/// <summary>
/// This class implements a matrix transformation which mirrors the x, y or z dimension of the matrix 
/// </summary>
public class Mirroring : BaseTransformation
{
	/// <summary>
	/// The matrix dimension to mirror
	/// </summary>
	public enum Axis
	{
		X, Y, Z
	}

	/// <summary>
	/// Instantiate a new mirroring instance
	/// </summary>
	/// <param name="dimension">The mirrored dimension</param>
	/// <param name="gridSize">The dimensions of the level</param>
	public Mirroring(Axis dimension, Vector gridSize) : base(gridSize)
	{
		this._axis = dimension;
	}

	/// <summary>
	/// This method transforms the point according to the selected axis.
	/// </summary>
	/// <returns>The transformed point </returns>
	/// <param name="point">The point to transform</param>
	public override Vector Transform(Vector point)
	{
		// The point is changed in place and also returned; the caller's Vector is modified.
		switch (_axis)
		{
		case Axis.X:
			{
				// Maps index i to size-1-i; with X size 4, 0 becomes 3 and 1 becomes 2, so
				// applying it twice gives back the input.
				point.X = _gridSize.X - 1 - point.X;
				break;
			}

		case Axis.Y:
			{
				point.Y = _gridSize.Y - 1 - point.Y;
				break;
			}

		case Axis.Z:
			{
				point.Z =  _gridSize.Z - 1 - point.Z;
				break;
			}
		}


		return point;
	}

	public override bool IsInverseTransformation(BaseTransformation transformation)
	{
		// A mirror is its own inverse, so it matches only another mirror on the same axis.
		if (transformation is Mirroring)
		{
			return this._axis == ((Mirroring)transformation)._axis;
		}

		return false;
	}


	/// <summary>
	/// The dimension of reference to mirror
	/// </summary>
	private readonly Axis _axis;
}
