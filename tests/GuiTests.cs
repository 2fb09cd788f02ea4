/*
 * Exercises the GUI layer on a fixed 960 x 640 screen: density-scaled rects and input mapping, the
 * loading spinner, GUI camera rescaling, anchoring and hide positions, hide tweens with their
 * after-calls, gameplay button frames feeding GameInput, mesh combining and track texture
 * scrolling. Cam and UI register cameras with UIManager, GuiScene adds one 4:3 orthographic camera
 * off the origin, and Gui builds an element with two sprites, adding and configuring its
 * components before activating it. Assertions read positions, recorded GUI calls, button states
 * and mesh data after the engine host runs frames or seconds.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using P = GuiScreenReposition.eRelativePoint;
using D = GuiHideController.eHideDirection;
using S = UIButton.CONTROL_STATE;

/// <summary>
/// Counts the calls GuiHideController makes by method name; Hidden and Shown are private and
/// reached only through those names.
/// </summary>
public class HideProbe : MonoBehaviour
{
	public int hidden, shown;
	void Hidden() { hidden++; }
	void Shown() { shown++; }
}

public class GuiTests : EngineTest
{
	/// <summary>
	/// Also used by CountryTests; at dpi 0 the tests expect unscaled rects.
	/// </summary>
	internal static void SetScreen(float dpi) { Screen.width = 960; Screen.height = 640; Screen.dpi = dpi; }

	/// <summary>
	/// The aspect is set rather than derived from the screen, so each camera's shape is fixed.
	/// </summary>
	static Camera Cam(float aspect, bool ortho = true)
	{
		Camera c = new GameObject("Cam").AddComponent<Camera>();
		c.aspect = aspect;
		c.orthographic = ortho;
		return c;
	}

	/// <summary>
	/// Each camera is wrapped in EZCameraSettings for UIManager's list.
	/// </summary>
	static void UI(params Camera[] cams) => Add<UIManager>("UI", u => u.uiCameras = cams.Select(c => new EZCameraSettings { camera = c }).ToArray());

	// GUI camera at (100, 50) showing 1152 x 864 units; elements hold a 200 x 100 and a 50 x 25 sprite.
	static void GuiScene()
	{
		SetScreen(0);
		Camera cam = Cam(4f / 3);
		cam.transform.position = new Vector3(100, 50, -10);
		// UI comes before GuiCameraRescale, which resizes the 4:3 camera to orthographic size 432,
		// giving half-extents 576 x 432 around (100, 50).
		UI(cam);
		Add<GuiCameraRescale>("Rescale");
	}

	static GameObject Gui(string name, P at, Action<GuiScreenReposition> setup = null, D hide = D.NONE, Action<GuiHideController> hider = null)
	{
		GameObject g = new GameObject(name);
		// Kept inactive while sprites and components are added and configured, then activated last
		// so they start with the test's settings.
		g.SetActive(false);
		foreach (float w in new[] { 200f, 50f })
		{
			SpriteRoot s = new GameObject("Sprite").AddComponent<SpriteRoot>();
			s.transform.parent = g.transform;
			// Sprites are 200 x 100 and 50 x 25; the larger gives the half-size inset of 100 x 50
			// seen in the anchor numbers.
			s.width = w; s.height = w / 2;
		}
		GuiScreenReposition r = g.AddComponent<GuiScreenReposition>();
		r.relativePoint = at;
		setup?.Invoke(r);
		if (hider != null)
		{
			GuiHideController h = g.AddComponent<GuiHideController>();
			h.hideDirection = hide;
			hider(h);
		}
		g.SetActive(true);
		return g;
	}

	[Fact] // The loading spinner draws at its offset through ScreenCtrl while on, not when hidden
	public void LoadingSpinner_DrawsOnlyWhenOn()
	{
		SetScreen(0);
		Add<ScreenCtrl>("Screen");
		LoadingIndicator li = Add<LoadingIndicator>("Spinner", l => l.loadingIndicatorTex = new Texture2D(32, 32) { name = "LoadingIndicator" });
		li.Show(new Vector2(38, 31));
		EngineHost.RunFrames(1);
		GUI.Call c = Assert.Single(GUI.calls);
		// The rect is the 32 x 32 texture centred on the origin, and the matrix carries that
		// origin to the Show offset (38, 31).
		Assert.Equal(("DrawTexture", "LoadingIndicator", new Rect(-16, -16, 32, 32)), (c.kind, c.texture.name, c.rect));
		Assert.Equal(new Vector3(38, 31, 0), c.matrix.MultiplyPoint3x4(Vector3.zero));
		li.Hide();
		EngineHost.RunFrames(1);
		Assert.Empty(GUI.calls);
	}

	[Fact] // 320 dpi picks the x2 level; scaled rects per corner; input aligned through the matrix
	public void ScreenCtrl_DensityRectsAndInput()
	{
		SetScreen(320);
		ScreenCtrl s = Add<ScreenCtrl>("Screen");
		// dpi is cleared after Add and before the first frame, yet the x2 level holds, so the
		// level comes from the dpi at Add.
		Screen.dpi = 0;
		EngineHost.RunFrames(1);
		Assert.Equal((1, 2f, "200percent/"), (s.currentLevel, s.ScaleFactor, s.ResourcePath));
		// At scale 2 offset and size double: -480 + 20 = -460, -320 + 20 = -300, size 112 x 84;
		// right and bottom also subtract the size, 480 - 20 - 112 = 348 and 320 - 20 - 84 = 216.
		Assert.Equal(new Rect(-460, -300, 112, 84), s.ScaledRectTopLeft(10, 10, 56, 42));
		Assert.Equal(new Rect(348, -300, 112, 84), s.ScaledRectTopRight(10, 10, 56, 42));
		Assert.Equal(new Rect(-460, 216, 112, 84), s.ScaledRectBottomLeft(10, 10, 56, 42));
		Assert.Equal(new Rect(348, 216, 112, 84), s.ScaledRectBottomRight(10, 10, 56, 42));
		// Centre rect: 20 - 56 = -36 and 20 - 42 = -22.
		Assert.Equal(new Rect(-36, -22, 112, 84), s.ScaledRectCenter(10, 10, 56, 42));
		// Screen (500, 600) with y up becomes (500 - 480, 640 - 600 - 320) = (20, -280).
		Assert.Equal(new Vector2(20, -280), s.AlignInput(new Vector2(500, 600)));
	}

	[Fact] // Narrow orthographic GUI cameras are rescaled to the normal width, others untouched
	public void GuiCameraRescale_NarrowOrthoOnly()
	{
		Camera narrow = Cam(4f / 3), wide = Cam(16f / 9), persp = Cam(4f / 3, false);
		UI(narrow, wide, persp);
		Add<GuiCameraRescale>("Rescale");
		// Half-width 576 divided by the 4:3 aspect gives 432; 16:9 and perspective cameras keep
		// the default 5.
		Assert.Equal(432f, narrow.orthographicSize, 3);
		Assert.Equal((5f, 5f), (wide.orthographicSize, persp.orthographicSize));
	}

	[Fact] // Anchors place the element at the screen edge less half its largest sprite
	public void GuiScreenReposition_Anchors()
	{
		GuiScene();
		// TOP_LEFT: x = 100 + 10 - 576 + 100 = -366 = 110 - 476, y = 50 - 5 + 432 - 50 = 427 = 45
		// + 382; z comes from the offset's 1.
		var cases = new (P at, float x, float y)[] { (P.TOP_LEFT, -476, 382), (P.TOP_MIDDLE, 0, 382), (P.TOP_RIGHT, 476, 382),
			(P.MIDDLE_RIGHT, 476, 0), (P.BOTTOM_RIGHT, 476, -382), (P.BOTTOM_MIDDLE, 0, -382), (P.BOTTOM_LEFT, -476, -382),
			(P.MIDDLE_LEFT, -476, 0), (P.CENTER, 0, 0) };
		foreach (var (at, x, y) in cases)
			Assert.Equal(new Vector3(110 + x, 45 + y, 1), Gui("E" + at, at, r => r.screenRelativePosition = new Vector3(10, -5, 1)).transform.position);
		// ignoreOffset drops the half-sprite inset: x = 100 - 576 = -476, y = 50 + 432 = 482.
		Assert.Equal(new Vector3(-476, 482, 0), Gui("Raw", P.TOP_LEFT, r => r.ignoreOffset = true).transform.position);
		// Without setPositionAtStart the element stays at the origin.
		Assert.Equal(Vector3.zero, Gui("Stay", P.TOP_LEFT, r => r.setPositionAtStart = false).transform.position);
	}

	[Fact] // Hide positions per direction, closest side/corner, NONE, and outside the screen frame
	public void GuiScreenReposition_HideDirections()
	{
		GuiScene();
		GuiScreenReposition a = Gui("A", P.TOP_LEFT).GetComponent<GuiScreenReposition>();
		GuiScreenReposition b = Gui("B", P.BOTTOM_RIGHT, r => r.screenRelativePosition = new Vector3(-400, 0, 0)).GetComponent<GuiScreenReposition>();
		// A sits at (-376, 432); hiding moves it past the edge by the half-sprite plus one: left
		// 100 - 576 - 101 = -577, top 50 + 432 + 51 = 533, right 100 + 576 + 101 = 777, bottom 50
		// - 432 - 51 = -433. B, shifted by -400, sits at (176, -332). NONE gives zero.
		var cases = new (GuiScreenReposition r, D d, float x, float y)[] { (a, D.TOP_LEFT, -577, 533), (a, D.TOP, -376, 533),
			(a, D.TOP_RIGHT, 777, 533), (a, D.RIGHT, 777, 432), (a, D.BOTTOM_RIGHT, 777, -433), (a, D.BOTTOM, -376, -433),
			(a, D.BOTTOM_LEFT, -577, -433), (a, D.LEFT, -577, 432), (a, D.NONE, 0, 0), (a, D.CLOSEST_RECTSIDE, -577, 432),
			(a, D.CLOSEST_CORNER, -577, 533), (b, D.CLOSEST_RECTSIDE, 176, -433), (b, D.CLOSEST_CORNER, 777, -433) };
		foreach (var (r, d, x, y) in cases)
			Assert.Equal(new Vector3(x, y, 0), r.GetHidePosition(d));
		GuiScreenReposition c = Gui("C", P.TOP_LEFT, r => { r.setPositionAtStart = false; r.transform.position = new Vector3(-50, 20, 3); }).GetComponent<GuiScreenReposition>();
		// Still relative to the screen, the hide uses the anchored x of -376, not its own -50, and
		// keeps z 3.
		Assert.Equal(new Vector3(-376, 533, 3), c.GetHidePosition(D.TOP));
		c.isRelativeToScreen = false;
		// Not relative to the screen, the result is its own position shifted by (-576, 432): -50 -
		// 576 = -626, 20 + 432 = 452.
		Assert.Equal(new Vector3(-626, 452, 3), c.GetHidePosition(D.TOP));
	}

	[Fact] // Hide/show tweens reach their positions; the after-calls run on the given script after the timeout
	public void GuiHide_TweensAndAfterCalls()
	{
		GuiScene();
		HideProbe p = Add<HideProbe>("Probe");
		GameObject g = Gui("Panel", P.TOP_LEFT, null, D.LEFT, h =>
		{
			h.hideType = GuiHideController.eHideType.EASEINOUTEXPO;
			h.invokeAfterHideScript = h.invokeAfterShowScript = p;
			h.methodToInvokeAfterHide = "Hidden"; h.methodToInvokeAfterShow = "Shown";
			h.delayToInvokeAfterHide = 0.5f;
		});
		GuiHideController h = g.GetComponent<GuiHideController>();
		EngineHost.RunFrames(1);
		// Hidden by object name; 1.2 s finishes the tween, and the after-hide call waits 0.5 s
		// more.
		GuiHideController.HideGui("Panel", true);
		EngineHost.RunSeconds(1.2f);
		Assert.Equal((new Vector3(-577, 432, 0), 0), (g.transform.position, p.hidden));
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(1, p.hidden);
		// Setting false then true in one frame ends shown, with one after-show call and Hide
		// reading false.
		h.Hide = false;
		h.Hide = true;
		EngineHost.RunSeconds(1.2f);
		Assert.Equal((new Vector3(-376, 432, 0), false, 1, 1), (g.transform.position, h.Hide, p.hidden, p.shown));
	}

	[Fact] // INSTANT hides at once without a tween and runs its after-call; hideAtStart hides on the first update
	public void GuiHide_InstantAndAtStart()
	{
		GuiScene();
		HideProbe p = Add<HideProbe>("Probe");
		GameObject a = Gui("A", P.TOP_LEFT, null, D.TOP, h =>
		{
			h.hideType = GuiHideController.eHideType.INSTANT;
			h.invokeAfterHideScript = p; h.methodToInvokeAfterHide = "Hidden";
		});
		GameObject b = Gui("B", P.TOP_LEFT, null, D.LEFT, h => h.hideAtStart = true);
		EngineHost.RunFrames(1);
		// hideAtStart leaves B at the LEFT hide position after the first frame.
		Assert.Equal(new Vector3(-577, 432, 0), b.transform.position);
		a.GetComponent<GuiHideController>().Hide = true;
		// INSTANT moves inside the setter and adds no iTween; its after-call comes a frame later.
		Assert.Equal(new Vector3(-376, 533, 0), a.transform.position);
		Assert.Null(a.GetComponent<iTween>());
		EngineHost.RunFrames(1);
		Assert.Equal(1, p.hidden);
	}

	static GamePlayButtonsController Buttons()
	{
		Add<GameInput>("Input", i => i.useGUIasInput = true);
		// Makes a button child of the given frame; the tilt and pause frames get one each from
		// their setup.
		UIButton B(Component frame)
		{
			UIButton b = new GameObject("Button").AddComponent<UIButton>();
			b.transform.parent = frame.transform;
			return b;
		}
		MoveButtonController move = Add<MoveButtonController>("Move", m =>
		{
			m.moveForwardButton = B(m); m.moveForwardButtonAlt = B(m); m.moveReverseButton = B(m);
			m.moveReverseButtonAlt = B(m); m.tiltBackButton = B(m); m.tiltFrontButton = B(m);
		});
		return Add<GamePlayButtonsController>("Buttons", c =>
		{
			c.moveButtonFrame = move;
			c.tiltButtonFrame = Add<TiltButtonController>("Tilt", t => B(t));
			c.pauseButtonFrame = Add<PauseButtonController>("Pause", t => B(t));
		});
	}

	[Fact] // The buttons start disabled; once activated, pressing and releasing them drives GameInput
	public void GameplayButtons_DriveInput()
	{
		MoveButtonController m = Buttons().moveButtonFrame;
		EngineHost.RunFrames(1);
		UIButton[] six = { m.moveForwardButton, m.moveForwardButtonAlt, m.moveReverseButton, m.moveReverseButtonAlt, m.tiltBackButton, m.tiltFrontButton };
		Assert.All(six, b => Assert.Equal(S.DISABLED, b.controlState));
		GameInput gi = GameInput.instance;
		// A press before ActivateButton leaves GameInput at zero.
		m.moveForwardButton.OnInput(POINTER_INFO.INPUT_EVENT.PRESS);
		Assert.Equal(0f, gi.ForwardBackward);
		GamePlayButtonsController.instance.ActivateButton();
		Assert.All(six, b => Assert.Equal(S.NORMAL, b.controlState));
		// Expected ForwardBackward and RightLeft per button: forward pair 1, reverse pair -1, tilt
		// back -1 and tilt front 1 on RightLeft.
		float[] fb = { 1, 1, -1, -1, 0, 0 }, rl = { 0, 0, 0, 0, -1, 1 };
		for (int i = 0; i < 6; i++)
		{
			six[i].OnInput(POINTER_INFO.INPUT_EVENT.PRESS);
			// A press takes effect on the next frame, while release clears both axes at once.
			EngineHost.RunFrames(1);
			Assert.Equal((fb[i], rl[i]), (gi.ForwardBackward, gi.RightLeft));
			six[i].OnInput(POINTER_INFO.INPUT_EVENT.RELEASE);
			Assert.Equal((0f, 0f), (gi.ForwardBackward, gi.RightLeft));
		}
	}

	[Fact] // Show, enable and resize act on all three frames
	public void GameplayButtons_ShowEnableResize()
	{
		GamePlayButtonsController c = Buttons();
		EngineHost.RunFrames(1);
		Component[] frames = { c.moveButtonFrame, c.tiltButtonFrame, c.pauseButtonFrame };
		// Buttons are gathered before hiding, inactive ones included, so the enable checks reach
		// every button.
		UIButton[] all = frames.SelectMany(f => f.GetComponentsInChildren<UIButton>(true)).ToArray();
		c.SetVisible(false);
		Assert.False(c.IsVisible() || frames.Any(f => f.gameObject.activeSelf));
		c.SetEnable(false);
		Assert.All(all, b => Assert.Equal(S.DISABLED, b.controlState));
		c.SetEnable(true);
		Assert.All(all, b => Assert.Equal(S.NORMAL, b.controlState));
		c.SetVisible(true);
		Assert.True(c.IsVisible() && frames.All(f => f.gameObject.activeSelf));
		c.Resize(0.4f);
		// Resize(0.4f) is expected to give each frame a local scale of 0.7.
		Assert.All(frames, f => Assert.Equal(0.7f, f.transform.localScale.x, 4));
	}

	static MeshRenderer Piece(Component parent, Vector3 at, Material mat)
	{
		GameObject g = new GameObject("Piece");
		g.transform.parent = parent.transform;
		g.transform.localPosition = at;
		// One triangle with vertices at zero, right and up, set as the shared mesh.
		g.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
		MeshRenderer r = g.AddComponent<MeshRenderer>();
		r.sharedMaterial = mat;
		return r;
	}

	[Fact] // Children sharing one material are merged into one mesh on the parent
	public void CombineChildren_OneMaterial()
	{
		Material mat = new Material();
		MeshRenderer a = null, b = null;
		CombineChildren c = Add<CombineChildren>("Track", t =>
		{
			t.transform.position = new Vector3(5, 0, 0);
			a = Piece(t, new Vector3(1, 0, 0), mat);
			b = Piece(t, new Vector3(0, 2, 0), mat);
		});
		Mesh mesh = c.GetComponent<MeshFilter>().sharedMesh;
		// Vertices are in the parent's local space, so its x of 5 never appears: the piece at
		// (1,0,0) gives (1,0,0), (2,0,0), (1,1,0), the piece at (0,2,0) gives (0,2,0), (1,2,0),
		// (0,3,0), and the second triangle's indices shift by 3.
		Assert.Equal(new[] { new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 2, 0), new Vector3(1, 2, 0), new Vector3(0, 3, 0) }, mesh.vertices);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
		Assert.False(a.enabled || b.enabled);
		Assert.Same(mat, c.renderer.sharedMaterial);
	}

	[Fact] // Two materials give one "Combined mesh" child per material
	public void CombineChildren_TwoMaterials()
	{
		Material m1 = new Material(), m2 = new Material();
		CombineChildren c = Add<CombineChildren>("Track", t =>
		{
			Piece(t, new Vector3(1, 0, 0), m1); Piece(t, new Vector3(0, 2, 0), m2); Piece(t, new Vector3(0, 0, 3), m1);
		});
		Transform[] parts = c.transform.Cast<Transform>().Where(t => t.name == "Combined mesh").ToArray();
		Assert.Equal(2, parts.Length);
		// m1 is on two pieces, so 6 vertices; m2 is on one, so 3; with per-material children the
		// parent has no MeshFilter.
		Assert.Equal(6, parts.Single(t => t.renderer.sharedMaterial == m1).GetComponent<MeshFilter>().sharedMesh.vertexCount);
		Assert.Equal(3, parts.Single(t => t.renderer.sharedMaterial == m2).GetComponent<MeshFilter>().sharedMesh.vertexCount);
		Assert.Null(c.GetComponent<MeshFilter>());
	}

	[Fact] // The track texture scrolls with the wheel's spin, not while the renderer is off
	public void TrackScroller_ScrollsWithWheel()
	{
		Rigidbody wheel = new GameObject("Wheel").AddComponent<Rigidbody>();
		wheel.isKinematic = true;
		wheel.angularVelocity = new Vector3(5, 0, 0);
		TrackScroller t = Add<TrackScroller>("Track", s => { s.gameObject.AddComponent<MeshRenderer>(); s.wheelReference = wheel; });
		EngineHost.RunFrames(2);
		// Two frames give an offset of 0.01 on the shared material; with the renderer off it stays
		// there.
		Assert.Equal(0.01f, t.renderer.sharedMaterial.GetTextureOffset("_MainTex").x, 5);
		t.renderer.enabled = false;
		EngineHost.RunFrames(2);
		Assert.Equal(0.01f, t.renderer.sharedMaterial.GetTextureOffset("_MainTex").x, 5);
	}
}
