/*
 * Serializable record pairing an opponent's vehicle type with its ghost data.
 */
using UnityEngine;

[System.Serializable]
public class Enemy
{
	public VehicleType vehicle;
	public TextAsset ghostData;
	
	public Enemy(){}
}
