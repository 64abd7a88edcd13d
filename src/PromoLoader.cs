/*
 * Turns a loading sprite in 45-degree steps while the loader is shown. ShowLoader resets the angle
 * and the timer, and HideLoader stops the stepping.
 */
using UnityEngine;

public class PromoLoader : MonoBehaviour {

    private bool isActive = false;
    private Vector3 rotation;
    private float timer = 0;
    private float updateInterval = 0.05f;
    public Transform loadingSprite;

    public void ShowLoader()
    {
        NGUITools.SetActive(gameObject, true);
        rotation = Vector3.zero;
        timer = 0;
        isActive = true;
    }

    public void HideLoader()
    {
        NGUITools.SetActive(gameObject, false);
        isActive = false;
    }

    void Update()
    {
        if (isActive)
        {
            if (timer >= updateInterval)
            {
                // The current angle is applied before it is decremented, so the first step shows
                // 0, then -45, then -90.
                loadingSprite.localEulerAngles = rotation; 
                rotation.z -= 45;
                timer = 0; 
            }
            else
            {
                // Unscaled time keeps the spinner turning even when Time.timeScale is zero.
                timer += Time.unscaledDeltaTime; 
            }
        }
    }
}
