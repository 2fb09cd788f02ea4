/*
 * Holds one country's code, names, coordinates and languages; [System.Serializable] lets Unity
 * serialize instances inside components and show them in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CountryInfo
{
	public string countryCode = string.Empty;		// 2 digit ISO-encoded country code
	public string countryName = string.Empty;
	public string continentName = string.Empty;
	
	public float lng;
	public float lat;
	
	public List<string> languages = new List<string>();

	public CountryInfo( string newCountryCode, string newCountryName, string newContinentName )
	{
		countryCode = newCountryCode;
		countryName = newCountryName;
		continentName = newContinentName;
		lng = 0;
		lat = 0;
	}

	public CountryInfo( string newCountryCode, string newCountryName, string newContinentName, float newLng, float newLat )
	{
		countryCode = newCountryCode;
		countryName = newCountryName;
		continentName = newContinentName;
		lng = newLng;
		lat = newLat;
	}

	public CountryInfo( string newCountryCode, string newCountryName, string newContinentName, float newLng, float newLat, string[] newLanguages )
	{
		countryCode = newCountryCode;
		countryName = newCountryName;
		continentName = newContinentName;
		lng = newLng;
		lat = newLat;

		// Languages are copied one by one into the field's own list, so later changes to the array
		// do not reach it; a null array throws here.
		for (int i = 0; i < newLanguages.Length; i++) {
			languages.Add(newLanguages[i]);
				}
	}
}
