/*
 * Scrolls a ring of blur sprites vertically and wraps them into an endless strip. Move shifts
 * every sprite by speed times 140 and records the direction. Update then moves the leading sprite
 * to the far end once it passes a threshold. mTopIndex and mBottomIndex track which sprites are
 * currently at each end.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpinningWheelBlur : MonoBehaviour
{
    public List<UISprite> BlurSprites = new List<UISprite>();

    /// <summary>
    /// Sprites are recycled past ±1200 units and placed one 1080-unit cell beyond the opposite end.
    /// </summary>
    private float mTopThreshold = 400f * 3f;
    private float mCellHeight = 360 * 3f;

    private Vector3 mCurrentPos = new Vector3();
    private int mTopIndex = 0;
    private int mBottomIndex = 0;
    private int mDirection = 0;

    void Awake()
    {
        mTopIndex = 0;
        mBottomIndex = BlurSprites.Count - 1;
    }

    public void SetColor(Color _color)
    {
        for (int n = 0; n < BlurSprites.Count; n++)
        {
            BlurSprites[n].color = _color;
        }
    }

    public void Move(float _speed)
    {
        for (int n = 0; n < BlurSprites.Count; n++)
        {
            mCurrentPos = BlurSprites[n].transform.localPosition;
            mCurrentPos.y += (_speed * 140);
            BlurSprites[n].transform.localPosition = mCurrentPos;
        }

        if (_speed > 0)
        {
            mDirection = 1;
        }

        if (_speed < 0)
        {
            mDirection = -1;
        }
    }

    void Update()
    {
        handleMovementLimits(mDirection);
    }

    /// <summary>
    /// Moves at most one sprite per frame and keeps the x and z of the last sprite moved in Move.
    /// With three sprites moving up, when sprite 0 passes 1200 it goes 1080 below sprite 2 (index
    /// −1 wraps to 2); then bottom becomes 0 and top becomes 1. The list must not be empty once a
    /// direction is set.
    /// </summary>
    private void handleMovementLimits(float _speed)
    {
        if (mDirection == 1)
        {
            Vector3 pos = BlurSprites[mTopIndex].transform.localPosition;

            if (pos.y > mTopThreshold)
            {
                mBottomIndex = mTopIndex;
                int index = (mTopIndex - 1 >= 0) ? (mTopIndex - 1) : BlurSprites.Count - 1;
                mCurrentPos.y = BlurSprites[index].transform.localPosition.y - mCellHeight;
                BlurSprites[mTopIndex].transform.localPosition = mCurrentPos;
                mTopIndex = (mTopIndex != BlurSprites.Count - 1) ? mTopIndex + 1 : 0;
            }
        }


        if (mDirection == -1)
        {
            Vector3 pos = BlurSprites[mBottomIndex].transform.localPosition;

            if (pos.y < -mTopThreshold)
            {
                mTopIndex = mBottomIndex;
                int index = (mBottomIndex != BlurSprites.Count - 1) ? mBottomIndex + 1 : 0;
                mCurrentPos.y = BlurSprites[index].transform.localPosition.y + mCellHeight;
                BlurSprites[mTopIndex].transform.localPosition = mCurrentPos;
                mBottomIndex = (mBottomIndex != 0) ? mBottomIndex - 1 : BlurSprites.Count - 1;
            }
        }
    }
}
