/*
 * Builds the game's two scenes in code, with no scene assets: Register gives the player one
 * builder per scene name, and the player runs that builder when the scene loads. BuildMain works
 * in a fixed order. It first makes the prefabs and registers each under a "Prefabs/" resource
 * path. Next it builds the camera rig, playground and scenery that hold references to those
 * prefabs, and then the canvas and its menus. Last, it hands the new UI controller back to the
 * objects built earlier and hooks every button on the canvas to the ambient tone. Every helper
 * goes through Make, so each object is created at the root or attached to its parent with local
 * values kept, and UI objects get a RectTransform before any other component.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the Intro and Main scenes and the prefabs in code, as the Unity scenes hold them: only the
/// objects the scripts read, with their public fields filled as the inspector would. Art that does
/// not exist is a blank placeholder.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Program loads the intro by the literal "Intro", so that call and this constant must change
	/// together.
	/// </summary>
	public const string IntroSceneName = "Intro";
	public const string MainSceneName = "Main";

	/// <summary>
	/// Registers both scenes; with editor set, a level picked in the level selector opens in the level
	/// editor.
	/// </summary>
	public static void Register(bool editor)
	{
		// Intro needs no arguments, so the method group is passed. Main needs the editor flag, so
		// a lambda captures it, and every later build of Main sees the same value.
		Player.RegisterScene(IntroSceneName, BuildIntro);
		Player.RegisterScene(MainSceneName, () => BuildMain(editor));
	}

	#region helpers

	/// <summary>
	/// With a parent, the object is attached with worldPositionStays false, so positions set on it
	/// afterwards, and the default zero, are relative to the parent. A null parent leaves it at the
	/// root.
	/// </summary>
	private static GameObject Make(string name, Transform parent, params Type[] components)
	{
		var go = new GameObject(name, components);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// RectTransform goes to the constructor, so the object's transform is a RectTransform before
	/// any UI component is added; the other types are then added in the order given.
	/// </summary>
	private static GameObject MakeUI(string name, Transform parent, params Type[] components)
	{
		var go = Make(name, parent, typeof(RectTransform));
		foreach (var type in components)
			go.AddComponent(type);
		return go;
	}

	/// <summary>
	/// A bare UI object with no components of its own, used as a container or as a fixed point in a
	/// layout.
	/// </summary>
	private static RectTransform MakeRect(string name, Transform parent)
	{
		return MakeUI(name, parent).GetComponent<RectTransform>();
	}

	private static Text MakeText(string name, Transform parent, string text = "")
	{
		var label = MakeUI(name, parent, typeof(Text)).GetComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Each image gets a new sprite named after its object, so no two images share a sprite.
	/// </summary>
	private static Image MakeImage(string name, Transform parent)
	{
		var image = MakeUI(name, parent, typeof(Image)).GetComponent<Image>();
		image.sprite = new Sprite { name = name };
		return image;
	}

	private static Button MakeButton(string name, Transform parent)
	{
		return MakeUI(name, parent, typeof(Button)).GetComponent<Button>();
	}

	/// <summary>
	/// Every menu gets a CanvasGroup, added before the menu script itself.
	/// </summary>
	private static T MakeMenu<T>(string name, Transform parent) where T : Component
	{
		return MakeUI(name, parent, typeof(CanvasGroup), typeof(T)).GetComponent<T>();
	}

	/// <summary>
	/// The mesh is shared whenever the same instance is passed, as cubeMesh is below, but each
	/// object gets its own material named after that object.
	/// </summary>
	private static GameObject MakeMesh(string name, Transform parent, Mesh mesh)
	{
		var go = Make(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
		go.GetComponent<MeshFilter>().mesh = mesh;
		go.GetComponent<MeshRenderer>().sharedMaterial = new Material(name);
		return go;
	}

	/// <summary>
	/// Returns the object it was given, so a prefab can be registered and wired in one expression.
	/// </summary>
	private static GameObject Prefab(string name, GameObject go)
	{
		Resources.Register("Prefabs/" + name, go);
		return go;
	}

	#endregion

	/// <summary>
	/// The camera carries the MainCamera tag, which is the tag Camera.main looks up. The controller
	/// is given only the logo image and the developer label.
	/// </summary>
	private static void BuildIntro()
	{
		var camera = Make("Main Camera", null, typeof(Camera));
		camera.tag = "MainCamera";
		var canvas = MakeRect("Canvas", null);
		var intro = Make("Intro", null, typeof(IntroController)).GetComponent<IntroController>();
		intro.Logo = MakeImage("Logo", canvas);
		intro.Developer = MakeText("Developer", canvas, "Sam Example");
	}

	private static void BuildMain(bool editor)
	{
		// One mesh instance is used by the cube core, the grid tile, the ground tile and the
		// pillar cube, and it is also one of the three meshes passed to Prewarm.
		var cubeMesh = new Mesh { name = "CubeMesh" };

		// prefabs
		var cube = Prefab("Cube", Make("Cube", null, typeof(Cube), typeof(AudioSource), typeof(BoxCollider)));
		// Only the prefab root gets this layer; its children, such as Pivot and CubeCore, keep the
		// default layer 0.
		cube.layer = Layer.LayerCube;
		var cubeScript = cube.GetComponent<Cube>();
		// CubeCore hangs under Pivot, not under the cube root, so turning or scaling Pivot moves
		// the core while the particle systems stay on the root.
		cubeScript.Pivot = Make("Pivot", cube.transform);
		cubeScript.CubeCore = MakeMesh("CubeCore", cubeScript.Pivot.transform, cubeMesh);
		cubeScript.FadeInClip = new AudioClip { name = "CubeFadeIn" };
		cubeScript.FadeOutClip = new AudioClip { name = "CubeFadeOut" };
		cubeScript.FadeInParticles = Make("FadeInParticles", cube.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		cubeScript.FadeOutParticles = Make("FadeOutParticles", cube.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

		// The lateral tile uses only the base script; its visible part is a Quad child with its
		// own mesh.
		var lateralTile = Prefab("LateralTile", Make("LateralTile", null, typeof(BaseObject), typeof(BoxCollider)));
		lateralTile.layer = Layer.LayerLateralTile;
		MakeMesh("Quad", lateralTile.transform, new Mesh { name = "Quad" });

		var gridTile = Prefab("GridTile", Make("GridTile", null, typeof(Tile), typeof(BoxCollider)));
		gridTile.layer = Layer.LayerGridCube;
		// The grid tile shows the same cube mesh as the cubes, through its TileCore child.
		gridTile.GetComponent<Tile>().TileCore = MakeMesh("TileCore", gridTile.transform, cubeMesh);

		var star = Prefab("Star", Make("Star", null, typeof(Star)));
		star.GetComponent<Star>().Mesh = MakeMesh("StarMesh", star.transform, new Mesh { name = "Star" });
		var groundTile = Prefab("GroundTile", MakeMesh("GroundTile", null, cubeMesh));
		var pillarCube = Prefab("PillarCube", MakeMesh("PillarCube", null, cubeMesh));
		var levelItem = Prefab("LevelItem", BuildLevelItem());

		// the playground, its camera and the scenery
		var gridAddCube = new Mesh { name = "GridAddCube" };
		// The add and remove meshes are separate instances from cubeMesh; they are given to the
		// camera controller and to Prewarm.
		var gridRemoveCube = new Mesh { name = "GridRemoveCube" };
		// The camera sits 14 units back along the pivot's local z, so turning the pivot, which
		// stands at (0, 1.5, 0) and starts at BirdEuler, swings the camera around that point.
		var pivot = Make("CameraPivot", null);
		pivot.transform.position = new Vector3(0, 1.5f, 0);
		pivot.transform.eulerAngles = CameraController.BirdEuler;
		var camera = Make("Main Camera", pivot.transform, typeof(Camera), typeof(TweetShot));
		camera.tag = "MainCamera";
		camera.transform.localPosition = new Vector3(0, 0, -14);
		var cameraController = pivot.AddComponent<CameraController>();
		// With x 0, y 0.2, width 1 and height 0.65, the rect covers the full width and heights
		// from 0.2 to 0.85.
		cameraController.ClickableArea = new Rect(0, 0.2f, 1, 0.65f);
		cameraController.GridPrefab = gridTile;
		cameraController.GridAddCube = gridAddCube;
		cameraController.GridRemoveCube = gridRemoveCube;

		// The playground builds from the cube and lateral tile prefabs. The camera controller, and
		// later the UI, both reference this same object.
		var playground = Make("Playground", null, typeof(Prebuilder));
		playground.GetComponent<Prebuilder>().CubePrefab = cube;
		playground.GetComponent<Prebuilder>().LateralTilePrefab = lateralTile;
		cameraController.Playground = playground;

		var colorProvider = Make("ColorProvider", null, typeof(ColorProvider)).GetComponent<ColorProvider>();
		colorProvider.CubeSourceMaterial = new Material("Cube");
		// The side cube material starts grey, with its alpha set to
		// ColorProvider.SideCubeMaxOpacity.
		colorProvider.SideCubeSourceMaterial = new Material("SideCube") { color = new Color(0.5f, 0.5f, 0.5f, ColorProvider.SideCubeMaxOpacity) };
		colorProvider.Tile = new Material("Tile");
		// An empty array, not null, so code that loops over the ground materials finds nothing to
		// do.
		colorProvider.GridGroundMaterials = new Material[0];
		colorProvider.GridAdd = new Material("GridAdd") { color = new Color(0.3f, 0.9f, 0.3f) };
		colorProvider.GridRemove = new Material("GridRemove") { color = new Color(0.9f, 0.2f, 0.2f) };
		cameraController.ColorProvider = colorProvider;

		// Three separate AudioSource components are added to one object, before the controller
		// itself.
		var ambient = Make("Ambient", null, typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AmbientController)).GetComponent<AmbientController>();
		ambient.MenuClip = new AudioClip { name = "MenuMusic" };
		ambient.AmbientClip = new AudioClip { name = "AmbientTrack" };
		ambient.Tones = new[] { new AudioClip { name = "Tone1" }, new AudioClip { name = "Tone2" }, new AudioClip { name = "Tone3" } };

		var stars = Make("Stars", null, typeof(StarController)).GetComponent<StarController>();
		stars.StarPrefab = star;
		stars.StarMaterial = new Material("Star");
		var floor = Make("Floor", null, typeof(Tiles));
		// The floor sits at y -3 and the pillar at y -1.5, both below the camera pivot at y 1.5.
		floor.transform.position = new Vector3(0, -3, 0);
		floor.GetComponent<Tiles>().Tile = groundTile;
		floor.GetComponent<Tiles>().Materials = new[] { new Material("Ground") };
		var pillar = Make("Pillar", null, typeof(Pillar));
		pillar.transform.position = new Vector3(0, -1.5f, 0);
		pillar.GetComponent<Pillar>().CubePrefab = pillarCube;
		Make("Prewarm", null, typeof(Prewarm)).GetComponent<Prewarm>().PrewarmMeshes = new[] { cubeMesh, gridAddCube, gridRemoveCube };

		// the user interface
		var canvas = MakeRect("Canvas", null);
		// The UI controller lives on the canvas object itself, and EditorMode carries the flag
		// given to Register.
		var ui = canvas.gameObject.AddComponent<UIController>();
		ui.EditorMode = editor;
		ui.ButtonBack = MakeButton("Back", canvas);
		// The "<" label is a child of the back button, not a field of the controller.
		MakeText("BackLabel", ui.ButtonBack.transform, "<");
		ui.Playground = playground;
		ui.CameraController = cameraController;
		ui.ColorProvider = colorProvider;
		ui.TweetShot = camera.GetComponent<TweetShot>();
		ui.MainMenu = BuildMainMenu(canvas);
		ui.LevelSelector = BuildLevelSelector(canvas, levelItem);
		ui.IngameMenu = BuildIngameMenu(canvas);
		ui.RatingMenu = BuildRatingMenu(canvas);
		// The credits menu is built inline because it has only two labels.
		ui.CreditsMenu = MakeMenu<UICredits>("Credits", canvas);
		ui.CreditsMenu.LabelCredits = MakeText("CreditsText", ui.CreditsMenu.transform);
		ui.CreditsMenu.LabelCopyright = MakeText("Copyright", ui.CreditsMenu.transform);
		ui.Narrator = BuildNarrator(canvas);
		// The UI controller exists only from this point, so the camera controller, colour provider
		// and ambient controller built above get their reference at the end.
		cameraController.UI = ui;
		colorProvider.UI = ui;
		ambient.UI = ui;

		// The scene's button events play a tone.
		foreach (var button in canvas.GetComponentsInChildren<Button>(true))
		{
			// Passing true also reaches buttons on inactive objects. Only buttons already under
			// the canvas are hooked. The LevelItem prefab sits at the root, so items later made
			// from it get no tone listener here.
			button.onClick.AddListener(ambient.PlayTone);
		}
	}

	/// <summary>
	/// The root carries both the Button and the LevelItem script. The ribbon and its background
	/// start inactive. For i = 0 the loop makes LevelNormal0, LevelDisabled0 and Ribbon1, because
	/// ribbon names count from 1 while the others count from 0.
	/// </summary>
	private static GameObject BuildLevelItem()
	{
		var item = MakeUI("LevelItem", null, typeof(Button), typeof(LevelItem)).GetComponent<LevelItem>();
		item.LevelImage = MakeImage("LevelImage", item.transform);
		item.RibbonBackground = MakeImage("RibbonBackground", item.transform);
		item.Ribbon = MakeImage("Ribbon", item.transform);
		item.Ribbon.gameObject.SetActive(false);
		item.RibbonBackground.gameObject.SetActive(false);
		item.Label = MakeText("Label", item.transform);
		item.Normal = new Sprite[3];
		item.Disabled = new Sprite[3];
		item.Ribbons = new Sprite[3];
		for (int i = 0; i < 3; i++)
		{
			item.Normal[i] = new Sprite { name = "LevelNormal" + i };
			item.Disabled[i] = new Sprite { name = "LevelDisabled" + i };
			item.Ribbons[i] = new Sprite { name = "Ribbon" + (i + 1) };
		}
		// The idle animation runs on an "Animated" child, not on the item root.
		var animation = Make("Animated", item.transform, typeof(Animation)).GetComponent<Animation>();
		animation.clip = new AnimationClip { name = "LevelItemIdle" };
		return item.gameObject;
	}

	/// <summary>
	/// The cube button's own RectTransform serves as CubeContainer and is raised 100 units, so the
	/// cube image and its shine, which are its children, move with it. The Achievements button gets
	/// no label.
	/// </summary>
	private static UIMainMenu BuildMainMenu(Transform canvas)
	{
		var menu = MakeMenu<UIMainMenu>("MainMenu", canvas);
		menu.ButtonCube = MakeButton("Cube", menu.transform);
		menu.CubeContainer = menu.ButtonCube.GetComponent<RectTransform>();
		menu.CubeContainer.anchoredPosition = new Vector2(0, 100);
		menu.CubeImage = MakeImage("CubeImage", menu.CubeContainer);
		menu.CubeShine = MakeImage("CubeShine", menu.CubeContainer);
		menu.ButtonCredits = MakeButton("Credits", menu.transform);
		menu.LabelCredits = MakeText("CreditsLabel", menu.ButtonCredits.transform);
		menu.ButtonGameCenter = MakeButton("Achievements", menu.transform);
		return menu;
	}

	private static UILevelSelector BuildLevelSelector(Transform canvas, GameObject levelItem)
	{
		// Level items are not made here; the selector receives the prefab and a 360 by 600 grid
		// with constraintCount 3.
		var menu = MakeMenu<UILevelSelector>("LevelSelector", canvas);
		menu.LevelItem = levelItem;
		menu.LabelSet = MakeText("SetName", menu.transform);
		menu.ButtonPrevious = MakeButton("Previous", menu.transform);
		menu.ButtonNext = MakeButton("Next", menu.transform);
		menu.ButtonTutorial = MakeButton("Tutorial", menu.transform);
		menu.LabelTutorial = MakeText("TutorialLabel", menu.ButtonTutorial.transform);
		menu.GridContainer = MakeRect("Grid", menu.transform);
		menu.GridContainer.sizeDelta = new Vector2(360, 600);
		menu.Grid = menu.GridContainer.gameObject.AddComponent<GridLayoutGroup>();
		menu.Grid.constraintCount = 3;
		return menu;
	}

	private static UIIngame BuildIngameMenu(Transform canvas)
	{
		var menu = MakeMenu<UIIngame>("Ingame", canvas);
		menu.PanelPerspectives = MakeRect("Perspectives", menu.transform);
		menu.ViewFront = BuildViewTile("ViewFront", menu.PanelPerspectives);
		// The object is named ViewSide but goes into the ViewLateral field.
		menu.ViewLateral = BuildViewTile("ViewSide", menu.PanelPerspectives);
		menu.ViewTop = BuildViewTile("ViewTop", menu.PanelPerspectives);
		menu.ButtonUndo = MakeButton("Undo", menu.transform);
		menu.LabelCubeCount = MakeText("CubeCount", menu.transform);
		menu.Timer = MakeText("Timer", menu.transform);
		menu.AxisFront = MakeText("AxisFront", menu.transform);
		menu.AxisLeft = MakeText("AxisLeft", menu.transform);
		menu.AxisRight = MakeText("AxisRight", menu.transform);
		menu.AxisBack = MakeText("AxisBack", menu.transform);
		return menu;
	}

	/// <summary>
	/// ViewTile.CreateGrid finds its GridLayoutGroup with GetComponentInChildren(true). The tile
	/// root has none, so the search reaches the "Grid" child, while the label stays a separate
	/// child that the grid's cells never replace.
	/// </summary>
	private static ViewTile BuildViewTile(string name, Transform parent)
	{
		var tile = MakeUI(name, parent, typeof(Button), typeof(ViewTile)).GetComponent<ViewTile>();
		tile.AssignedButton = tile.GetComponent<Button>();
		tile.Label = MakeText(name + "Label", tile.transform);
		MakeUI(name + "Grid", tile.transform, typeof(GridLayoutGroup));
		return tile;
	}

	private static UIRating BuildRatingMenu(Transform canvas)
	{
		var menu = MakeMenu<UIRating>("Rating", canvas);
		menu.LabelRating = MakeText("RatingLabel", menu.transform);
		menu.Stars = new RatingStar[3];
		for (int i = 0; i < menu.Stars.Length; i++)
		{
			// The stars stand at x = -120, 0 and 120 on y 150, and their names count from 1, so
			// the first is Star1 with the label Star1Label.
			var star = MakeUI("Star" + (i + 1), menu.transform, typeof(RatingStar)).GetComponent<RatingStar>();
			star.GetComponent<RectTransform>().anchoredPosition = new Vector2(-120 + 120 * i, 150);
			star.Star = MakeImage("Star", star.transform);
			star.Shine = MakeImage("Shine", star.transform);
			star.Label = MakeText("Star" + (i + 1) + "Label", star.transform);
			menu.Stars[i] = star;
		}
		menu.ButtonNext = MakeButton("Next", menu.transform);
		menu.ButtonRestart = MakeButton("Restart", menu.transform);
		menu.TwitterButton = MakeButton("Twitter", menu.transform);
		return menu;
	}

	private static UINarrator BuildNarrator(Transform canvas)
	{
		var narrator = MakeMenu<UINarrator>("Narrator", canvas);
		// The Animator sits on the narrator object itself, and Qubie is a separate empty rect
		// beside it.
		narrator.QubieAnimator = narrator.gameObject.AddComponent<Animator>();
		narrator.Qubie = MakeRect("Qubie", narrator.transform);
		narrator.Pointer = MakeImage("Pointer", narrator.transform);

		var box = MakeUI("MessageBox", narrator.transform, typeof(CanvasGroup), typeof(MessageBox)).GetComponent<MessageBox>();
		// The message box starts at zero scale, so it cannot be seen until something scales it up.
		// Group is its own CanvasGroup.
		box.transform.localScale = Vector3.zero;
		box.Group = box.GetComponent<CanvasGroup>();
		box.Message = MakeText("Message", box.transform);
		box.FrameButton = MakeButton("Frame", box.transform);
		box.ButtonPositive = MakeButton("ButtonPositive", box.transform);
		box.LabelPositive = MakeText("PositiveLabel", box.ButtonPositive.transform);
		box.ButtonNegative = MakeButton("ButtonNegative", box.transform);
		box.LabelNegative = MakeText("NegativeLabel", box.ButtonNegative.transform);
		box.Gap = MakeRect("Gap", box.transform);
		box.ButtonAlternative = MakeButton("ButtonAlternative", box.transform);
		box.LabelAlternative = MakeText("AlternativeLabel", box.ButtonAlternative.transform);
		box.BottomLine = MakeRect("BottomLine", box.transform);
		narrator.MessageBox = box;
		return narrator;
	}
}
