/*
 * Generic helpers for two- and three-dimensional arrays: counting cells equal to a value,
 * comparing two grids cell by cell, building a boolean cube from a Vector's dimensions, and
 * copying one cube into another.
 */
using System;

public static class ArrayExt
{
	/// <summary>
	/// Counts cells for which the cell's own Equals returns true against value, scanning row by
	/// row.
	/// </summary>
	public static int Occurences<T>(T[,] arr, T value)
	{
		int count = 0;
		for (int i = 0; i < arr.GetLength(0); i++)
		{
			for (int j = 0; j < arr.GetLength(1); j++)
			{
				if (arr[i, j].Equals(value))
					count++;
			}
		}
		return count;
	}

	public static bool ArrayEquality<T>(T[,] arr1, T[,] arr2)
	{
		// Differing dimensions return false before any cell is read; otherwise the first unequal
		// cell ends the scan with false.
		if ((arr1.GetLength(0) == arr2.GetLength(0)) && (arr1.GetLength(1) == arr2.GetLength(1)))
		{
			for (int i = 0; i < arr1.GetLength(0); i++)
			{
				for (int j = 0; j < arr1.GetLength(1); j++)
				{
					if (!arr1[i, j].Equals(arr2[i, j]))
						return false;
				}
			}
			return true;
		}
		return false;
	}

	public static bool[,,] CreateMatrix(Vector dim, bool initial)
	{
		// Vector's X, Y and Z become the three array lengths.
		bool[,,] cube = new bool[dim.X, dim.Y, dim.Z];
		for (int i = 0; i < cube.GetLength(0); i++)
		{
			for (int j = 0; j < cube.GetLength(1); j++)
			{
				for (int k = 0; k < cube.GetLength(2); k++)
				{
					cube[i, j, k] = initial;
				}
			}
		}
		return cube;
	}

	/// <summary>
	/// Bounds come from source only, so target must be at least as large in each dimension or
	/// indexing throws.
	/// </summary>
	public static void Transfer<T>(T[, ,] source, T[, ,] target)
	{
		for (int i = 0; i < source.GetLength(0); i++)
		{
			for (int j = 0; j < source.GetLength(1); j++)
			{
				for (int k = 0; k < source.GetLength(2); k++)
				{
					target[i, j, k] = source[i, j, k];
				}
			}	
		}
	}
}
