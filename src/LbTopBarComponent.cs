using UnityEngine;

/// <summary>
/// Leaderboard Top Bar Component
/// This object handles if what custom leaderboard the player is in changes the top bar.
/// For example, if the user goes from a standard Chip equivalent custom leaderboard to a Big Win equivalent custom leaderboard.
/// </summary>
public class LbTopBarComponent : MonoBehaviour
{
	public GameObject ContainerNormal;
	public GameObject ContainerBigWin;

	public LbTopBarNormal TopBarNormal;
	public LbTopBarBigWin TopBarBigWin;

	private LbTypeData mTypeData;
	private UISprite headerBg;
	private UISprite stripes;

	private void Awake()
	{
		headerBg = GetComponent<UISprite>();
		// Requires a child named exactly "Sprite - Stripes"; otherwise Awake throws.
		stripes  = transform.FindChild("Sprite - Stripes").GetComponent<UISprite>();
	}

	public void InitTopBar(LbTypeData _typeData)
	{
		// Save
		mTypeData = _typeData;

		// Update header UI
		headerBg.color = mTypeData.color;

		// Handle Stripes
		NGUITools.SetActive(stripes.gameObject, false); // Start false then only toggle on for special event instances
		if(mTypeData.isSpecialEvent)
		{
			stripes.color = mTypeData.stripeColor;
			NGUITools.SetActive(stripes.gameObject, true);
		}

		// Show special event stripes
		if(mTypeData.isSpecialEvent)
			NGUITools.SetActive(stripes.gameObject, true);

		// Setup the top bar UI type to display
		if(mTypeData.bigWinList.Count > 0)
		{
			// Special UI for the big wins
			if(NGUITools.GetActive(ContainerNormal))
				NGUITools.SetActive(ContainerNormal, false);

			if(!NGUITools.GetActive(ContainerBigWin))
				NGUITools.SetActive(ContainerBigWin, true);

			TopBarBigWin.InitBar(mTypeData);
		}
		else
		{
			// Standard top bar UI for chips
			if(NGUITools.GetActive(ContainerBigWin))
				NGUITools.SetActive(ContainerBigWin, false);

			if(!NGUITools.GetActive(ContainerNormal))
				NGUITools.SetActive(ContainerNormal, true);

			TopBarNormal.InitBar(mTypeData);
		}
	}
}
