/*
 * SpinningWheelChip plays a flipbook: it steps a UISprite through the atlas sprites whose names
 * start with Prefix, sorted by name, at FPS frames per second. SpinningWheelChips switches groups
 * of these on and off together by setting their FPS. It also starts the chip particle bursts,
 * staggered in time.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
public class SpinningWheelChip : MonoBehaviour
{
    /// <summary>
    /// A value of 0 or less halts stepping, because Update advances only while FPS is above 0.
    /// </summary>
    public int FPS = 30;
    public string Prefix = "";
    public bool Loop = true;
    public bool Snap = true;
    public int StartIndex = 0;
    protected bool mActive = true;
    protected List<string> mSpriteNames = new List<string>();
    protected UISprite mSprite;
    protected float mDelta = 0f;
    protected int mIndex = 0;

    public bool isPlaying { get { return mActive; } }

    protected virtual void Start()
    {
        RebuildSpriteList();
    }

    protected virtual void Update()
    {
        if (mActive && mSpriteNames.Count > 1 && Application.isPlaying && FPS > 0)
        {
            // Real time is added up, and one frame is stepped each time the total passes 1/FPS, so
            // at FPS 30 a frame advances about every 0.033 s, with the leftover carried over.
            mDelta += RealTime.deltaTime;
            float rate = 1f / FPS;

            if (rate < mDelta)
            {
                mDelta = (rate > 0f) ? mDelta - rate : 0f;

                if (++mIndex >= mSpriteNames.Count)
                {
                    mIndex = 0;
                    // At the end the index wraps to 0; without Loop the chip stops there and does
                    // not show frame 0.
                    mActive = Loop;
                }

                if (mActive)
                {
                    mSprite.spriteName = mSpriteNames[mIndex];
                    if (Snap) mSprite.MakePixelPerfect();
                }
            }
        }
    }

    /// <summary>
    /// An empty Prefix takes every sprite in the atlas; with no sprite or no atlas the list stays
    /// empty and nothing animates.
    /// </summary>
    public void RebuildSpriteList()
    {
        if (mSprite == null)
            mSprite = GetComponent<UISprite>();

        mSpriteNames.Clear();

        if (mSprite != null && mSprite.atlas != null)
        {
            List<UISpriteData> sprites = mSprite.atlas.spriteList;

            for (int i = 0, imax = sprites.Count; i < imax; ++i)
            {
                UISpriteData sprite = sprites[i];
                if (string.IsNullOrEmpty(Prefix) || sprite.name.StartsWith(Prefix))
                {
                    mSpriteNames.Add(sprite.name);
                }
            }

            mSpriteNames.Sort();
        }

        mIndex = StartIndex;
    }

    public void Play()
    {
        mActive = true;
    }

    public void Pause()
    {
        mActive = false;
    }

    /// <summary>
    /// Shows frame 0 at once, then sets the index to StartIndex, so playback resumes after
    /// StartIndex.
    /// </summary>
    public void ResetToBeginning()
    {
        mActive = true;
        mIndex = 0;

        if (mSprite != null && mSpriteNames.Count > 0)
        {
            mSprite.spriteName = mSpriteNames[mIndex];
            if (Snap) mSprite.MakePixelPerfect();
        }

        mIndex = StartIndex;
    }
}

public class SpinningWheelChips : MonoBehaviour
{
    public List<SpinningWheelChip> LeftChips;
    public List<SpinningWheelChipsParticles> LeftChipsParticles;
    public List<SpinningWheelChip> RightChips;
    public List<SpinningWheelChipsParticles> RightChipsParticles;

    public void Play(int _fps)
    {
        for (int n = 0; n < LeftChips.Count; n++)
        {
            LeftChips[n].FPS = _fps;
        }

        for (int n = RightChips.Count - 1; n >= 0; n--)
        {
            RightChips[n].FPS = _fps;
        }
    }

    public void Stop()
    {
        for (int n = 0; n < LeftChips.Count; n++)
        {
            LeftChips[n].FPS = 0;
        }

        for (int n = RightChips.Count - 1; n >= 0; n--)
        {
            RightChips[n].FPS = 0;
        }
    }

    /// <summary>
    /// Setting FPS to 0 holds each chip on its first frame until Play sets a rate again.
    /// </summary>
    public void Reset()
    {
        for (int n = 0; n < LeftChips.Count; n++)
        {
            LeftChips[n].FPS = 0;
            LeftChips[n].ResetToBeginning();
            NGUITools.SetActive(LeftChips[n].gameObject, true);
        }

        for (int n = RightChips.Count - 1; n >= 0; n--)
        {
            RightChips[n].FPS = 0;
            RightChips[n].ResetToBeginning();
            NGUITools.SetActive(RightChips[n].gameObject, true);
        }

        for (int n = 0; n < LeftChipsParticles.Count; n++)
        {
            LeftChipsParticles[n].Reset();
        }

        for (int n = 0; n < RightChipsParticles.Count; n++)
        {
            RightChipsParticles[n].Reset();
        }
    }

    /// <summary>
    /// Hides the chips, then sets off the particles with a 0.15 s stagger (0, 0.15, 0.3 s and so
    /// on); left ones get direction −1, and right ones get 1 in reverse order, so the last right
    /// entry goes first.
    /// </summary>
    public void ExplodeChips()
    {
        for (int n = 0; n < LeftChips.Count; n++)
        {
            NGUITools.SetActive(LeftChips[n].gameObject, false);
        }

        for (int n = RightChips.Count - 1; n >= 0; n--)
        {
            NGUITools.SetActive(RightChips[n].gameObject, false);
        }

        float delay = 0;

        for (int n = 0; n < LeftChipsParticles.Count; n++)
        {
            LeftChipsParticles[n].ExplodeChips(-1, delay);
            delay += 0.15f;
        }

        delay = 0;

        for (int n = RightChipsParticles.Count - 1; n >= 0; n--)
        {
            RightChipsParticles[n].ExplodeChips(1, delay);
            delay += 0.15f;
        }
    }
}
