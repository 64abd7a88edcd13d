/*
 * Turns game events into social-network Open Graph posts by building a fresh string dictionary per
 * call and handing it, with an action name that starts with a colon, to
 * FacebookManager.CallOpenGraph. Each value is a URL made by joining baseUrl or baseImageUrl with
 * a fixed path and, where given, the caller's ids, except the chip amount, which is sent as plain
 * text. The class keeps no state besides the two base URL fields, which are read at call time, so
 * changing them affects only later posts.
 */
using System.Collections.Generic;

public class OGController : Singleton<OGController>
{
    public string baseUrl = "http://api.dev.game.example/";
    public string baseImageUrl = "http://www.game.example/no_https_files/images/"; 

    public void OGBustPlayer(int userId, int locationId)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        // Ids are appended with string concatenation, so userId 42 and locationId 7 give baseUrl +
        // "player/42" and baseUrl + "location/7".
        data["player"] = baseUrl + "player/" + userId;
        data["location"] = baseUrl + "location/" + locationId;
        data["image"] =  baseImageUrl + "OG_Bust_player.jpg";
        Singleton<FacebookManager>.Instance.CallOpenGraph(":bust", data);
    }

    public void OGAchievement(int achievementId, int levelId)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["image"] = baseImageUrl + "OG_unlocked_achievement.jpg";
        // Both ids become path segments in order: achievementId 3 at levelId 2 gives baseUrl +
        // "og/achievement/3/2".
        data["achievement"] = baseUrl + "og/achievement/" + achievementId + "/" + levelId;
        Singleton<FacebookManager>.Instance.CallOpenGraph(":achievement_claimed", data);
    }

    public void OGLevelup(int level)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["level"] = baseUrl + "og/level/" + level;
        data["image"] = baseImageUrl + "OG_leveled_up.jpg";
        Singleton<FacebookManager>.Instance.CallOpenGraph(":level_up", data);
    }

    public void OGBigstackBully()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["image"] = baseImageUrl + "OG_bigstack_bully.jpg";
        Singleton<FacebookManager>.Instance.CallOpenGraph(":bigstack_bully", data);
    }

    public void OGOnfire()
    {

        Dictionary<string, string> data = new Dictionary<string, string>();
        data["image"] =  baseImageUrl + "OG_on_fire.jpg";
        Singleton<FacebookManager>.Instance.CallOpenGraph(":onfire", data);
    }

    public void OGSendGift()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["image"] = baseImageUrl + "OG_send_gift.jpg";
        Singleton<FacebookManager>.Instance.CallOpenGraph(":sendgift", data);
    }

    public void OGBoughtHat()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["image"] = baseImageUrl + "OG_bought_item.jpg";
        // The key is sent exactly as spelled here, so any reader of this payload must use the same
        // spelling.
        data["catagory"] = baseUrl + "static/boughthat";
        Singleton<FacebookManager>.Instance.CallOpenGraph(":boughthat", data);
    }

    public void OGWonChips(int locationId, int amount)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["image"] = baseImageUrl + "OG_won_chips.jpg";
        data["location"] = baseUrl + "location/" + locationId;
        // The amount is the only value that is not a URL; 1500 becomes the text "1500", with no
        // grouping separators.
        data["chips"] = amount.ToString();
        Singleton<FacebookManager>.Instance.CallOpenGraph(":wonchips", data);
    }

    public void OGInvitePlayer(int saloonId)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["saloon"] =  baseUrl +"saloons/" + saloonId;
        Singleton<FacebookManager>.Instance.CallOpenGraph(":inviteplayer", data);
    }

    public void OGBigwinPrize(int eventId)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        // The event URL is stored under the "saloon" key and posted with the same ":wonchips"
        // action as OGWonChips; eventId 9 gives baseUrl + "event/9".
        data["saloon"] = baseUrl + "event/" + eventId;
        Singleton<FacebookManager>.Instance.CallOpenGraph(":wonchips", data);
    }

}
