/*
 * Per-walker settings: the constructor stores route, gender, speed, arrival distance, material and
 * hat sprites. MiniCharacterComponent reads these for movement and graphics.
 */
using System;
using UnityEngine;

[Serializable]
public class MiniCharacterModel
{
	public enum Gender
	{
		Male, Female
	}
	public Gender			gender;
	public float			speed;
	public float			distanceFactor;
	public Route			route;
	public Material			mat;
	public Sprite[]			hatSprites;
	
	public MiniCharacterModel(Route _route, Gender _gender, float _speed, float _distance, Material _mat, Sprite[] _hatSprites)
	{
		route				= _route;
		gender				= _gender;
		speed				= _speed;
		distanceFactor		= _distance;
		mat					= _mat;
		hatSprites			= _hatSprites;
	}
}
