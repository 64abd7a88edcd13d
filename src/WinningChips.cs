/*
 * ChipsComponent shows the chip stack sprite named "int_betting_stack_" plus an index, and
 * WinningPlayer and ChipStack hold per-player winnings and stack state.
 */
using UnityEngine;

public class ChipsComponent : MonoBehaviour {

	//chipstack stuff

	public SpriteRenderer sprite;
	public Transform label;

	public Sprite[] chipSprites;

	public void ShowChips (int _index){
		sprite.sprite = GetSprite ("int_betting_stack_" + _index);
	}

	private Sprite GetSprite (string _name) {
		// The search is linear by sprite name. A miss logs and returns null, which clears the
		// renderer.
		for(int i = 0; i < chipSprites.Length; i++){
			if(chipSprites[i].name == _name){
				return chipSprites[i];
			}
		}
		Debug.LogError("GetSprite: Chipstack with name: " + _name + " not found!");
		return null;
	}
}
	
public class WinningPlayer{
	public int index;
	public long amount;
	public string handType;
	public long betted;
}

public class ChipStack {
	public int chipsId;

	public int playerIndex;
	public bool isUsed;
	public long amount;

	//for move animation
	public Vector3 originPos;
	public Quaternion originRot;

	public Transform chips;
	public ChipsComponent component;
}
