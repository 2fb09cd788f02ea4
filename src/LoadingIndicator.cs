/*
 * Draws a spinning texture over the GUI while on is set. Show turns it on at a position given in
 * base units, and Hide turns it off. Each OnGUI rebuilds the rotation from the current time.
 */
using UnityEngine;

/*

USAGE:

loadingIndicator.Show();
loadingIndicator.Show( new Vector2(x,y) );


loadingIndicator.Hide();

*/

public class LoadingIndicator : MonoBehaviour
{
	
	public bool on;
	
	public Texture2D loadingIndicatorTex;
	
	Rect texRect = new Rect( 0, 0, 32, 32 );
	Vector2 offset = Vector2.zero;
	
	Quaternion quat = Quaternion.identity;
	Matrix4x4 matrix = Matrix4x4.identity;
	public float speedFactor = 200f;

	// ======================================================================
	
	void Start()
	{
		// The size is read from the inspector texture before the swap to the scale-level copy, so
		// texRect stays in base units for ScaledRectCenter to multiply.
		texRect.width = loadingIndicatorTex.width;
		texRect.height = loadingIndicatorTex.height;

		loadingIndicatorTex = Resources.Load( ScreenCtrl.instance.ResourcePath + loadingIndicatorTex.name, typeof(Texture2D) ) as Texture2D;
	}
	
	// ======================================================================
	
	public void Show()
	{
		Show( Vector2.zero );
	}
	
	public void Show( Vector2 pos )
	{
		offset = pos;
		on = true;
	}
	
	public void Hide()
	{
		on = false;
	}

	// ======================================================================
	
	void OnGUI()
	{
		if( on == true )
		{
			// The angle grows at speedFactor degrees per second, 200 by default.
			quat.eulerAngles = new Vector3( 0f, 0f, Time.time * speedFactor );
			
			// The matrix is composed of a rotation around to the center of the screen (and offset accordingly.)
			matrix = Matrix4x4.TRS( ScreenCtrl.instance.matrixCenter - new Vector3( ( Screen.width * 0.5f), ( Screen.height * 0.5f ), 0f ) + new Vector3( offset.x, offset.y, 0f ) * ScreenCtrl.instance.ScaleFactor, quat, Vector3.one );
			GUI.matrix = matrix;

			// With ScreenCtrl's matrix centred on the screen, this rect is centred on the origin,
			// so the texture spins about its own centre; offset (38,31) at scale 2 lands at
			// (76,62).
			GUI.DrawTexture( ScreenCtrl.instance.ScaledRectCenter(texRect), loadingIndicatorTex );
		}
	}
	
	// ======================================================================	
}
