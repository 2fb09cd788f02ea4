/*
 * Picks a scale level from the screen's dpi and supplies a resource folder and scale factor for
 * it, which the other GUI code uses to load assets and size layouts. It keeps a GUI matrix whose
 * origin is matrixCenter, by default the screen centre. Update rebuilds that matrix when the
 * centre, angle or scale changes. The ScaledRect methods turn rects given in base units from a
 * corner or the centre into that matrix's space, and AlignInput maps touches back into it.
 */
using UnityEngine;

public class ScreenCtrl : MonoBehaviour
{
	/// <summary>
	/// Indexes the dpi, resourcePath and scaleFactor arrays, which must stay the same length and
	/// order.
	/// </summary>
	public int currentLevel = 0;			// flag for determining which scale factor to use...

	private static ScreenCtrl s_Instance;

    public float[] dpi = new float[] { 0, 210 };
	public int[] screenWidth = new int[] { 480, 960 };
	public string[] resourcePath = new string[] { "100percent/", "200percent/" };
	public float[] scaleFactor = new float[] { 1f, 2f,  };

	public bool centerMatrixOnScreen = true;
	public Matrix4x4 matrix = Matrix4x4.identity;
    /// <summary>
    /// Starts at -1 so the first Update sees a changed angle and builds the matrix.
    /// </summary>
    private float prevMatrixAngle = -1.0f;
	public Vector3 matrixCenter = Vector3.zero;
	private Vector3 prevMatrixCenter;
	public Vector3 matrixCenterOffset = Vector3.zero;
	private Vector3 prevMatrixCenterOffset;
	public float matrixAngle = 0;
	public Vector3 matrixScale = Vector3.one;
	private Vector3 prevMatrixScale;
	private Vector3 matpos;
	private Quaternion quat = Quaternion.identity;

	// ======================================================================
	
	public static ScreenCtrl instance
	{
		get 
		{
			if( s_Instance == null )
			{
				// A missing object returns null and logs a warning on every access until one
				// exists.
				s_Instance = FindObjectOfType( typeof( ScreenCtrl ) ) as ScreenCtrl;
				if( s_Instance == null )
				{
					Debug.LogWarning( "Could not locate an ScreenCtrl object. You have to have exactly one ScreenCtrl in the scene." );
				}
			}
			
			return s_Instance;
		}
	}
	
	// ======================================================================
	
	public void Awake()
	{
		Debug.Log( "ScreenCtrl: " + Screen.width + "x" + Screen.height + " @ " + Screen.dpi + " dpi" );

        // Screen.dpi is 0 when the platform cannot report it, and currentLevel then keeps its
        // inspector value.
        if (Screen.dpi > 1)
        {
            for (int i = 0; i < dpi.Length; i++)
            {
                // The loop does not stop early, so the last threshold exceeded wins: with {0,
                // 210}, 326 dpi gives level 1 and 160 dpi gives level 0.
                if (Screen.dpi > dpi[i])
                    currentLevel = i;
            }
        }
	}

	// ======================================================================

	public float ScaleFactor
	{
		get { return scaleFactor[ currentLevel ]; }
	}
	
	// ======================================================================

	public string ResourcePath
	{
		get { return resourcePath[ currentLevel ]; }
	}

	// ======================================================================	
	
	public Rect ScaledRect(float x, float y, float width, float height)
	{
		return ScaledRect( new Rect(x, y, width, height) );
	}

	public Rect ScaledRect(Rect baseRect)
	{
		baseRect.x *= ScaleFactor;
		baseRect.y *= ScaleFactor;
		baseRect.width *= ScaleFactor;
		baseRect.height *= ScaleFactor;
		return baseRect;
	}
	
	// ======================================================================

	public Rect ScaledRectTopLeft(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height)
	{
		return ScaledRectTopLeft( new Rect(xDistanceFromCorner, yDistanceFromCorner, width, height) );
	}
	
	public Rect ScaledRectTopLeft(Rect baseRect)
	{
		// Subtracting matrixCenter cancels the matrix translation. On a 960x640 screen centred at
		// (480,320) with scale 2, (10,10,56,42) becomes (-460,-300,112,84) and draws at (20,20).
		baseRect.x = -matrixCenter.x + ( baseRect.x * ScaleFactor );
		baseRect.y = -matrixCenter.y + ( baseRect.y * ScaleFactor );
		baseRect.width *= ScaleFactor;
		baseRect.height *= ScaleFactor;
		return baseRect;
	}

	// ======================================================================
		
	public Rect ScaledRectTopRight(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height)
	{
		return ScaledRectTopRight( new Rect(xDistanceFromCorner, yDistanceFromCorner, width, height) );
	}

	public Rect ScaledRectTopRight(Rect baseRect)
	{
		// With the same numbers, x is 480 - 66*2 = 348 and the rect draws at 828, so its 112-pixel
		// width ends 20 pixels from the right edge.
		baseRect.x = (Screen.width - matrixCenter.x) -( ( baseRect.x + baseRect.width) * ScaleFactor );		
		baseRect.y = -matrixCenter.y + ( baseRect.y * ScaleFactor );
		baseRect.width *= ScaleFactor;
		baseRect.height *= ScaleFactor;
		return baseRect;
	}

	// ======================================================================

	public Rect ScaledRectBottomLeft(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height)
	{
		return ScaledRectBottomLeft( new Rect(xDistanceFromCorner, yDistanceFromCorner, width, height) );
	}
	
