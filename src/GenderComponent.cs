/*
 * Lets the player pick a male or female character. Picking a gender swaps sprite names, places the
 * chosen figure higher than the other, and updates both checkboxes. Start and Show both reset the
 * choice to male. The tap handlers ignore input while _tweening is set, and only SelectGender and
 * SetSpriteName clear it. The tween helpers move sprites with iTween, change depth through a
 * delayed coroutine, and use SetSpriteName as the completion callback of the downward move.
 * OnClose hooks the character-change event so that a server reply hides the picker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.norvira.utility;
using com.norvira.gop_tt.communications.api;

public class GenderComponent : MonoBehaviour 
{
    public Transform spriteMale;
    public Transform spriteFemale;
    
    public Transform checkboxMale;
    public Transform checkboxFemale;

    /// <summary>
    /// Local y targets for the tweens. The down position defaults to 0 and the up position is 5.
    /// </summary>
    private int _characterPosDown;
    private int _characterPosUp = 5;
    private bool _tweening = false;
    
    /// <summary>
    /// Starts empty so the first SelectGender("male") is not skipped by the same-gender check.
    /// </summary>
    private string _selectedGender = string.Empty;

    void Start()
    {
        SelectGender("male", 0f);
    }

    public void OnSelectMale()
    {
        if (_tweening)
            return;

        Singleton<SoundEngine>.Instance.PlayAudioFromResource("swoosh", 1, 0);
        SelectGender("male");
    }

    public void OnSelectFemale()
    {
        if (_tweening)
            return;

        Singleton<SoundEngine>.Instance.PlayAudioFromResource("swoosh", 1, 0);
        SelectGender("female");
    }
    
    public void OnReleaseOutSide()
    {
    }

    public string GetGender()
    {
        return _selectedGender;
    }

    /// <summary>
    /// Selecting the gender that is already chosen returns early, so repeated taps do not rebuild
    /// the layout or restart anything.
    /// </summary>
    private void SelectGender(string gender, float duration = .3f)
    {
        if (gender == _selectedGender)
            return;

        _selectedGender = gender;
        
        StopCoroutine("SetDepth");
        _tweening = false;
        
        // The chosen figure gets its "up" sprite at local y 2 and the other gets its "down" sprite
        // at y 20. MakePixelPerfect resizes each sprite to match its new image.
        if (gender == "male")
        {
            spriteFemale.GetComponent<UISprite>().spriteName = "Character_select_female_down";
            spriteFemale.GetComponent<UISprite>().MakePixelPerfect();
            spriteFemale.transform.localPosition = new UnityEngine.Vector3(spriteFemale.transform.localPosition.x, 20f, spriteFemale.transform.localPosition.z);
            
            spriteMale.GetComponent<UISprite>().spriteName = "Character_select_male_up";
            spriteMale.GetComponent<UISprite>().MakePixelPerfect();
            spriteMale.transform.localPosition = new UnityEngine.Vector3(spriteMale.transform.localPosition.x, 2f, spriteMale.transform.localPosition.z);
            
            checkboxMale.GetComponent<UISprite>().spriteName = "Character_active_checked";
            checkboxMale.GetComponent<UISprite>().MakePixelPerfect();
            
            checkboxFemale.GetComponent<UISprite>().spriteName = "Character_inactve";
            checkboxFemale.GetComponent<UISprite>().MakePixelPerfect();
        }
        else
        {   
            spriteFemale.GetComponent<UISprite>().spriteName = "Character_select_female_up";
            spriteFemale.GetComponent<UISprite>().MakePixelPerfect();
            spriteFemale.transform.localPosition = new UnityEngine.Vector3(spriteFemale.transform.localPosition.x, 2f, spriteFemale.transform.localPosition.z);
            
            spriteMale.GetComponent<UISprite>().spriteName = "Character_select_male_down";
            spriteMale.GetComponent<UISprite>().MakePixelPerfect();
            spriteMale.transform.localPosition = new UnityEngine.Vector3(spriteMale.transform.localPosition.x, 20f, spriteMale.transform.localPosition.z);
            
            checkboxMale.GetComponent<UISprite>().spriteName = "Character_inactve";
            checkboxMale.GetComponent<UISprite>().MakePixelPerfect();
            
            checkboxFemale.GetComponent<UISprite>().spriteName = "Character_active_checked";
            checkboxFemale.GetComponent<UISprite>().MakePixelPerfect();
        }
    }
    
    /// <summary>
    /// Swaps to the raised sprite first, lifts the depth to 8 halfway through the move, and moves
    /// to local y 5 with an easeOutBack overshoot. For example, a duration of 0.3 changes the depth
    /// at 0.15 s.
    /// </summary>
    private void TweenCharacterUp(Transform sprite, string spriteNameUp, float duration)
    {
        UISprite uiSprite;
        uiSprite = sprite.GetComponent<UISprite>();
        uiSprite.spriteName = spriteNameUp;
        uiSprite.MakePixelPerfect();
        
        StartCoroutine(SetDepth(uiSprite, 8, duration / 2));
        
        Hashtable ht;
        
        ht = new Hashtable();
        ht.Add("y", _characterPosUp);
        ht.Add("isLocal", true);
        ht.Add("time", duration);
        ht.Add("easetype", iTween.EaseType.easeOutBack);
        
        iTween.MoveTo(sprite.gameObject, ht);
    }
    
    /// <summary>
    /// Drops the depth to 6 at once so this figure draws behind a rising one at depth 8. Its sprite
    /// swap is delayed until the move ends.
    /// </summary>
    private void TweenCharacterDown(Transform sprite, string spriteNameDown, float duration)
    {
        sprite.GetComponent<UISprite>().depth = 6;
        
        Hashtable ht;

        ht = new Hashtable();
        ht.Add("y", _characterPosDown);
        ht.Add("isLocal", true);
        ht.Add("time", duration);
        ht.Add("oncomplete", "SetSpriteName");
        ht.Add("oncompletetarget", gameObject);
        ht.Add("oncompleteparams", new Dictionary<string, object> { { "sprite", sprite.GetComponent<UISprite>() }, { "spriteName", spriteNameDown }});
        
        iTween.MoveTo(sprite.gameObject, ht);
    }
    
    /// <summary>
    /// iTween calls this by name on this GameObject when the move completes. The dictionary must
    /// hold "sprite" and "spriteName" keys.
    /// </summary>
    private void SetSpriteName(Dictionary<string, object> args)
    {
        UISprite uiSprite = (UISprite)args["sprite"];
        uiSprite.spriteName = (string)args["spriteName"];
        uiSprite.MakePixelPerfect();
        _tweening = false;
    }

    private IEnumerator SetDepth(UISprite sprite, int depth, float delay)
    {
        yield return new WaitForSeconds(delay);
        sprite.depth = depth;
    }
    
    /// <summary>
    /// Does not hide the picker directly. It waits for the character-change reply, and each call
    /// adds one more handler.
    /// </summary>
    public void OnClose()
    {
        Singleton<ExternalCommunicator>.Instance.userService.OnChangeCharacter += OnChangeCharacter;
    }
    
    /// <summary>
    /// Hides the picker whatever data the reply carries.
    /// </summary>
    private void OnChangeCharacter(int _callId, JSONObject data)
    {
        Debug.Log("GENDER SET");
        
        Hide();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        
        SelectGender("male", 0f);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
