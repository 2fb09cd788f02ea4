/*
 * Persistent singleton that shows two country-flag objects beside player and enemy icons. Flags
 * start hidden, get textures loaded from Resources by lower-cased country id, and are shown once
 * AssignFlags supplies the icons, after which Update follows them each frame.
 */
using System;
using UnityEngine;

public class GeoLocation : MonoBehaviour
{
	public static GeoLocation instance;

	public GameObject flag;

	public GameObject enemyFlag;

	public CountryDetection cd;

	private bool isShown;

	private Transform playerIcon;

	private Transform enemyIcon;

	private void Awake()
	{
		instance = GetComponent<GeoLocation>();
		// Survives scene loads, so the static instance stays valid.
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		HideFlag();
	}

	private void HideFlag()
	{
		flag.SetActive(false);
		enemyFlag.SetActive(false);
		isShown = false;
	}

	private void ShowFlag()
	{
		flag.SetActive(true);
		enemyFlag.SetActive(true);
		isShown = true;
	}

	public void SetFlag(string countryID)
	{
		Debug.Log("Country ID : " + countryID);
		Debug.Log(flag.renderer.materials[0].mainTexture);
		// Resources.Load returns null for a missing path and "as" yields null for a non-texture,
		// so an unknown id leaves the material without a texture.
		Texture texture = Resources.Load("geolocation/resource/100percent/flags/" + countryID.ToLower()) as Texture;
		flag.renderer.materials[0].mainTexture = texture;
	}

	public void AssignFlags(GameObject playerKnob, GameObject enemyKnob)
	{
		// Both icons must be assigned before showing, because Update reads both positions.
		ShowFlag();
		playerIcon = playerKnob.transform;
		enemyIcon = enemyKnob.transform;
	}

	public void SetEnemyFlag(string countryId)
	{
		Debug.Log("Set Enemy Country : " + countryId);
		Texture texture = Resources.Load("geolocation/resource/100percent/flags/" + countryId.ToLower()) as Texture;
		enemyFlag.renderer.materials[0].mainTexture = texture;
	}

	public void StopFlags()
	{
		HideFlag();
	}

	private void Update()
	{
		if (playerIcon != null && isShown)
		{
			// Fixed offset from each icon: an icon at (100, 50, 0) puts its flag at (66, 30, -1).
			flag.transform.position = new Vector3(playerIcon.position.x - 34f, playerIcon.position.y - 20f, playerIcon.position.z - 1f);
			enemyFlag.transform.position = new Vector3(enemyIcon.position.x - 34f, enemyIcon.position.y - 20f, enemyIcon.position.z - 1f);
		}
	}
}
