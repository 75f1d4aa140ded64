/*
 * Keeps the cube materials tinted with the active color scheme and switches schemes when the UI or
 * game controller reports a change. Awake builds the selectable schemes from texture resources,
 * picks the one for the saved set and creates one side material per perspective. Start subscribes
 * to controller changes; an in-game controller then drives scheme switches through its state and
 * view events. Update eases every material's color toward its scheme color each frame, so a new
 * scheme fades in rather than snapping.
 */
using UnityEngine;
using System.Collections.Generic;


public class ColorProvider : MonoBehaviour {

	public UIController UI;

	public Material CubeSourceMaterial;
	public Material SideCubeSourceMaterial;
	public Material Tile;
	public Material[] GridGroundMaterials;
	public Material GridAdd;
	public Material GridRemove;

	private GameController _controller;

	private ColorScheme _currentScheme;
	private ColorScheme _correctColorScheme;

	private static readonly Color GroundTileColor = new Color(.6f, .6f, .6f, .4f);

	public List<Material> Materials {
		get;
		private set;
	}
	public ColorScheme[] Schemes {
		get;
		private set;
	}

	public ColorScheme CurrentColorScheme {
		get {
			return this._currentScheme;
		}
		private set {
			if (this._currentScheme != value) {
				this._currentScheme = value;
				// Only grows the list so there is at least one material per primary color; it
				// never shrinks. If 5 materials exist and the new scheme has 3 colors, nothing is
				// added, and Update gives material 4 color 4 % 3 = 1.
				for (int i = this.Materials.Count; i < this._currentScheme.PrimaryColors.Length; i++) {
					Material mat = new Material(this.CubeSourceMaterial);
					this.Materials.Add(mat);
				}
			}
		}
	}
	public Dictionary<GameController.Perspective, Material> LateralSharedMaterials {
		get;
		protected set;
	}

	protected void CreateLateralSharedMaterials() {
		this.LateralSharedMaterials = new Dictionary<GameController.Perspective, Material>();
		GameController.Perspective[] perspectives = new GameController.Perspective[] {
			GameController.Perspective.Front,
			GameController.Perspective.Back,
			GameController.Perspective.Left,
			GameController.Perspective.Right,
			GameController.Perspective.Top,
			GameController.Perspective.Bottom
		};

		for (int i = 0; i < perspectives.Length; i++) {
			this.LateralSharedMaterials.Add(perspectives[i], new Material(this.SideCubeSourceMaterial));
			// Only the bottom material gets the translucent ground tint; the others keep the side
			// source material's color.
			switch (perspectives[i]) {
			case GameController.Perspective.Bottom:
				this.LateralSharedMaterials[perspectives[i]].color = GroundTileColor;
				break;
			}
		}
	}


	/// <summary>
	/// Maximum opacity on the gray sidecubes
	/// </summary>
	public const float SideCubeMaxOpacity = .4f;

	protected void Awake() {
		this._correctColorScheme = new GreenScheme();
		this.Schemes = new ColorScheme[]{
			// colors must be added cumulatively
			new BitmapScheme((Texture2D)Resources.Load("Schemes/SchemeBlue")),
			new BitmapScheme((Texture2D)Resources.Load("Schemes/SchemeMagenta")),
			new BitmapScheme((Texture2D)Resources.Load("Schemes/SchemeOrange"))
		};
		this.Materials = new List<Material>();

		// Materials must already exist because the setter fills it; _currentScheme is still null
		// here, so the setter always runs.
		this.CurrentColorScheme = this.Schemes[Preferences.SelectedSet];
		this.CreateLateralSharedMaterials();
	}


	protected void Start() {
		this.UI.OnGameControllerChangedEvent += GameControllerChangedEvent;
	}


	protected void Update() {
		// The factor uses the fixed timestep, so it is the same every frame: damping 5 with a 0.02
		// timestep closes 10% of the remaining gap per frame.
		float lerpDamping = this._currentScheme.LerpDamping * Time.fixedDeltaTime;

		for (int i = 0; i < this.Materials.Count; i++) {
			this.Materials[i].color = Color.Lerp(
				this.Materials[i].color,
				this._currentScheme.PrimaryColors[i % this._currentScheme.PrimaryColors.Length],
				lerpDamping);
		}
	}


	protected void GameStateChangedEvent(GameController Controller, GameController.GameEvent e) {
		switch (e) {
		case GameController.GameEvent.LevelChanged:
			this.CurrentColorScheme = this.Schemes[Preferences.SelectedSet];
			break;
		}
	}


	protected void ViewChangedEvent(GameController Controller) {
		// A correct solution shows the fixed correct-state scheme; otherwise the scheme of the
		// selected set is used.
		this.CurrentColorScheme = (Controller.IsCorrect) ?
			(this._correctColorScheme) :
			(this.Schemes[Preferences.SelectedSet]);
	}


	protected void GameControllerChangedEvent(GameController controller) {
		if (controller is IngameController) {
			this._controller = controller;
			// set content
			this._controller.OnGameStateChanged += GameStateChangedEvent;
			this._controller.OnViewChanged += ViewChangedEvent;
		} else {
			// Any controller that is not an in-game controller shows the first scheme and
			// registers no event handlers.
			this.CurrentColorScheme = this.Schemes[0];
		}
	}

}
