/*
 * Animates the Spin and Play wheel and its prize reveal. Awake records the wheel widget's anchors
 * and parks its top anchor at 1800. Init fills the grid with prize entries, snaps the wheel to its
 * recorded top, slides the grid, then sends the wheel back to 1800 while the prize label eases in.
 * ShowWinnerPrize scatters particles over a box that Start measures from three marker transforms,
 * puts the winning entry on the last strip item and drops the wheel back in with a pulse. Every
 * tween is tagged with the root object's instance id.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class SpinningWheel : MonoBehaviour
{
    public GameObject spinningWheel;
    public GameObject prizeDisplay;
    public UILabel txtPrizeDisplay;
    public UIGrid prizeGrid;
    public GameObject particles;

    public Transform TopLeftPoint;
    public Transform TopRightPoint;
    public Transform BottomPoint;

    /// <summary>
    /// Corners of the particle box. Min is the top-left marker; max takes x from the top-right
    /// marker and y from the bottom marker.
    /// </summary>
    Vector3 mMinPos;
    Vector3 mMaxPos;

    private UIWidget mWheelWidget;
    /// <summary>
    /// Packs the left, top and right anchor offsets into x, y and z. Only y is read back, as the
    /// wheel's shown top offset.
    /// </summary>
    private Vector3 mWheelStartPos;

    private int TweenToY = 630;
    private int positionDefaultY = 71;

    void Awake()
    {
        mWheelWidget = spinningWheel.GetComponent<UIWidget>();
        mWheelStartPos = new Vector3(mWheelWidget.leftAnchor.absolute, mWheelWidget.topAnchor.absolute, mWheelWidget.rightAnchor.absolute);

        // 1800 is the parked top offset, and both sequences tween between it and the recorded y.
        mWheelWidget.topAnchor.absolute = 1800;
        NGUITools.SetActive(spinningWheel, true);
    }

    void Start()
    {
        mMinPos = new Vector3(TopLeftPoint.position.x, TopLeftPoint.position.y, 0);
        mMaxPos = new Vector3(TopRightPoint.position.x, BottomPoint.position.y, 0);
    }
   
    public void ShowWinnerPrize(SpinAndPlaySpinData data, float _uiScale)
    {
        List<SpinAndPlayParticle> particleList = particles.GetComponent<SpinAndPlayParticles>().ParticleList;

        float minX = mMinPos.x;
        float maxX = mMaxPos.x;
        float minY = mMinPos.y;
        float maxY = mMaxPos.y;

        int particlesInRow = 6;

        // Cell size of a six-per-row layout. A box 600 wide gives rangeX 100, and each particle
        // lands at random in the first half of its cell, x between minX and minX+50.
        float rangeX = Mathf.Abs((mMaxPos.x - mMinPos.x) / particlesInRow);
        float rangeY = Mathf.Abs((mMaxPos.y - mMinPos.y) / particlesInRow);

        for(int i = 0; i < particleList.Count; i++)
        {
            SpinAndPlayParticle particle = particleList[i];
            {
                maxX = minX + rangeX / 2;
                maxY = minY + rangeY / 2;
                // The third value passed is the box's lower y divided by the UI scale.
                particle.Init(UnityEngine.Random.Range(minX, maxX), UnityEngine.Random.Range(minY, maxY), mMaxPos.y / _uiScale);
                minX += rangeX;
                // Starts a new row by moving x back to the left edge and y on by one cell.
                if(i!=0 && i % particlesInRow == 0)
                {
                    minX = mMinPos.x;
                    minY += rangeY;
                }
            }
        }

        // Places the winning entry before the wheel comes back into view.
        ResetPrizeTo(data);      

        Sequence seq = new Sequence();
        // Brings the wheel from 1800 back to the recorded top over 1.2 s, waits 1 s, then pulses
        // it to 1.1 scale and back twice.
        seq.Append(HOTween.To(mWheelWidget.topAnchor, 1.2f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("absolute", (int)mWheelStartPos.y)));
        seq.AppendInterval(1);
        seq.Append(HOTween.To(spinningWheel.transform, 0.2f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("localScale", new Vector3(1.1f, 1.1f, 1.1f))));
        seq.Append(HOTween.To(spinningWheel.transform, 0.2f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("localScale", new Vector3(1f, 1f, 1f))));
        seq.Append(HOTween.To(spinningWheel.transform, 0.2f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("localScale", new Vector3(1.1f, 1.1f, 1.1f))));
        seq.Append(HOTween.To(spinningWheel.transform, 0.2f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("localScale", new Vector3(1f, 1f, 1f))));
        seq.Play();
        Singleton<com.norvira.utility.SoundEngine>.Instance.PlayAudioFromResource("winner");
    }

    private void ResetPrizeTo(SpinAndPlaySpinData data)
    {
        // Reads the strip that SpinAndPlayWheel built on the same wheel object.
        List<SpinningWheelPrize> prizeList = spinningWheel.GetComponent<SpinAndPlayWheel>().PrizeList;
        int randomList = 0;
        // Only the first entry equal to data.prize is used. With no match the strip is untouched,
        // but the grid still resets.
        for (int i = 0; i < data.prizes.Count; i++)
        {
            if (data.prizes[i].prize == data.prize)
            {
                randomList = i;

                // The winner goes on the last strip item, and its position in data.prizes becomes
                // the icon and colour index.
                SpinningWheelPrize prize = prizeList[prizeList.Count - 1];

                prize.Init(randomList, data.prizes[i].multi, data.prizes[i].prize);
                break;
            }
        }

        // Moves the grid back to its origin, clearing any offset left by Init's slide.
        prizeGrid.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Shows only the prize label, with no wheel, sound or tween.
    /// </summary>
    public void InitDisplayOnly(long prize)
    {
        txtPrizeDisplay.text = Singleton<LocalizationController>.Instance.Localize(txtPrizeDisplay, "spinandplay_prizedisplay", new List<string>() { UITools.ShortFormatNumber(prize, 1000) });
        NGUITools.SetActive(prizeDisplay, true);
    }

    public void Init(SpinAndPlaySpinData data)
    {

        txtPrizeDisplay.text = Singleton<LocalizationController>.Instance.Localize(txtPrizeDisplay, "spinandplay_prizedisplay", new List<string>() { UITools.ShortFormatNumber((long)data.prize, 1000) });
        NGUITools.SetActive(prizeDisplay, true);

        SpinningWheelPrize[] prizes = prizeGrid.GetComponentsInChildren<SpinningWheelPrize>();

        for (int i = 0; i < prizes.Length; i++)
        {
            SpinningWheelPrize prize = prizes[i];
            // Each entry gets a random row of data.prizes. Item 0 is then set to the first row
            // matching data.prize, and it keeps its random row if none matches.
            int randomList = UnityEngine.Random.Range(0, data.prizes.Count);

            if (i == 0)
            {
                for (int j = 0; j < data.prizes.Count; j++)
                {
                    if (data.prizes[j].prize == data.prize)
                    {
                        randomList = j;
                        break;
                    }
                }
            }

            SpinPrizeData randomizedPrize = data.prizes[randomList];
            prize.Init(randomList, randomizedPrize.multi, randomizedPrize.prize);
        }

        Singleton<com.norvira.utility.SoundEngine>.Instance.PlayAudioFromResource("spinning_wheel");

        // The wheel jumps to its recorded top before the slide, with no tween.
        mWheelWidget.topAnchor.absolute = (int)mWheelStartPos.y;

        Sequence seq = new Sequence();
        // Slides the grid down 3740 over 4 s, the same as 22 items at 170 spacing. StopMusic runs
        // when the slide ends.
        seq.Append(HOTween.To(prizeGrid.transform, 4, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("localPosition", new Vector3(prizeGrid.transform.localPosition.x, prizeGrid.transform.localPosition.y - 3740, 0)).OnComplete(StopMusic)));
        seq.Append(HOTween.To(spinningWheel.transform, 0.2f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("localScale", new Vector3(1.1f, 1.1f, 1.1f))));
        seq.Append(HOTween.To(spinningWheel.transform, 0.2f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("localScale", new Vector3(1f, 1f, 1f))));
        seq.Append(HOTween.To(spinningWheel.transform, 0.2f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("localScale", new Vector3(1.1f, 1.1f, 1.1f))));
        seq.Append(HOTween.To(spinningWheel.transform, 0.2f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("localScale", new Vector3(1, 1, 1))));

        seq.AppendInterval(1);

        // Captured while the sequence is built, before it plays, so y is the value set just above.
        mWheelStartPos = new Vector3(mWheelWidget.leftAnchor.absolute, mWheelWidget.topAnchor.absolute, mWheelWidget.rightAnchor.absolute);
        // After the pulses and a 1 s wait, the wheel returns to 1800 in 0.3 s.
        seq.Append(HOTween.To(mWheelWidget.topAnchor, 0.3f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("absolute", (int)1800)));

        UIWidget prizewidget = prizeDisplay.GetComponent<UIWidget>();

        // From animates the prize label's bottom anchor from 100 to its current value.
        seq.Append(HOTween.From(prizewidget.bottomAnchor, 0.2f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("absolute", (int)100)));
        seq.Play();

    }

    /// <summary>
    /// Runs when the grid slide completes. It plays the currency sound and sets the spinning loop's
    /// volume to 0.
    /// </summary>
    public void StopMusic()
    {
        Singleton<com.norvira.utility.SoundEngine>.Instance.PlayAudioFromResource("currency_effect");
        Singleton<com.norvira.utility.SoundEngine>.Instance.SetVolume("spinning_wheel", 0);
    }
}
