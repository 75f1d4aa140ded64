using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public abstract class GameController : MonoBehaviour
{
	/// <summary>
	/// The game event triggers.
	/// </summary>
	[System.Flags]
	public enum Triggers
	{
		None = 0,
		BecameCorrect = 1,
		TimeElapsed = 2
	}
	/// <summary>
	/// The game event.
	/// </summary>
	public enum GameEvent
	{
		LevelSolved,
		LevelChanged,
		TimeElapsed
	}
	/// <summary>
	/// The game ratings.
	/// </summary>
	[System.Flags]
	public enum Rating
	{
		Unrated = 0,
		Solved = 1,
		SolvedOptimal = 2,
		SolvedFast = 4
	}
	/// <summary>
	/// The game perspective.
	/// </summary>
	public enum Perspective
	{
		Front,
		Back,
		Left,
		Right,
		Top,
		Bottom,
		Bird
	}
	/// <summary>
	/// The change entry.
	/// </summary>
	protected struct ChangeEntry
	{
		public readonly ChangeAction Action;
		public readonly Vector GridPosition;
		
		public ChangeEntry(ChangeAction action, Vector gridPosition)
		{
			Action = action;
			GridPosition = gridPosition;
		}
		
		public enum ChangeAction
		{
			Added,
			Removed
		}
	}
	private const int TransformationCount = 4;
	private const float FastSolveLimit = 0.5f;
	private const float TimerStartDelay = 3f;
	private const float TileFadeTime = 0.5f;
	public delegate void GameStateChanged(GameController controller, GameEvent e);
	public delegate void ViewChanged(GameController controller);
	public GameStateChanged OnGameStateChanged;
	public ViewChanged OnViewChanged;
	protected bool _isPlaying = false;
	protected float _stateChanged;
	protected float _lateralTileOpacity = 1f;
	protected GameController.Triggers _triggers;
	protected readonly Queue<BaseObject> _poolCubes = new Queue<BaseObject>();
	protected readonly List<BaseObject> _visibleCubes = new List<BaseObject>();
	protected readonly Queue<BaseObject> _poolLateralTiles = new Queue<BaseObject>();
	protected readonly Dictionary<Perspective, BaseObject[]> _perspectiveTiles = new Dictionary<Perspective, BaseObject[]>();
	protected readonly Dictionary<BaseObject, Vector> _cubeToGrid = new Dictionary<BaseObject, Vector>();
	protected readonly Dictionary<Vector, BaseObject> _gridToCube = new Dictionary<Vector, BaseObject>();
	protected readonly Stack<ChangeEntry> _changeLog = new Stack<ChangeEntry>();
	protected readonly Dictionary<Perspective, bool[,]> _targetPerspectives = new Dictionary<Perspective, bool[,]>(); 
	/// <summary>
	/// Gets or sets the UI controller.
	/// </summary>
	/// <value>The UI.</value>
	/// <remarks>
	/// Should exist only once in the scene.
	/// </remarks>
	public UIController UI
	{
		get;
		set;
	}
	/// <summary>
	/// Gets or sets the camera controller.
	/// </summary>
	/// <value>The camera controller.</value>
	/// <remarks>
	/// Should exist only once in the scene.
	/// </remarks>
	public CameraController CameraController {
		get;
		set;
	}
	/// <summary>
	/// Gets or sets the color provider.
	/// </summary>
	/// <value>The color provider.</value>
	/// <remarks>
	/// Should be accessible by a gameobject (within or outside the scene).
	/// </remarks>
	public ColorProvider ColorProvider {
		get;
		set;
	}
	/// <summary>
	/// Gets the size of the grid.
	/// </summary>
	/// <value>The size of the grid.</value>
	public virtual Vector GridSize {
		get;
		protected set;
	}
	/// <summary>
	/// Gets the current level.
	/// </summary>
	/// <value>The current level.</value>
	public virtual Level CurrentLevel {
		get;
		protected set;
	}
	/// <summary>
	/// Gets the current matrix.
	/// </summary>
	/// <value>The current matrix.</value>
	public virtual bool[,,] CurrentMatrix {
		get;
		protected set;
	}
	/// <summary>
	/// Gets the target matrix.
	/// </summary>
	/// <value>The target matrix.</value>
	public virtual bool[,,] TargetMatrix {
		get;
		protected set;
	}
	/// <summary>
	/// Gets the cube count.
	/// </summary>
	/// <value>The cube count.</value>
	public virtual int CurrentCubeCount {
		get {
			return _visibleCubes.Count;
		}
	}
	/// <summary>
	/// Gets the target cube count.
	/// </summary>
	/// <value>The target cube count.</value>
	public virtual int TargetCubeCount {
		get;
		protected set;
	}
	/// <summary>
	/// Gets the moves count.
	/// </summary>
	/// <value>The moves count.</value>
	public virtual int Moves {
		get {
			return _changeLog.Count;
		}
	}
	/// <summary>
	/// Gets the last rating.
	/// </summary>
	/// <value>The last rating.</value>
	public virtual Rating LastRating {
		get;
		protected set;
	}
	/// <summary>
	/// Gets the score.
	/// </summary>
	/// <value>The score.</value>
	public virtual long Score {
		get {
			return 0;
		}
	}
	/// <summary>
	/// Gets the start time of the level.
	/// </summary>
	/// <value>The start time of the level.</value>
	public virtual float TimeLevelStarted {
		get;
		protected set;
	}
	/// <summary>
	/// Gets the solving time of the level.
	/// </summary>
	/// <value>The solving time of the level.</value>
	public virtual float SolvingTime {
		get;
		protected set;
	}
	/// <summary>
	/// Gets the time passed since the level has been started.
	/// </summary>
	/// <value>The elapsed time of the level.</value>
	public virtual float ElapsedTime {
		get {
			// The timer starts TimerStartDelay seconds after the level loads and never goes below
			// zero: 2 s after loading it reads 0, and 10 s after it reads 7.
			return Mathf.Max(Time.time - TimeLevelStarted - TimerStartDelay, 0);
		}
	}
	/// <summary>
	/// Returns whether the game uses effects.
	/// </summary>
	/// <value>true if the game uses effects; otherwise, false.</value>
	protected virtual bool EnableEffects {
		get {
			return true;
		}
	}
	/// <summary>
	/// Gets a value indicating whether this instance is time limited.
	/// </summary>
	/// <value><c>true</c> if this instance is time limited; otherwise, <c>false</c>.</value>
	public abstract bool IsTimeLimited
	{
		get;
	}
	/// <summary>
	/// Gets a value indicating whether this instance time elapsed.
	/// </summary>
	/// <value><c>true</c> if this instance time elapsed; otherwise, <c>false</c>.</value>
	public virtual bool TimeElapsed {
		get {
			return (_triggers & GameController.Triggers.TimeElapsed) != 0;
		}
	}
	/// <summary>
	/// Gets a value indicating whether this instance is minimal and correct.
	/// </summary>
	/// <value><c>true</c> if this instance is minimal and correct; otherwise, <c>false</c>.</value>
	public virtual bool IsMinimalAndCorrect {
		get {
			// The built shape counts as minimal when it uses no more cubes than the target level,
			// even if it differs from the target cube by cube.
			return _visibleCubes.Count <= TargetCubeCount && IsCorrect;
		}
	}
	/// <summary>
	/// Gets a value indicating whether this instance is correct.
	/// </summary>
	/// <value><c>true</c> if this instance is correct; otherwise, <c>false</c>.</value>
	public virtual bool IsCorrect {
		get {
			// An empty grid never counts as correct, even though an empty target would produce
			// matching all-false views.
			if (_visibleCubes.Count > 0) {
				// Only the top, left and front views are compared; back, right and bottom are the
				// same silhouettes mirrored.
				return ArrayExt.ArrayEquality(GetMatrixFromPerspective(Perspective.Top, CurrentMatrix), _targetPerspectives[Perspective.Top])
					&& ArrayExt.ArrayEquality(GetMatrixFromPerspective(Perspective.Left, CurrentMatrix), _targetPerspectives[Perspective.Left])
					&& ArrayExt.ArrayEquality(GetMatrixFromPerspective(Perspective.Front, CurrentMatrix), _targetPerspectives[Perspective.Front]);	
			}
			return false;
		}
	}
	/// <summary>
	/// Closures the rating.
	/// </summary>
	protected virtual void RatingClosure()
	{
		// The achievement needs a solution with strictly fewer cubes than the target level; the <=
		// check is already covered by the < check.
		if ((LastRating & Rating.SolvedOptimal) != 0 &&
		    CurrentCubeCount <= TargetCubeCount && CurrentCubeCount < TargetCubeCount) {
			UI.Social.ReportProgress("ACHIEVEMENT_ID_PLACEHOLDER");	
		}
	}
	/// <summary>
	/// Raises the game state changed event.
	/// </summary>
	/// <param name="e">Event argument.</param>
	protected virtual void RaiseGameStateChanged(GameEvent e)
	{
		switch (e) {
		case GameEvent.TimeElapsed:
			_triggers = _triggers | Triggers.TimeElapsed;
			if (IsCorrect) {
				LastRating = LastRating | Rating.Solved;
			}
			break;
		case GameEvent.LevelSolved:
			_isPlaying = false;
			// The solving time uses the same delayed start as ElapsedTime, so it matches what the
			// timer showed.
			SolvingTime = Mathf.Max(Time.time - TimeLevelStarted - TimerStartDelay, 0);
			LastRating = LastRating | Rating.Solved;
			// Optimal means no more cubes than the target; Fast is added only when the time limit
			// has not already elapsed.
			if (CurrentCubeCount <= TargetCubeCount) {
				LastRating = LastRating | Rating.SolvedOptimal;
				if ((_triggers & Triggers.TimeElapsed) == 0) {
					LastRating = LastRating | Rating.SolvedFast;
				}
			}
			RatingClosure();
			AnalyticsEvent.SendLevelCompleted(this);
			break;
		case GameEvent.LevelChanged:
			// A new level resets the rating and all triggers so that earlier results do not carry
			// over.
			LastRating = Rating.Unrated;
			_isPlaying = true;
			_triggers = Triggers.None;
			break;
		}
		if (OnGameStateChanged != null) {
			OnGameStateChanged(this, e);
		}
	}
	/// <summary>
	/// Raises the perspectives changed event.
	/// </summary>
	protected virtual void RaisePerspectiveChanged()
	{
		if (OnViewChanged != null) {
			OnViewChanged(this);
		}
	}
	/// <summary>
	/// Gets the matrix from perspective.
	/// </summary>
	/// <returns>The matrix from perspective.</returns>
	/// <param name="perspective">Perspective.</param>
	/// <param name="matrix">Matrix.</param>
	public static bool[,] GetMatrixFromPerspective(Perspective perspective, bool[,,] matrix)
	{
		bool[,] view;
		switch (perspective) {
		case Perspective.Front:
			view = new bool[matrix.GetLength(0), matrix.GetLength(1)];
			break;
		case Perspective.Left:
			view = new bool[matrix.GetLength(2), matrix.GetLength(1)];
			break;
		case Perspective.Top:
			view = new bool[matrix.GetLength(0), matrix.GetLength(2)];
			break;
		default:
			return null;
		}
		for (int x = 0; x < view.GetLength(0); x++) {
			for (int y = 0; y < view.GetLength(1); y++) {
				view[x, y] = false;
			}
		}
		for (int x = 0; x < matrix.GetLength(0); x++) {
			for (int y = 0; y < matrix.GetLength(1); y++) {
				for (int z = 0; z < matrix.GetLength(2); z++) {
					switch (perspective) {
					case Perspective.Front:
						view[x, y] = view[x, y] || matrix[x, y, z];
						break;
					case Perspective.Left:
						// The left view reads the z axis reversed, so view column 0 holds the
						// deepest slice: with depth 4, view[0, y] comes from z = 3.
						view[z, y] = view[z, y] || matrix[x, y, matrix.GetLength(2) - 1 - z];
						break;
					case Perspective.Top:
						view[x, z] = view[x, z] || matrix[x, y, z];
						break;
					}
				}
			}
		}
		return view;
	}
	/// <summary>
	/// Adds the cube.
	/// </summary>
	/// <returns>The cube.</returns>
	/// <param name="gridPos">Grid position.</param>
	protected virtual BaseObject AddCube(Vector gridPos)
	{
		return AddCube(gridPos, true);
	}
	/// <summary>
	/// Adds the cube.
	/// </summary>
	/// <returns>The cube.</returns>
	/// <param name="gridPos">Grid position.</param>
	/// <param name="update">if set to <c>true</c> update.</param>
	protected virtual BaseObject AddCube(Vector gridPos, bool update)
	{
		// An occupied cell returns null without changing anything; HandleAddCube relies on this to
		// log only moves that actually happened.
		if (!CurrentMatrix[gridPos.X, gridPos.Y, gridPos.Z]) {
			BaseObject cube;
			if (_poolCubes.Count == 0) {
				GameObject cubeObj = (GameObject)Instantiate(Resources.Load(Global.CubePrefabPath));
				cubeObj.transform.parent = transform;
				cube = cubeObj.GetComponent<BaseObject>();
			} else {
				cube = _poolCubes.Dequeue();
				cube.gameObject.SetActive(true);
			}
			_visibleCubes.Add(cube);
			_cubeToGrid.Add(cube, gridPos);
			_gridToCube.Add(gridPos, cube);
			CurrentMatrix[gridPos.X, gridPos.Y, gridPos.Z] = true;
			MeshRenderer r = ((Cube)cube).CubeCore.GetComponent<MeshRenderer>();
			// The material cycles through the palette by the sum of the coordinates, so
			// neighbouring cubes that differ by one step get different colours.
			r.material = ColorProvider.Materials[(gridPos.X + gridPos.Y + gridPos.Z) % ColorProvider.Materials.Count];
			cube.gameObject.layer = Layer.LayerCube;
			cube.transform.localPosition = GetLocalPosition(gridPos);
			if (EnableEffects) {
				cube.FadeIn();
			} else {
				cube.transform.localScale = Vector3.one;
			}
			if (update) {
				RaisePerspectiveChanged();
			}
			return cube;
		}
		return null;
	}
	/// <summary>
	/// Removes the cube.
	/// </summary>
	/// <param name="gridPos">Grid position.</param>
	protected virtual void RemoveCube(Vector gridPos)
	{
		RemoveCube(gridPos, true);
	}
	/// <summary>
	/// Removes the cube.
	/// </summary>
	/// <param name="gridPos">Grid position.</param>
	/// <param name="update">If set to <c>true</c> update.</param>
	protected virtual void RemoveCube(Vector gridPos, bool update)
	{
		if (_gridToCube.ContainsKey(gridPos)) {
			BaseObject cube = _gridToCube[gridPos];
			// The removed cube moves to the ignore-raycast layer so it can no longer be clicked
			// while it fades or disappears.
			cube.gameObject.layer = Layer.LayerIgnoreRaycast;
			CurrentMatrix[gridPos.X, gridPos.Y, gridPos.Z] = false;
			_cubeToGrid.Remove(cube);
			_gridToCube.Remove(gridPos);
			_visibleCubes.Remove(cube);
			// The cube goes back to the pool still active; AddCube activates it again when it
			// reuses it.
			_poolCubes.Enqueue(cube);
			if (update) {
				RaisePerspectiveChanged();
			}
		}
	}
	/// <summary>
	/// Removes and fade out cubes.
	/// </summary>
	/// <param name="gridPos">Cubes.</param>
	protected virtual void RemoveAndFadeOutCube(params Vector[] gridPos)
	{
		foreach (Vector pos in gridPos) {
			if (_gridToCube.ContainsKey(pos)) {
				if (EnableEffects) {
					_gridToCube[pos].FadeOut();
				} else {
					_gridToCube[pos].transform.localScale = Vector3.zero;
				}
				// Views update only once, after the whole batch, instead of once for each removed
				// cube.
				RemoveCube(pos, false);
			}
		}
		RaisePerspectiveChanged();
	}
	/// <summary>
	/// Arranges the lateral tiles.
	/// </summary>
	/// <param name="perspective">Perspective.</param>
	/// <param name="gridSize">Grid size.</param>
	protected virtual void ArrangeLateralTiles(Perspective perspective, Vector gridSize)
	{
		int x = (perspective == Perspective.Front || perspective == Perspective.Back) ? gridSize.X : gridSize.Z;
		int y = gridSize.Y;
		var i = 0;
		if (_perspectiveTiles.ContainsKey(perspective)) {
			BaseObject[] tiles = _perspectiveTiles[perspective];
			for (var j = 0; j < tiles.Length; j++) {
				tiles[j].gameObject.SetActive(false);
				_poolLateralTiles.Enqueue(tiles[j]);
			}
		}
		// Tiles from the previous layout go back to the pool first, hidden until reused, then one
		// tile is made per cell of this face, x columns by y rows.
		_perspectiveTiles[perspective] = new BaseObject[x * y];
		for (var a = 0; a < x; a++) {
			for (var b = 0; b < y; b++) {
				BaseObject tile;
				if (_poolLateralTiles.Count == 0) {
					GameObject tileObj = (GameObject)Instantiate(Resources.Load(Global.LateralTilePrefabPath));
					tileObj.transform.parent = transform;
					tile = tileObj.GetComponent<BaseObject>();
				} else {
					tile = _poolLateralTiles.Dequeue();
					tile.gameObject.SetActive(true);
				}
				Renderer r = tile.GetComponentInChildren<MeshRenderer> ();
				r.sharedMaterial = ColorProvider.LateralSharedMaterials [perspective];

				Vector3 pos = Vector3.zero;
				Vector3 rot = Vector3.zero;
				switch (perspective) {
				case Perspective.Top:
					tile.tag = Layer.Tags.ViewTop;
					pos = GetLocalPosition(a, gridSize.Y, b);
					rot = Vector3.left * -90f;
					break;
				case Perspective.Bottom:
					tile.tag = Layer.Tags.ViewBottom;
					pos = GetLocalPosition (a, -1, b);
					rot = Vector3.left * 90f;
					break;
				case Perspective.Front:
					tile.tag = Layer.Tags.ViewFront;
					pos = GetLocalPosition(a, b, -1);
					break;
				case Perspective.Back:
					tile.tag = Layer.Tags.ViewBack;
					pos = GetLocalPosition(a, b, gridSize.Z);
					rot = Vector3.up * 180f;
					break;
				case Perspective.Left:
					tile.tag = Layer.Tags.ViewLeft;
					pos = GetLocalPosition(-1, b, a);
					rot = Vector3.up * 90f;
					break;
				case Perspective.Right:
					tile.tag = Layer.Tags.ViewRight;
					pos = GetLocalPosition(gridSize.X, b, a);
					rot = Vector3.up * -90f;
					break;
				}
				tile.transform.localPosition = pos;
				tile.transform.localEulerAngles = rot;
				// Tiles start at zero scale; UpdateLateralTiles scales them up as they fade in.
				tile.transform.localScale = Vector3.zero;
				_perspectiveTiles[perspective][i++] = tile;
			}
		}
	}
	/// <summary>
	/// Undo the latest move.
	/// </summary>
	public virtual void Undo()
	{
		if (_changeLog.Count > 0) {
			ChangeEntry entry = _changeLog.Pop();
			switch (entry.Action) {
			case ChangeEntry.ChangeAction.Added:
				// Undo reverses the logged action directly and pushes no new entry, so Moves goes
				// down by one.
				RemoveAndFadeOutCube(entry.GridPosition);
				break;
			case ChangeEntry.ChangeAction.Removed:
				// Each branch updates the views itself, once.
				AddCube(entry.GridPosition);
				break;
			}
		}
	}
	/// <summary>
	/// Clears the scene.
	/// </summary>
	public virtual void ClearScene()
	{
		ClearCubes();
		if (GridSize != Vector.zero) {
			GridSize = Vector.zero;
			_stateChanged = Time.time;
		}
		
	}
	/// <summary>
	/// Removes all cubes.
	/// </summary>
	public virtual void ClearCubes()
	{
		if (_visibleCubes.Count > 0) {
			// The cubes disappear in order of distance from the camera, nearest first. The delay
			// grows with the square of the position, up to just under 0.5 s: with 4 cubes the
			// delays are 0, 0.03, 0.125 and 0.28 s.
			var sortedCubes = new List<BaseObject>(_visibleCubes);
			sortedCubes.Sort(SortCameraDistance);
			var i = 0;
			foreach (BaseObject cubeObj in sortedCubes) {
				var progress = (float)i / sortedCubes.Count;
				progress *= progress;
				cubeObj.Disappear(progress * 0.5f);
				i++;
			}
			// RemoveCube takes index 0 out of _visibleCubes, so this loop ends once the list is
			// empty.
			while (_visibleCubes.Count > 0) {
				Vector pos = _cubeToGrid[_visibleCubes[0]];
				RemoveCube(pos, false);
			}
			// Clearing the board also clears the undo history, so Moves returns to 0.
			_changeLog.Clear();
			RaisePerspectiveChanged();
		}
	}
	/// <summary>
	/// Sorts the cubes by their distance to the camera.
	/// </summary>
	/// <returns>The camera distance.</returns>
	/// <param name="cubeA">Cube a.</param>
	/// <param name="cubeB">Cube b.</param>
	protected int SortCameraDistance(BaseObject cubeA, BaseObject cubeB)
	{
		var distA = Vector3.Distance(cubeA.transform.position, Camera.main.transform.position);
		var distB = Vector3.Distance(cubeB.transform.position, Camera.main.transform.position);
		return distA.CompareTo(distB);
	}
	/// <summary>
	/// Clear all cubes and re-create them in the same layout before removing cubes.
	/// </summary>
	/// <remarks>
	/// Removing cubes and restarting will produce bad visuals.
	/// </remarks>
	public virtual void Restart()
	{
		// The current layout is loaded as the new level with shuffling on, so Restart yields a
		// freshly shuffled target for the built shape.
		var list = new List<Vector>();
		for (var x = 0; x < GridSize.X; x++) {
			for (var y = 0; y < GridSize.Y; y++) {
				for (var z = 0; z < GridSize.Z; z++) {
					if (CurrentMatrix[x, y, z]) {
						list.Add(new Vector(x, y, z));
					}
				}
			}
		}
		LoadLevel(new Level(GridSize, list));
	}
	/// <summary>
	/// Converts grid space to local space.
	/// </summary>
	/// <returns>The local position.</returns>
	/// <param name="gridPosition">Grid position.</param>
	public virtual Vector3 GetLocalPosition(Vector gridPosition)
	{
		return GetLocalPosition(gridPosition.X, gridPosition.Y, gridPosition.Z);
	}
	/// <summary>
	/// Converts grid space to local space.
	/// </summary>
	/// <returns>The local position.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="z">The z coordinate.</param>
	public virtual Vector3 GetLocalPosition(int x, int y, int z)
	{
		Vector3 gridSize = GridSize.AsVector3();
		gridSize *= Global.TileSpacing;
		// Each cell centre is half a unit from its corner, and x and z are centred on the origin:
		// on a grid 4 wide, x = 0 maps to -1.5 and x = 3 maps to 1.5.
		Vector3 pos = Vector3.one * Global.TileSpacing * 0.5f;
		pos.x += x * Global.TileSpacing - gridSize.x * 0.5f;
		pos.y += y * Global.TileSpacing;
		pos.z += z * Global.TileSpacing - gridSize.z * 0.5f;
		return pos;
	}
	/// <summary>
	/// Converts world space to grid space.
	/// </summary>
	/// <returns>The grid position.</returns>
	/// <param name="position">Position.</param>
	public virtual Vector GetGridPosition(Vector3 position)
	{
		Vector3 gridSize = GridSize.AsVector3();
		gridSize *= Global.TileSpacing;
		Vector gridPos = Vector.zero;
		// This is the inverse of GetLocalPosition, clamped into the grid, so a point outside still
		// maps to the nearest edge cell.
		gridPos.X = Mathf.Clamp(Mathf.FloorToInt(position.x + gridSize.x * 0.5F), 0, GridSize.X - 1);
		gridPos.Y = Mathf.Clamp(Mathf.FloorToInt(position.y), 0, GridSize.Y - 1);
		gridPos.Z = Mathf.Clamp(Mathf.FloorToInt(position.z + gridSize.z * 0.5F), 0, GridSize.Z - 1);
		
		return gridPos;
	}
	/// <summary>
	/// Returns whether the grid position is valid.
	/// </summary>
	/// <returns><c>true</c>, if grid position is valid, <c>false</c> otherwise.</returns>
	public virtual bool IsValidGridPosition(Vector gridPos)
	{
		return gridPos.X >= 0 && gridPos.Y >= 0 && gridPos.Z >= 0f
			&& gridPos.X < GridSize.X && gridPos.Y < GridSize.Y
				&& gridPos.Z < GridSize.Z;
	}
	/// <summary>
	/// Adds a cube to the grid.
	/// </summary>
	/// <param name="gridPos">The grid position.</param>
	public virtual void HandleAddCube(Vector gridPos)
	{
		if (IsValidGridPosition(gridPos)) {
			BaseObject cube = AddCube(gridPos, false);
			if (cube != null) {
				// The move is logged before the views update, so a solving move is counted.
				_changeLog.Push(new ChangeEntry(ChangeEntry.ChangeAction.Added, gridPos));
				RaisePerspectiveChanged();
			}
		}
	}
	/// <summary>
	/// Removes a cube from the grid.
	/// </summary>
	/// <param name="gridPos">Grid position.</param>
	public virtual void HandleRemoveCube(Vector gridPos)
	{
		if (IsValidGridPosition(gridPos)) {
			if (CurrentMatrix[gridPos.X, gridPos.Y, gridPos.Z]) {
				_changeLog.Push(new ChangeEntry(ChangeEntry.ChangeAction.Removed, gridPos));
				RemoveAndFadeOutCube(gridPos);
			}
		}
	}
	/// <summary>
	/// Loads the level.
	/// </summary>
	/// <param name="level">Level.</param>
	public virtual void LoadLevel(Level level)
	{
		LoadLevel(level, true);
	}
	/// <summary>
	/// Loads the level.
	/// </summary>
	/// <param name="level">Level.</param>
	/// <param name="shuffle">Whether the level should be shuffled or not.</param>
	public virtual void LoadLevel(Level level, bool shuffle)
	{
		if (_visibleCubes.Count > 0) {
			ClearCubes ();
		}
		// Lateral tiles are rebuilt only when the grid size changes; setting _stateChanged
		// restarts their fade-in.
		if (GridSize != level.GridSize) {
			GridSize = level.GridSize;
			_stateChanged = Time.time;
			ArrangeLateralTiles(Perspective.Top, level.GridSize);
			ArrangeLateralTiles(Perspective.Bottom, level.GridSize);
			ArrangeLateralTiles(Perspective.Left, level.GridSize);
			ArrangeLateralTiles(Perspective.Right, level.GridSize);
			ArrangeLateralTiles(Perspective.Front, level.GridSize);
			ArrangeLateralTiles(Perspective.Back, level.GridSize);
		}
		CurrentLevel = level;
		CurrentMatrix = ArrayExt.CreateMatrix(level.GridSize, false);
		if (shuffle) {
			// The target is the level after TransformationCount random mirrorings or axis
			// exchanges, so the same level can show different silhouettes.
			TargetMatrix = ShuffleCubes(level, TransformationCount).Matrix;
		} else {
			TargetMatrix = level.Matrix;
		}

		_targetPerspectives[Perspective.Front] = GetMatrixFromPerspective(Perspective.Front, TargetMatrix);
		_targetPerspectives[Perspective.Left] = GetMatrixFromPerspective(Perspective.Left, TargetMatrix);
		_targetPerspectives[Perspective.Top] = GetMatrixFromPerspective(Perspective.Top, TargetMatrix);

		TimeLevelStarted = Time.time;
		// The target cube count is taken from the level before shuffling, which assumes the
		// transformations keep the number of cubes unchanged.
		TargetCubeCount = level.Cubes.Count;
		RaiseGameStateChanged(GameEvent.LevelChanged);
		System.GC.Collect();
	}
	/// <summary>
	/// Makes a level unsorted.
	/// </summary>
	/// <param name="level">Level.</param>
	/// <param name="transformationCount">Transformation count.</param>
	private static Level ShuffleCubes(Level level, int transformationCount)
	{
		var transformations = new List<BaseTransformation>();
		var temp = new Level(level.GridSize, level.Cubes);
		while (transformations.Count < transformationCount) {
			var type = Random.Range(0, 100) % 2;
			BaseTransformation transform = null;
			switch (type) {
			case 0:
				var axisValues = System.Enum.GetNames(typeof(Mirroring.Axis)).Length;
				var axis = (Mirroring.Axis)(Random.Range(0, axisValues * 100) % axisValues);
				transform = new Mirroring(axis, temp.GridSize);
				break;
			case 1:
				var exchangeValues = System.Enum.GetNames(typeof(Exchange.Exchanges)).Length;
				var exchange = (Exchange.Exchanges)(Random.Range(0, exchangeValues * 100) % exchangeValues);
				transform = new Exchange(exchange, temp.GridSize);
				break;
			}
			var valid = true;
			// A transformation that would undo one already chosen is dropped, so the shuffle
			// cannot cancel itself out; the loop draws again until enough are collected.
			foreach (var used in transformations) {
				if (used.IsInverseTransformation(transform)) {
					valid = false;
					break;
				}
			}
			if (valid) {
				transformations.Add(transform);
			}
		}
		foreach (var transformation in transformations) {
			foreach (var pos in temp.Cubes) {
				transformation.Transform(pos);
			}
		}
		return temp;
	}
	/// <summary>
	/// Updates lateral tiles.
	/// </summary>
	/// <param name="perspective">Perspective.</param>
	private void UpdateLateralTiles(Perspective perspective)
	{
		// Before the first level is loaded there are no tiles to update.
		if (ColorProvider.LateralSharedMaterials.ContainsKey(perspective) && _perspectiveTiles.ContainsKey(perspective)) {
			float dot = 1f;
			// The horizontal part of the camera direction is used for the four side walls, so
			// looking down steeply does not change how the front, back, left and right faces fade.
			Vector3 xzrotation = CameraController.transform.forward;
			xzrotation.y = 0;
			switch (perspective) {
			case Perspective.Top:
				dot = Vector3.Dot(Vector3.up, CameraController.transform.forward);
				break;
			case Perspective.Bottom:
				dot = Vector3.Dot(-Vector3.up, CameraController.transform.forward);
				break;
			case Perspective.Front:
				dot = Vector3.Dot(-Vector3.forward, xzrotation);
				break;
			case Perspective.Back:
				dot = Vector3.Dot(Vector3.forward, xzrotation);
				break;
			case Perspective.Left:
				dot = Vector3.Dot(Vector3.left, xzrotation);
				break;
			case Perspective.Right:
				dot = Vector3.Dot(Vector3.right, xzrotation);
				break;
			}
			// Scaling by the fade factor makes every side view fade in after a level loads and
			// fade out after the scene clears.
			dot *= _lateralTileOpacity;
			var mat = ColorProvider.LateralSharedMaterials[perspective];
			Color c = mat.color;
			// Alpha follows how directly the camera faces this side: facing it squarely gives 1,
			// side-on gives 0 and facing away gives a negative value.
			c.a = dot;
			if (perspective != Perspective.Top && perspective != Perspective.Bottom) {
				// Multiplying by its own absolute value squares the alpha and keeps its sign, so
				// side walls fade faster as the camera turns: a dot of 0.5 becomes 0.25.
				c.a *= Mathf.Abs(c.a);
			}
			// Alpha is capped at 0.4 so the tiles never hide the cubes; a negative dot clamps to
			// 0, and those tiles are also deactivated below.
			c.a = Mathf.Clamp(c.a, 0f, ColorProvider.SideCubeMaxOpacity);
			mat.color = c;
			var visible = dot > 0f;
			BaseObject[] tiles = _perspectiveTiles[perspective];
			for (var i = 0; i < tiles.Length; i++) {
				tiles[i].gameObject.SetActive(visible);
				if (visible) {
					tiles[i].transform.localScale = Vector3.one * _lateralTileOpacity;
				}
			}
		}
		
	}

	#region Unity
	/// <summary>
	/// Unity callback.
	/// </summary>
	protected void Awake()
	{
		OnViewChanged += ViewChangedEvent;
		GridSize = Vector.zero;
		// Pooled objects that already exist in the hierarchy are sorted by layer into the cube
		// pool or the tile pool.
		BaseObject[] objs = GetComponentsInChildren<BaseObject>(true);
		foreach (BaseObject go in objs) {
			if (go.gameObject.layer == Layer.LayerCube) {
				_poolCubes.Enqueue(go);
			} else if (go.gameObject.layer == Layer.LayerLateralTile) {
				_poolLateralTiles.Enqueue(go);
			}
		}
	}
	/// <summary>
	/// Unity callback.
	/// </summary>
	protected void Start()
	{
		UI.OnBeforeStateChangedEvent += BeforeUIStateChanged;
		UI.OnStateChangedEvent += UIStateChanged;
	}
	/// <summary>
	/// Unity callback.
	/// </summary>
	protected void Update()
	{
		// The time-elapsed trigger fires once per level, 300 s after the timer starts, which is
		// TimerStartDelay seconds after loading.
		if (_isPlaying && UI.State == UIController.States.Ingame &&
		    IsTimeLimited && (_triggers & Triggers.TimeElapsed) == 0 &&
		    ElapsedTime >= Game.PlayingTime) {
			RaiseGameStateChanged(GameEvent.TimeElapsed);
		}
		if (GridSize == Vector.zero) {
			// With no grid loaded the tiles fade out over TileFadeTime after _stateChanged, and
			// with a grid they fade in: 0.25 s after a change the opacity is 0.5 either way.
			_lateralTileOpacity = 1f - Mathf.Clamp(Time.time - _stateChanged, 0f, TileFadeTime) / TileFadeTime;
		} else {
			_lateralTileOpacity = Mathf.Clamp(Time.time - _stateChanged, 0f, TileFadeTime) / TileFadeTime;
		}
		UpdateLateralTiles(Perspective.Top);
		UpdateLateralTiles(Perspective.Bottom);
		UpdateLateralTiles(Perspective.Front);
		UpdateLateralTiles(Perspective.Back);
		UpdateLateralTiles(Perspective.Left);
		UpdateLateralTiles(Perspective.Right);
	}
	
	protected virtual void ViewChangedEvent(GameController controller)
	{
		// Showing the right views with too many cubes only sets BecameCorrect, once, while a
		// minimal correct shape solves the level. This handler runs on every view change,
		// including those from undo.
		if (!IsMinimalAndCorrect
		    && IsCorrect && (_triggers & Triggers.BecameCorrect) == 0) {
			_triggers |= Triggers.BecameCorrect;
		} else if (IsMinimalAndCorrect) {
			RaiseGameStateChanged(GameEvent.LevelSolved);
		}
	}
	/// <summary>
	/// Uis the state changed.
	/// </summary>
	/// <param name="controller">Controller.</param>
	/// <param name="state">State.</param>
	protected virtual void UIStateChanged(UIController controller, UIController.States state)
	{

	}
	/// <summary>
	/// Befores the UI state changed.
	/// </summary>
	/// <param name="controller">Controller.</param>
	/// <param name="state">State.</param>
	protected virtual void BeforeUIStateChanged(UIController controller, UIController.States state)
	{
		if (state == UIController.States.LevelSelector) {
			ClearScene();
		}
	}
	/// <summary>
	/// Subscriptions in both directions are removed so the UI keeps no reference to this destroyed
	/// controller.
	/// </summary>
	protected void OnDestroy()
	{
		if (OnGameStateChanged != null) {
			foreach (var del in OnGameStateChanged.GetInvocationList()) {
				OnGameStateChanged -= (GameStateChanged)del;
			}
		}
		if (OnViewChanged != null) {
			foreach (var del in OnViewChanged.GetInvocationList()) {
				OnViewChanged -= (ViewChanged)del;
			}
		}
		UI.OnStateChangedEvent -= UIStateChanged;
		UI.OnBeforeStateChangedEvent -= BeforeUIStateChanged;
	}
	#endregion
}
