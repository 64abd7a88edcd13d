/*
 * Fills the UITextList on the same GameObject with a fixed set of coloured chat lines once, when
 * the object starts. Each line is wrapped in an NGUI-style hex colour tag and closed with [-].
 * Your own lines are white, other players use the hex values from the seat colour table, and table
 * notices are red.
 */
using UnityEngine;

public class DummieChatFill : MonoBehaviour {
	
	/// <summary>
	/// Hex RGB colours without a leading '#', one per seat; seat n sits at index n-1, so seat 1 is
	/// element 0.
	/// </summary>
	public string[] seatcolors = new string[]{
									"94ceff",	// 1
									"ad9fff",	// 2
									"ffb2fc",	// 3
									"ffb7b2",	// 4
									"ffe673",	// 5
									"ccff84",	// 6
									"7effd9",	// 7
									"bbbbbb"	// 8
								};
	
	void Start () {
		
		// Needs a UITextList on this same GameObject, or the Add calls below have nothing to add
		// to.
		UITextList tList = GetComponent<UITextList>();
		
		// Thirty-one identical lines go in first, so the conversation below follows them in the
		// list.
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		tList.Add("[ffffff]YOU:sure[-]");
		
		// Each player's colour here matches their seat entry, for example Walter uses ad9fff, seat
		// 2.
		tList.Add("[94ceff]FlashGordon:...SKILLS[-]");
		tList.Add("[94ceff]FlashGordon:Hi there, better?[-]");
		tList.Add("[94ceff]FlashGordon:Hi[-]");
		tList.Add("[ffffff]YOU: Hi what?[-]");
		tList.Add("[ffffff]YOU:Same here[-]");
		tList.Add("[ffffff]YOU:Let's focus[-]");
		tList.Add("[ffb2fc]Job123:Damn, bad card[-]");
		tList.Add("[ffe673]Pokerchamp:Yup[-]");
		tList.Add("[ccff84]Apollo:Owned biatches..[-]");
		tList.Add("[ad9fff]Walter:I suck yo..[-]");
		tList.Add("[7effd9]Bernard:Not now apollo[-]");
		tList.Add("[ffb7b2]Oscar:Are you happy now?[-]");
		
		// Notices use a separate red, ff3737, outside the seat table, and start with a dash.
		tList.Add("[ff3737]- FlashGordon won with a Straight[-]");
		tList.Add("[ff3737]- To many messages send, try again later[-]");
		tList.Add("[ff3737]- FlashGordon joined the table[-]");
	}
	/// <summary>
	/// Empty; all the lines are added once in Start.
	/// </summary>
	void Update () {
		
	}
}
