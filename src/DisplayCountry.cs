/*
 * Shows the detected country's flag and name in the top-left corner and lets the user replace the
 * code by tapping the flag and typing. Detection starts in Awake. Update hides the loading
 * indicator once CountryDetection reports done. When the on-screen keyboard closes, Update passes
 * its text to ProcessManualInput, which restarts detection with the typed code.
 */
using UnityEngine;

public class DisplayCountry : MonoBehaviour
{
	public CountryDetection countryDetection;

	public SingleGUIStyle labelStyle;
	
	public SingleGUIStyle inputfieldStyle;
	
	public LoadingIndicator loadingIndicator;

	public Texture2D vignette;

	private bool inputManually = false;
	
	public Vector2 offset = new Vector2( 10f, 10f );

	public TouchScreenKeyboard keyboard;
	private string inputCC = string.Empty;

	// ======================================================================
	
	void Awake()
	{
		StartCoroutine( countryDetection.Locate() );
	}
	
	void Start()
	{
		// Reloads each style by name from the ScreenCtrl resource folder, replacing the inspector
		// reference with the copy for the current scale level.
		labelStyle = Resources.Load( ScreenCtrl.instance.ResourcePath + labelStyle.name, typeof(SingleGUIStyle) ) as SingleGUIStyle;
		inputfieldStyle = Resources.Load( ScreenCtrl.instance.ResourcePath + inputfieldStyle.name, typeof(SingleGUIStyle) ) as SingleGUIStyle;
	}

	void Update()
	{
		if( countryDetection.done )
			loadingIndicator.Hide();

		// The typed text is taken once the keyboard is closed.
		if( keyboard != null && keyboard.done )
		{
			inputCC = keyboard.text;
			keyboard = null;
			ProcessManualInput();
		}
	}

	void OnGUI()
	{
		GUI.matrix = ScreenCtrl.instance.matrix;

		if( inputManually )
			GUI.DrawTexture( ScreenCtrl.instance.FullScreenRect(), vignette );

		Rect flagRect = ScreenCtrl.instance.ScaledRectTopLeft( offset.x, offset.y, countryDetection.flagDimensions.x, countryDetection.flagDimensions.y );
		if( countryDetection.flagTexture != null )
			GUI.DrawTexture( flagRect, countryDetection.flagTexture );
		// The label falls back to the status message while no country name is set.
		GUI.Label( ScreenCtrl.instance.ScaledRectTopLeft( 2f * offset.x + countryDetection.flagDimensions.x, offset.y, 300f, countryDetection.flagDimensions.y ), countryDetection.countryName != string.Empty ? countryDetection.countryName : countryDetection.statusMessage, labelStyle.style );

		// Tapping the flag opens the keyboard to type a country code.
		if( GUI.Button( flagRect, string.Empty, inputfieldStyle.style ) )
		{
			keyboard = TouchScreenKeyboard.Open( inputCC );
			inputManually = true;
		}
	}

	// ======================================================================
	
	private void ProcessManualInput()
	{
		Debug.Log("ProcessManualInput");

		// The position is the flag's centre in base units, which LoadingIndicator scales: offset
		// (10,10) and a 56x42 flag give (38,31).
		loadingIndicator.Show( new Vector2( offset.x + ( 0.5f * countryDetection.flagDimensions.x ), offset.y + ( 0.5f * countryDetection.flagDimensions.y ) ) ); 

		// Only the first two characters are kept, upper-cased, so "uk" becomes "UK", which Locate
		// maps to "GB"; shorter input becomes "XX", which sends Locate to the IP lookup.
		if( inputCC.Length >= 2 )
			StartCoroutine( countryDetection.Locate( inputCC.Substring( 0, 2 ).ToUpper() ) );
		else
			StartCoroutine( countryDetection.Locate( "XX" ) );

		inputManually = false;
	}

	// ======================================================================
}
