/*
 * Works out a two-letter country code, the country and continent names, coordinates and a flag
 * texture, and keeps them in public fields for other components to read. Locate is the entry point
 * and runs as a coroutine. It clears the old results, then takes a code passed in, a code saved in
 * PlayerPrefs, or one looked up from the device's IP address. It hands that code to LoadData,
 * which fills the names from CountryData and loads the flag. Callers poll done and success,
 * because the IP request spans several frames; "XX" stands for an unknown country throughout.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;
/// <summary>
/// The attribute keeps a CountryData on the same object, so the GetComponent fallback in Awake has
/// one to find.
/// </summary>
[RequireComponent(typeof(CountryData))]
public class CountryDetection : MonoBehaviour
{
	public string geonamesUsername = string.Empty;  // geonames needs username for access...
	public CountryData countryData;
	public bool autoStart;							// optional...
	public bool saveCountryCode;

	public string countryCode = string.Empty;		// 2 digit ISO-encoded country code
	public string countryName = string.Empty;
	public string continentName = string.Empty;

	public float lng;
	public float lat;

	public string flagPath = "flags/";
	public Texture2D flagTexture;
	public Vector2 flagDimensions = new Vector2( 56f, 42f ); 

	/// <summary>
	/// done is false while a Locate run is in progress and true once it ends, whatever the outcome;
	/// success is true only when LoadData found both names and a code other than "XX".
	/// </summary>
	public bool done, success;
	public string statusMessage = string.Empty;
	
	// ======================================================================

	void Awake()
	{
		if( countryData == null )
		{
			countryData = gameObject.GetComponent<CountryData>();
		}

		if(  autoStart == true )
			StartCoroutine( Locate() );
	}

	// ======================================================================

	public void LocateNow()
	{
		StartCoroutine( Locate( string.Empty, true ) );
	}
	
	public IEnumerator Locate()
	{
		yield return StartCoroutine( Locate( string.Empty, true ) );
	}
	
	public IEnumerator Locate( string useCountryCode )
	{
		yield return StartCoroutine( Locate( useCountryCode, false ) );
	}
	
	public IEnumerator Locate( string useCountryCode, bool loadSavedData )
	{
		Debug.Log( "Locate: " + ( !string.IsNullOrEmpty( countryCode ) ? countryCode : "Current Location" ) + ", " + ( loadSavedData == false ? "ignoring saved data" : "allowed to load saved location" ) );

		statusMessage = "Locating...";
		countryCode = useCountryCode;
		countryName = string.Empty;
		continentName = string.Empty;
		flagTexture = null;

		statusMessage = string.Empty;
		done = false;
		success = false;

		if( !string.IsNullOrEmpty( countryCode ) )
		{
			if( countryCode == "UK" )  // UK is not a valid ISO 2 letter code! should be GB!
				countryCode = "GB";

			int id = countryData.GetCountryID( countryCode );
			// A negative id means the code is not in the table, and lng and lat then keep their
			// previous values.
			if( id >= 0 )
			{
				lng = countryData.countryInfo[ id ].lng;
				lat = countryData.countryInfo[ id ].lat;
			}
		}

		// Short-circuit evaluation reads the saved code only when loadSavedData is true, and
		// reading it overwrites countryCode. Take Locate() with "FR" saved: countryCode becomes
		// "FR", and the empty useCountryCode still enters the block. The IP lookup is skipped
		// because the code is neither empty nor "XX", and LoadData("FR") follows. Locate("XX")
		// does reach the IP lookup.
		if( loadSavedData == false || LoadSavedCountryCode() == false || string.IsNullOrEmpty( useCountryCode ) )
		{
			if( countryCode == string.Empty || countryCode == "XX" )
				yield return StartCoroutine( GetCountryCodeViaIP() );

			if( countryCode == string.Empty || countryCode == "XX")
			{
				statusMessage = "Could not determine Location";
				countryCode = "XX";
			}
		}
		
		success = LoadData( countryCode );
		
		done = true;

		Debug.Log( "CountryDetection.Locate: " + ( success == false ? "Could not locate." : "Located!" ) + " - " + countryCode + ", " + countryName + ", " + continentName );
		
		// Because success excludes "XX", an unknown location is never written to PlayerPrefs.
		if( success == true && saveCountryCode == true )
			PlayerPrefs.SetString( "CountryCode", countryCode );
	}
	
	/// <summary>
	/// Returns true and overwrites countryCode only when saving is enabled and a value is stored
	/// under the key.
	/// </summary>
	public bool LoadSavedCountryCode()
	{
		if ( saveCountryCode == false )
			return false;
		
		if( PlayerPrefs.HasKey( "CountryCode" ) == true )
		{
			countryCode = PlayerPrefs.GetString( "CountryCode" );
			return true;
		}
		
		return false;
	}
	
	public bool LoadData( string useCountryCode )
	{
		countryCode = useCountryCode;
		continentName = countryData.GetContinentName( useCountryCode );
		countryName = countryData.GetCountryName( useCountryCode );

		Debug.Log ("Country : "+ countryCode);

		GeoLocation.instance.SetFlag(useCountryCode);
		flagTexture = LoadFlag( useCountryCode );
		// A code with no flag texture falls back to the "XX" flag; if that is missing too,
		// flagTexture stays null.
		if( flagTexture == null )
			flagTexture = LoadFlag( "XX" );

		if( continentName != string.Empty && countryName != string.Empty && countryCode != string.Empty && countryCode != "XX")
			return true;
		else
			return false;
	}
	
	private Texture2D LoadFlag( string cc )
	{
		// The path is the scale-level folder from ScreenCtrl, then flagPath, then the code, for
		// example "200percent/flags/FR" at the higher level.
		return Resources.Load( ScreenCtrl.instance.ResourcePath + flagPath + cc, typeof(Texture2D) ) as Texture2D;
	}

	// ======================================================================
	
	public IEnumerator GetCountryCodeViaIP()
	{
		Debug.Log( "Getting Country Code by IP");
		string url = "http://www.geoplugin.net/json.gp";

		WWW request = new WWW(url);
		float t = Time.time;

		// Polls every 0.2 seconds and stops on an error or after 8 seconds; a request that is
		// still not done then goes to the failure branch and yields "XX".
		while(!request.isDone)
		{
			if(request.error != null || Time.time - t > 8.0f)
			{
				break;
			}
			yield return new WaitForSeconds(0.2f);
		}
		int startIndex;
		int endIndex;
		string latitudeText;

		if (request.error != null)
					Debug.Log(request.error);

		// A page without the three keys, such as an error or rate-limit page, counts as failed.
		if (request.isDone && (request.error == null) && request.text != null && request.text.Contains("countryCode")
		    && request.text.Contains("longitude") && request.text.Contains("latitude"))
		{
			// The offsets skip the key name and the quote, colon and quote after it, and the code
			// is the next two characters.
			countryCode = request.text.Substring(request.text.IndexOf("countryCode") + 11 + 3, 2);
			Debug.Log("CountryCode from IP: "+countryCode);
			startIndex = request.text.IndexOf("longitude") + 9 + 3;
			// Stopping one before the comma drops the closing quote, so "longitude":"2.35", yields
			// "2.35".
			endIndex = request.text.IndexOf(',', startIndex) - 1;
			// The invariant culture makes a decimal point parse the same on devices whose locale
			// uses a comma.
			if (!float.TryParse(request.text.Substring(startIndex, endIndex-startIndex),
			                    NumberStyles.Any,
			                    CultureInfo.InvariantCulture,
			                    out lng))
			{
				lng = 0;
			}
			
			startIndex = request.text.IndexOf("latitude") + 8 + 3;
			endIndex = request.text.IndexOf(',', startIndex) - 1;
			latitudeText = request.text.Substring(startIndex, endIndex-startIndex);
			if (!float.TryParse(latitudeText,
			                    NumberStyles.Any,
			                    CultureInfo.InvariantCulture,
			                    out lat))
			{
				lat = 0;
			}
			
		}
		else
		{
			countryCode = "XX";
		}
		request.Dispose();
		Debug.Log("Country Code Found by IP : " + countryCode);


	}
	
	// ======================================================================
	// ======================================================================
}
