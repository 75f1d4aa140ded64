/*
 * Editor mode of the game controller: it loads levels of the selected set, lets cubes be added and
 * removed, and saves, creates, deletes, reorders or moves levels through on-screen buttons and
 * keys. Time limits, correctness checks and effects are turned off. Edits live in CurrentMatrix;
 * SaveCurrentLevel turns that matrix back into the level's cube list and writes all level data.
 * Game.CurrentLevelIndex is the shared cursor into CurrentSet that navigation, deletion and
 * reordering update before a level is reloaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorController : GameController
{
	private const float ButtonWidth = 60f;
	private const float ButtonHeight = 35f;
	private const string SetLabelPattern = "{0} ({1})";

	private int _setIndex;
	private string[] _setLabels;

	public override bool IsTimeLimited { get { return false; } }
	public LevelSet CurrentSet { get; protected set; }
	public override bool IsCorrect { get { return false; } }
	public override bool IsMinimalAndCorrect { get { return false; } }
	protected override bool EnableEffects { get { return false; } }

	/// <summary>
	/// Points CurrentSet and the current index at the level's place in the selected set; IndexOf
	/// gives -1 if the level is not there. It empties the scene, calls the base load with shuffling
	/// off whatever shuffle says, re-adds each stored cube, then refreshes the set toolbar and
	/// raises one perspective change.
	/// </summary>
	public override void LoadLevel(Level level, bool shuffle)
	{
		this.CurrentSet = Game.Levels[Preferences.SelectedSet];
		Game.CurrentLevelIndex = Game.Levels[Preferences.SelectedSet].IndexOf(level);
		this.ClearCubes();
		base.LoadLevel(level, false);

		foreach (Vector v in level.Cubes)
			this.AddCube(v, false);

		_setIndex = level.Set;
		UpdateSetLabels();
		RaisePerspectiveChanged();
	}

	public override void ClearCubes()
	{
		// Every cube is hidden first, then removed through its grid position; the loop always
		// takes element 0 and relies on RemoveCube taking that cube out of _visibleCubes, or it
		// would not end.
		if (_visibleCubes.Count > 0) {
			foreach (BaseObject o in _visibleCubes)
				o.gameObject.SetActive(false);
			while (_visibleCubes.Count > 0)
			{
				Vector v = this._cubeToGrid[this._visibleCubes[0]];
				this.RemoveCube(v, false);
			}
			this._changeLog.Clear();
			
			RaisePerspectiveChanged();
		}
	}

	/// <summary>
	/// Scans the whole matrix in x, y, z order; in a 2x1x1 matrix with only [1,0,0] set, the level
	/// ends up with the single cube (1,0,0). The cube list is replaced, not merged, and all level
	/// data is written.
	/// </summary>
	private void SaveCurrentLevel()
	{
		List<Vector> newVectors = new List<Vector>();
		for (int x = 0; x < this.CurrentMatrix.GetLength(0); x++)
		{
			for (int y = 0; y < this.CurrentMatrix.GetLength(1); y++)
			{
				for (int z = 0; z < this.CurrentMatrix.GetLength(2); z++)
				{
					if (this.CurrentMatrix[x, y, z])
						newVectors.Add(new Vector(x, y, z));
				}
			}
		}
		this.CurrentLevel.Cubes.Clear();
		this.CurrentLevel.Cubes.AddRange(newVectors);
		
		Game.SerializeLevelData();
	}

	/// <summary>
	/// The empty level goes to the end of the current set and becomes current, so New on a set of 4
	/// loads index 4.
	/// </summary>
	private void NewLevel()
	{
		Level level = new Level();
		level.Set = Preferences.SelectedSet;
		CurrentSet.Add(level);
		
		Game.CurrentLevelIndex = CurrentSet.Count - 1;
		this.LoadLevel(CurrentSet[Game.CurrentLevelIndex]);
	}

	private void DeleteCurrentLevel()
	{
		// A set is never emptied. Deleting index 3 moves to index 2, which shows the level that
		// came before it; deleting index 0 keeps index 0, which now holds the level that followed
		// it.
		if (CurrentSet.Count > 1) {
			CurrentSet.Remove(CurrentLevel);
			
			// load previous or equal level after deletion
			if (Game.CurrentLevelIndex > 0)
				Game.CurrentLevelIndex--;
			
			LoadLevel(CurrentSet[Game.CurrentLevelIndex]);
			Game.SerializeLevelData();
		}
	}
	
	private void ChangeLevelIndex(Level level, int index)
	{
		// The range check makes "<" on the first level and ">" on the last one do nothing.
		if (index > -1 && index < CurrentSet.Count) {
			Game.Levels[Preferences.SelectedSet].ChangeIndex(level, index);
			Game.CurrentLevelIndex = index;
			Game.SerializeLevelData();
		}
	}
	
	private void NextLevel()
	{
		if (Game.CurrentLevelIndex + 1 < CurrentSet.Count)
		{
			this.LoadLevel(CurrentSet[Game.CurrentLevelIndex + 1]);
		}
	}

	private void PreviousLevel()
	{
		if (Game.CurrentLevelIndex > 0)
		{
			this.LoadLevel(CurrentSet[Game.CurrentLevelIndex - 1]);
		}
	}

	// removes cubes in a semi random order
	private void Optimize()
	{
		// Works on a copy so the saved projections always come from the unedited shape. A cube is
		// dropped only if the top, left and front projections stay unchanged, checked against the
		// copy with the removals made so far. Scanning starts at a random cell and wraps, so in a
		// dimension of size 3 starting at 2 the order is 2, 0, 1, and runs can keep different
		// cubes.
		bool[,,] tempMatrix = (bool[,,]) this.CurrentMatrix.Clone();
		
		Dictionary<Perspective, bool[,]> projections = new Dictionary<Perspective, bool[,]>();
		projections[Perspective.Top] = GetMatrixFromPerspective(Perspective.Top, tempMatrix);
		projections[Perspective.Left] = GetMatrixFromPerspective(Perspective.Left, tempMatrix);
		projections[Perspective.Front] = GetMatrixFromPerspective(Perspective.Front, tempMatrix);

		// random starting point
		int xStart = Random.Range(0, tempMatrix.GetLength(0));
		int yStart = Random.Range(0, tempMatrix.GetLength(1));
		int zStart = Random.Range(0, tempMatrix.GetLength(2));
		for (int x1 = 0; x1 < tempMatrix.GetLength(0); x1++)
		{
			for (int y1 = 0; y1 < tempMatrix.GetLength(1); y1++)
			{
				for (int z1 = 0; z1 < tempMatrix.GetLength(2); z1++)
				{
					// visit every node
					int x = (xStart + x1) % tempMatrix.GetLength(0);
					int y = (yStart + y1) % tempMatrix.GetLength(1);
					int z = (zStart + z1) % tempMatrix.GetLength(2);
					if (tempMatrix[x, y, z])
					{
						tempMatrix[x, y, z] = false;
						foreach (KeyValuePair<Perspective, bool[,]> projection in projections)
						{
							bool[,] projectionMatrix = GetMatrixFromPerspective(projection.Key, tempMatrix);
							if (!ArrayExt.ArrayEquality(projectionMatrix, projection.Value))
							{
								// restore value if projection matrix has changed
								tempMatrix[x, y, z] = true;
								break;
							}
						}
					}
				}
			}
		}
		
		// The reduced matrix is copied back, saved and reloaded so the scene matches the stored
		// cubes.
		ArrayExt.Transfer(tempMatrix, this.CurrentMatrix);
		this.SaveCurrentLevel();
		this.LoadLevel(this.CurrentLevel);
	}

	private void UpdateSetLabels()
	{
		// One toolbar label per set, as name and level count, so a set of 12 levels reads "Name
		// (12)". Localization.SetNames needs at least as many entries as there are sets.
		this._setLabels = new string[Game.Levels.Count];
		for (int i = 0; i < this._setLabels.Length; i++)
		{
			this._setLabels[i] = string.Format(SetLabelPattern, Localization.SetNames[i], Game.Levels[i].Count);
		}
	}

	/// <summary>
	/// Adds a cube at every cell and raises the perspective change once at the end, not once per
	/// cube.
	/// </summary>
	private void Fill()
	{
		for (int x = 0; x < this.CurrentMatrix.GetLength(0); x++)
		{
			for (int y = 0; y < this.CurrentMatrix.GetLength(1); y++)
			{
				for (int z = 0; z < this.CurrentMatrix.GetLength(2); z++)
				{
					this.AddCube(new Vector(x, y, z), false);
				}
			}
		}
		RaisePerspectiveChanged();
	}

	/// <summary>
	/// Sorts the current set by Level.CompareTo, keeps the current level current and saves the levels.
	/// </summary>
	private void Reorder()
	{
		CurrentSet.Sort();
		Game.CurrentLevelIndex = CurrentSet.IndexOf(CurrentLevel);
		Game.SerializeLevelData();
	}

	protected void OnGUI()
	{
		if (this.UI.State == UIController.States.Ingame)
		{
			// The counter is 1-based: index 0 in a set of 5 shows "1/5".
			GUI.Label(new Rect(Screen.width * .5f, 0, ButtonWidth, ButtonHeight), (Game.CurrentLevelIndex + 1).ToString() + "/" + CurrentSet.Count);

			if (GUI.Button(new Rect(0, Screen.height * .4f, ButtonWidth, ButtonHeight), "<<"))
				this.PreviousLevel();
			if (GUI.Button(new Rect(Screen.width - ButtonWidth, Screen.height * .4f, ButtonWidth, ButtonHeight), ">>"))
				this.NextLevel();

			float y = Screen.height - (ButtonHeight + 105);
			if (GUI.Button(new Rect((Screen.width - ButtonWidth) * .5f - ButtonWidth, y, ButtonWidth, ButtonHeight), "Save"))
				this.SaveCurrentLevel();
			if (GUI.Button(new Rect((Screen.width - ButtonWidth) * .5f, y, ButtonWidth, ButtonHeight), "New"))
				this.NewLevel();
			if (GUI.Button(new Rect((Screen.width + ButtonWidth) * .5f, y, ButtonWidth, ButtonHeight), "Delete"))
				this.DeleteCurrentLevel();

			y = Screen.height - ButtonHeight;
			if (GUI.Button(new Rect(Screen.width * .5f - ButtonWidth, y, ButtonWidth, ButtonHeight), "<"))
				this.ChangeLevelIndex(CurrentLevel, Game.CurrentLevelIndex - 1);
			if (GUI.Button(new Rect(Screen.width * .5f, y, ButtonWidth, ButtonHeight), ">"))
				this.ChangeLevelIndex(CurrentLevel, Game.CurrentLevelIndex + 1);

			y = Screen.height - (ButtonHeight * 2.5f);
			int setIndex = GUI.Toolbar(new Rect(0, y, Screen.width, ButtonHeight), _setIndex, _setLabels);
			// Clicking the tab that is already selected does not count as a change; _setIndex
			// follows the click even if the move below is refused.
			if (GUI.changed && setIndex != _setIndex)
			{
				_setIndex = setIndex;
				// A level is moved to another set only if that leaves at least one level in the
				// current set; afterwards the previous level is shown, or the new first one.
				if (CurrentSet[Game.CurrentLevelIndex].Set != _setIndex && CurrentSet.Count > 1)
				{
					Game.Levels.ChangeSet(CurrentSet[Game.CurrentLevelIndex], _setIndex);
					UpdateSetLabels();
					LoadLevel(CurrentSet[Mathf.Max(Game.CurrentLevelIndex - 1, 0)]);
				}
			}
		}
	}
	
	protected void Update()
	{
		// The base per-frame logic runs before any editor key is handled.
		base.Update();

		if (this.UI.State == UIController.States.Ingame)
		{
			// The else-if chain handles at most one key per frame, in the order left, right, O, F,
			// S.
			if (Input.GetKeyUp(KeyCode.LeftArrow))
				this.PreviousLevel();
			else if (Input.GetKeyUp(KeyCode.RightArrow))
				this.NextLevel();
			else if (Input.GetKeyUp(KeyCode.O))
				this.Optimize();
			else if (Input.GetKeyUp(KeyCode.F))
				this.Fill();
			else if (Input.GetKeyUp(KeyCode.S))
				this.Reorder();
		}
	}
}
