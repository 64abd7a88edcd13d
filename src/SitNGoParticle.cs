/*
 * Sprite that starts at a random angle and turns 26 degrees per second of unscaled time, so it
 * keeps spinning when Time.timeScale is zero.
 */
using UnityEngine;
using System;

public class SitNGoParticle : MonoBehaviour
{
    int exampleInt;

	public float delay = 5f;
    // Use this for initialization
    void Awake()
    {
        GetComponent<UISprite>().alpha = 1;

        transform.localRotation = Quaternion.AngleAxis((float)UnityEngine.Random.RandomRange(0, 360), Vector3.forward);
    }

    void Start()
    {
        
    }

    void Update()
    {
        transform.Rotate(Vector3.forward * Time.unscaledDeltaTime * 26);
    }

    void tweenOnUpdateCallBack( int newValue)
    {
        exampleInt = newValue;
        Debug.Log(exampleInt);
        // Maps a 0–100 value to alpha, so 50 gives 0.5.
        GetComponent<UISprite>().alpha = newValue / (float)100;
    }
}
