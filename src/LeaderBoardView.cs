/*
 * Popup that shows a big-win event's leaderboard table or its info section. CustomStart unpacks an
 * object array into Init, which picks a section and calls ActivateSection. ActivateSection either
 * replays a cached response through OnLeaderBoardReceived or requests ten entries from the big-win
 * service and starts the loading indicator. OnLeaderBoardReceived is also subscribed to the
 * service in Awake and fills the header, the prize-rank text and the rows according to the current
 * section. Button and timer callbacks wired in Awake switch sections, start play, or lock the
 * buttons once the event timer reaches zero.
 */
using UnityEngine;
using com.norvira.gop_tt.communications.api;

public class LeaderBoardView : PopupBase
{
    public LeaderBoardButtonComponent buttonComp;    
    public LeaderBoardTableComponent tableComp;
	public LeaderBoardInfoComponent infoComp;
	public LeaderBoardHeaderComponent headerComp;

	public UILabel updateInfo;
	public UILabel rankedSpots;
    
    private string _section;
    private bool _locked;
    private bool _onlyInfo;

    private int _currentBigWinId;
    /// <summary>
    /// Together with the next two fields this forms a response cache. It is written only while the
    /// table section is shown.
    /// </summary>
    private int _lastBigWinIdReceived;
    private float _lastTimeBigWinInfoReceived;
    private JSONObject _lastBigWinJson;

    private LoadingIndicator mLoadingIndicator;

    void Awake()
    {
        mLoadingIndicator = GetComponent<LoadingIndicator>();
        Singleton<ExternalCommunicator>.Instance.bigWinService.OnLeaderBoardReceived += OnLeaderBoardReceived;
        buttonComp.OnPressedInfo = OnPressedInfo;
        buttonComp.OnPressedLeaderBoard = OnPressedLeaderBoard;
        buttonComp.OnPressedPlay = OnPressedPlay;
		headerComp.OnTimerIsZero = OnTimeIsZero;
        updateInfo.text = Localization.Get("bigwinlb_updateinfo");
    }

    /// <summary>
    /// Clears the cache so that the next ActivateSection sends a fresh request.
    /// </summary>
    public override void TriggeredAction(object _object = null)
    {
        _lastTimeBigWinInfoReceived = 0f;
        _lastBigWinJson = null;
    }

    public override void CustomStart(object _object = null)
    {
        // Expects [0] event id as int, then lockedByLevel, lockedByTime, inPoker and onlyInfo as
        // bools. Any other shape throws on the cast or the index.
        var data = (object[])_object;
        Init((int)data[0], (bool)data[1], (bool)data[2], (bool)data[3], (bool)data[4]);
    }

    private void Init(int bigWinId, bool lockedByLevel, bool lockedByTime, bool inPoker, bool onlyInfo)
    {
        _currentBigWinId = bigWinId;

        tableComp.SetAllRowsInactive();
        NGUITools.SetActive(updateInfo.gameObject, inPoker);
        // Info is chosen only when onlyInfo is set outside poker. For example, onlyInfo true with
        // inPoker true still shows the table. Either lock flag is enough to lock.
        if (onlyInfo && !inPoker)
        {
            ActivateSection("info", lockedByLevel || lockedByTime, onlyInfo);

        }else
        {
            ActivateSection("table", lockedByLevel || lockedByTime, onlyInfo);
        }
    }

