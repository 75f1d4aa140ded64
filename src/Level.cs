/*
 * Serializable puzzle level: a grid size, the occupied cube positions and the set it belongs to.
 * Matrix turns the positions into a boolean grid. Levels sort by set, then by a difficulty value
 * computed from that grid's three projections.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("Level")]
public class Level : IComparable<Level>
{
	[XmlAttribute]
	public int Set = -1;

	[XmlElement("Size")]
	public Vector GridSize = new Vector(4,4,4);

	[XmlArray("Cubes")]
	public List<Vector> Cubes { get; private set; }

	public Level()
	{
		Cubes = new List<Vector>();
	}

	public Level(int set, Vector size) : this()
	{
		Set = set;
		GridSize = size;
	}

	public Level(Vector size, IEnumerable<Vector> cubes) : this(-1, size)
	{
		Cubes.AddRange(cubes);
	}

	public Level(int set, Vector size, IEnumerable<Vector> cubes) : this(set, size)
	{
		Cubes.AddRange(cubes);
	}

	public bool[,,] Matrix
	{
		get
		{
			var arr = ArrayExt.CreateMatrix(GridSize, false);
			foreach(var vec in Cubes)
			{
				// Each position must lie inside GridSize or indexing throws; duplicate positions
				// set the same cell again.
				arr[vec.X, vec.Y, vec.Z] = true;
			}
			return arr;
		}
	}

	protected float CalculatedDifficulty
	{
		get
		{
			var cube = Matrix;
			var top = GameController.GetMatrixFromPerspective(GameController.Perspective.Top, cube);
			var left = GameController.GetMatrixFromPerspective(GameController.Perspective.Left, cube);
			var front = GameController.GetMatrixFromPerspective(GameController.Perspective.Front, cube);

			var topCubeCount = ArrayExt.Occurences(top, true);
			var leftCubeCount = ArrayExt.Occurences(left, true);
			var frontCubeCount = ArrayExt.Occurences(front, true);
			// Averages the filled cells of the three projections and divides by cube count.
			// Example: 4 cubes projecting to 4, 2 and 3 cells give (4+2+3)/3 = 3, then 3/4 = .75.
			var avg = (topCubeCount + leftCubeCount + frontCubeCount)/3.0f;
			return avg/Cubes.Count;				
		}
	}

	public int CompareTo(Level other)
	{
		if (Set == other.Set)
			return other.CalculatedDifficulty.CompareTo(CalculatedDifficulty);
		return Set.CompareTo(other.Set);
	}
}
