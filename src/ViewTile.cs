using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the three in-game view buttons: it shows the target and the current projection of its view,
/// one cell per projected position.
/// </summary>
public class ViewTile : MonoBehaviour
{
	private static readonly Color RightColor = new Color(0.3f, 0.9f, 0.3f);
	private static readonly Color MissingColor = new Color(1f, 1f, 1f, 0.3f);
	private static readonly Color WrongColor = new Color(0.9f, 0.2f, 0.2f);
	private static readonly Color HighlightColor = new Color(1f, 0.8f, 0.2f);

	public Text Label;
	public Button AssignedButton;

	private Image[,] _cells = new Image[0, 0];
	private bool _highlighted;

	/// <summary>
	/// Marks the tile whose view the camera faces by tinting its label.
	/// </summary>
	public bool Highlighted
	{
		get { return _highlighted; }
		set
		{
			_highlighted = value;
			Label.color = value ? HighlightColor : Color.white;
		}
	}

	/// <summary>
	/// Lays out the cells as GameController.GetMatrixFromPerspective projects: front X by Y, left Z by
	/// Y, top X by Z. The grid keeps its cells while the size stays the same.
	/// </summary>
	public void CreateGrid(Vector gridSize, GameController.Perspective perspective)
	{
		int columns = perspective == GameController.Perspective.Left ? gridSize.Z : gridSize.X;
		int rows = perspective == GameController.Perspective.Top ? gridSize.Z : gridSize.Y;
		if (_cells.GetLength(0) == columns && _cells.GetLength(1) == rows)
			return;

		GridLayoutGroup grid = GetComponentInChildren<GridLayoutGroup>(true);
		foreach (Image cell in _cells)
			DestroyImmediate(cell.gameObject);
		grid.constraintCount = Mathf.Max(columns, 1);

		// Rows are laid out from the top, so the highest row of the view comes first.
		_cells = new Image[columns, rows];
		for (int row = rows - 1; row >= 0; row--)
		{
			for (int column = 0; column < columns; column++)
			{
				GameObject cell = new GameObject("Cell", typeof(RectTransform));
				cell.GetComponent<RectTransform>().SetParent(grid.transform, false);
				_cells[column, row] = cell.AddComponent<Image>();
			}
		}
	}

	/// <summary>
	/// Shows each cell as right (in both views), missing (in the target only), wrong (in the current
	/// view only) or empty.
	/// </summary>
	public void UpdateGrid(bool[,] current, bool[,] target)
	{
		for (int column = 0; column < _cells.GetLength(0); column++)
		{
			for (int row = 0; row < _cells.GetLength(1); row++)
			{
				bool built = current[column, row];
				bool wanted = target[column, row];
				_cells[column, row].color = built ? (wanted ? RightColor : WrongColor) : (wanted ? MissingColor : Color.clear);
			}
		}
	}
}