    /// <summary>
    /// Always returns -1. When the cache is replayed, FinishLoading is therefore called with -1.
    /// </summary>
    public int OnLeaderBoardReceived(int _callId, JSONObject jsonObject)
    {
    	mLoadingIndicator.FinishLoading(_callId);
    	
        if (jsonObject != null && jsonObject.HasField("leaderboard"))
        {
            var leaderBoardObject = jsonObject["leaderboard"];

            // The cached id is the current one at the moment of arrival, not an id read from the
            // response.
            if (_section == "table")
            {
                _lastBigWinIdReceived = _currentBigWinId;
                _lastTimeBigWinInfoReceived = Time.time;
                _lastBigWinJson = jsonObject;

                if(leaderBoardObject.HasField("totalPlayersRewarded"))
                {
                    // For example, totalPlayersRewarded 25 gives the localized text followed by ":
                    // 1 - 25".
                    rankedSpots.text = Localization.Get("bigwinlb_rankwithprize") + ": 1 - " + leaderBoardObject["totalPlayersRewarded"].n;
                }else
                {
                    rankedSpots.text = string.Empty;
                }

                buttonComp.gameObject.SetActive(true);
                headerComp.gameObject.SetActive(true);
                headerComp.UpdateData(_currentBigWinId, (int)leaderBoardObject["totalChips"].n);
                
                tableComp.gameObject.SetActive(true);
                var leaderBoardArray = leaderBoardObject["entries"].list;
                // Rows are reset again so that a shorter list leaves no rows from earlier data.
                // The slot number is i+1, while the shown place comes from "position".
                tableComp.SetAllRowsInactive();

                for (var i = 0; i < leaderBoardArray.Count; i++)
                {
                    var currentUser = leaderBoardArray[i];
                    tableComp.SetRowData(i+1, (int) currentUser["position"].n, currentUser["username"].str, (int) currentUser["score"].n, (int) currentUser["chipReward"].n, (int) currentUser["goldReward"].n, (int) currentUser["userId"].n);
                }

            }
            
            // Fills only the header and buttons, since the info section has no table.
            if (_section == "info")
            {
            	headerComp.gameObject.SetActive(true);
				headerComp.UpdateData(_currentBigWinId, (int)leaderBoardObject["totalChips"].n);
				buttonComp.gameObject.SetActive(true);
            }
        }else
        {
            Debug.LogError("No leaderboard data received!!!");
        }

        return -1;

    }

    public void ActivateSection(string section, bool locked, bool onlyInfo)
    {
        _section = section;
        _locked = locked;
        _onlyInfo = onlyInfo;

        if (section == "table")
        {
            infoComp.gameObject.SetActive(false);
            tableComp.gameObject.SetActive(true);
            buttonComp.gameObject.SetActive(true);
        }else
        {            
            infoComp.gameObject.SetActive(true);
            tableComp.gameObject.SetActive(false);
            buttonComp.gameObject.SetActive(true);
        }
        
        var callid = -1;
        // A cache hit needs the same id, a stored response and an age under 30 seconds. For
        // example, a response received at 100 s is replayed at 125 s, but at 131 s a new request
        // is made.
        if (_currentBigWinId == _lastBigWinIdReceived && _lastBigWinJson != null && Time.time - _lastTimeBigWinInfoReceived < 30f)
        {
            callid = OnLeaderBoardReceived(-1, _lastBigWinJson);
        }else
        {
            callid = (Singleton<ExternalCommunicator>.Instance.bigWinService.GetLeaderBoard(_currentBigWinId, 10));
        	mLoadingIndicator.StartLoading(callid);
        }
        
        // On a cache hit the data has already been applied synchronously before the buttons
        // update.
        buttonComp.UpdateButtons(_section, _locked, onlyInfo);
    }

    public void ClosePressed()
    {
        Hide();
    }

    private void Hide()
    {
        Close(true, false);
    }

	private void OnPressedInfo()
    {
    	_section = "info";
    	ActivateSection(_section, _locked, _onlyInfo);
    }
    
    private void OnPressedLeaderBoard()
    {
    	_section = "table";
    	ActivateSection(_section, _locked, _onlyInfo);
    }
    
    private void OnPressedPlay()
    {
    	Singleton<BigWinEventController>.Instance.PlayBigWinTournament(_currentBigWinId);
    	Hide();
    }
    
    /// <summary>
    /// Keeps the section but marks the view locked, so UpdateButtons hides both buttons unless the
    /// view is in info-only mode.
    /// </summary>
    private void OnTimeIsZero()
    {
    	_locked = true;
    	buttonComp.UpdateButtons(_section, _locked, _onlyInfo);
    }

	
    void OnDestroy()
    {
        // Unsubscribes only when the communicator singleton exists at teardown.
        if (Singleton<ExternalCommunicator>.HasInstance())
        {
            Singleton<ExternalCommunicator>.Instance.bigWinService.OnLeaderBoardReceived -= OnLeaderBoardReceived;
        }
    }
    

}