	public Rect ScaledRectBottomLeft(Rect baseRect)
	{
		baseRect.x = -matrixCenter.x + ( baseRect.x * ScaleFactor );
		// The top-right case mirrored vertically: the rect's bottom edge sits y scaled units above
		// the screen bottom.
		baseRect.y = ( Screen.height - matrixCenter.y ) -( ( baseRect.y + baseRect.height ) * ScaleFactor );
		baseRect.width *= ScaleFactor;
		baseRect.height *= ScaleFactor;
		return baseRect;
	}

	// ======================================================================
		
	public Rect ScaledRectBottomRight(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height)
	{
		return ScaledRectBottomRight( new Rect(xDistanceFromCorner, yDistanceFromCorner, width, height) );
	}
	
	public Rect ScaledRectBottomRight(Rect baseRect)
	{
		baseRect.x = (Screen.width - matrixCenter.x) - ( ( baseRect.x + baseRect.width ) * ScaleFactor );		
		baseRect.y = ( Screen.height - matrixCenter.y ) -( ( baseRect.y + baseRect.height) * ScaleFactor );
		baseRect.width *= ScaleFactor;
		baseRect.height *= ScaleFactor;
		return baseRect;
	}
	
	// ======================================================================	

	public Rect ScaledRectCenter(float xDistanceFromCorner, float yDistanceFromCorner, float width, float height)
	{
		return ScaledRectCenter( new Rect(xDistanceFromCorner, yDistanceFromCorner, width, height) );
	}

	public Rect ScaledRectCenter(Rect baseRect)
	{
		// x and y move the rect's centre away from the screen centre, and half sizes are rounded
		// before scaling. A 32x32 rect at (0,0) with scale 2 gives (-32,-32,64,64), centred on a
		// screen-centred origin.
		baseRect.x = -matrixCenter.x + Mathf.Round(Screen.width * 0.5f) + ( baseRect.x - Mathf.Round(baseRect.width * 0.5f ) ) * ScaleFactor;
		baseRect.y = -matrixCenter.y + Mathf.Round(Screen.height * 0.5f) + ( baseRect.y - Mathf.Round(baseRect.height * 0.5f ) ) * ScaleFactor;
		baseRect.width *= ScaleFactor;
		baseRect.height *= ScaleFactor;
		return baseRect;
	}
	
	// ======================================================================	

	public Rect FullScreenRect()
	{
		// It is not scaled, so it covers the screen while the matrix only translates.
		return new Rect( -matrixCenter.x, -matrixCenter.y, Screen.width, Screen.height );
	}

	// ======================================================================

	public Vector2 ScaledVector2(float x, float y)
	{
		return ScaledVector2(new Vector2(x, y));
	}
	
	public Vector2 ScaledVector2(Vector2 baseVector2)
	{
		return baseVector2 * ScaleFactor;
	}
	
	// ======================================================================	
	
	public Vector2 AlignInput( Vector2 input )
	{
		// align the input co-ordinates to the screen. This is based on the matrix in existance this frame...
		
		Vector3 initialTouchPos = new Vector3( input.x, Screen.height - input.y, 0 );
		// Input y counts up from the bottom and GUI y counts down, hence the flip; the inverse
		// matrix then undoes translation, rotation and scale. With the centred matrix on a
		// 640-high screen, a touch at (480,320) maps to (0,0).
		Vector3 alignedTouchPos = matrix.inverse.MultiplyPoint3x4( initialTouchPos );
		return new Vector2( alignedTouchPos.x, alignedTouchPos.y );
	}
	
	// ======================================================================	
	
	// cache the current width/height so we can check for changes...
	int savedScreenWidth = 0;
	int savedScreenHeight = 0;
	
	private void CheckScreenDimensions()
	{
		// The saved sizes start at 0, so the first call always enters this block.
		if (Screen.width != savedScreenWidth || Screen.height != savedScreenHeight || matrixCenterOffset != prevMatrixCenterOffset)
		{
			// With centerMatrixOnScreen false, matrixCenter keeps whatever value is set on it.
			if( centerMatrixOnScreen )
			{
				matrixCenter.x = Mathf.Round( Screen.width * 0.5f ) + matrixCenterOffset.x;
				matrixCenter.y = Mathf.Round( Screen.height * 0.5f ) + matrixCenterOffset.y;
			}

			savedScreenWidth = Screen.width;
			savedScreenHeight = Screen.height;
			prevMatrixCenterOffset = matrixCenterOffset;
		}
	}
	
	void Update()
	{
		// Runs first so a centre change caused by a resize reaches this frame's matrix.
		CheckScreenDimensions();

		if( matrixAngle != prevMatrixAngle )
			quat.eulerAngles = new Vector3( 0f, 0f, matrixAngle );
		
		if( matrixAngle != prevMatrixAngle || matrixCenter != prevMatrixCenter || matrixScale != prevMatrixScale )
		{
			matrix = Matrix4x4.TRS( matrixCenter, quat, matrixScale );
            prevMatrixAngle = matrixAngle;
			prevMatrixCenter = matrixCenter;
			prevMatrixScale = matrixScale;
		}
	}
	
	// ======================================================================	
	
	void OnGUI()
	{
		if( showDebugInfo == true )
		{
			GUI.matrix = matrix;
			
			// The size is in base units, placing the label 5 scaled units in from the bottom-right
			// corner.
			GUI.Label( ScaledRectBottomRight( 5f, 5f, 200f, 40f ), Screen.width+"x"+Screen.height+"px @ " + Screen.dpi.ToString("0.00") + " dpi");
		}
	}
	
	public bool showDebugInfo = false;

	// ======================================================================
	// ======================================================================
}
