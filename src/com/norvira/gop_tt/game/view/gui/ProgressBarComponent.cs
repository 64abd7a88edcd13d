/*
 * Stretchable progress bar whose public fields (labelText, barwidth, barheight, progress) are
 * polled in Update and pushed through setters, so changing one takes effect on the next frame.
 * Width changes resize the overlay, underlay and fill sprites and any box collider, then reapply
 * progress. The fill is shown by widening the clip region of a UIPanel, with iTween driving
 * UpdateProgress between clip widths.
 */
using System.Collections;
using UnityEngine;

namespace com.norvira.gop_tt.game.view.gui
{
    public class ProgressBarComponent: MonoBehaviour
    {
        public enum ALIGN
        {
            LEFT,
            CENTER
        };

        public UISprite overlay;
        public UISprite progressbar;
        public UISprite underlay;
        public UILabel label;

        public UIPanel clip;

        public ALIGN alignment = ALIGN.CENTER;

        public int barwidth;

        public string labelText = "";

        public int barheight = 128;

        public float progress = 0.0f;
        private float mProgress = 0.0f;
        private string mText = "";

        /// <summary>
        /// Start sizes the bar from mWidth and mHeight, and the setters copy those into barwidth
        /// and barheight, so these are the values that set the initial size.
        /// </summary>
        public int mWidth = 480;
        public int mHeight = 128;

        /// <summary>
        /// Smallest width and height accepted; smaller requests are raised to this value.
        /// </summary>
        private int safeZone = 128;

        public string text
        {
            get
            {
                return mText;
            }
            set
            {
                SetText(value);
            }
        }

        public int width
        {
            get
            {
                return mWidth;
            }
            set
            {
                SetWidth(value);
            }
        }

        public int height
        {
            get
            {
                return mHeight;
            }
            set
            {
                SetHeight(value);
            }
        }

        // Use this for initialization
        private void Start()
        {
            SetWidth(width);
            SetHeight(height);

            SetProgress(0.0f);
        }

        // Update is called once per frame
        private void Update()
        {
            if (labelText != text)
            {
                text = labelText;
            }

            if (barwidth != mWidth)
            {
                SetWidth(barwidth);
            }

            if (barheight != mHeight)
            {
                SetHeight(barheight);
            }

            // Because SetProgress writes the clamped value back into progress, an out-of-range
            // entry such as 1.5 becomes 1 and stops retriggering here.
            if (progress != mProgress)
            {
                SetProgress(progress);
            }
        }

        private void SetProgress(float percent)
        {
            // Clip width is twice mWidth times the fraction: width 480 at 0.5 gives 480. This
            // first assignment uses the unclamped fraction, and the tween below runs from it to
            // the clamped width.
            clip.baseClipRegion = new Vector4(0, 0, mWidth * percent * 2, height);
            if (percent > 1.0f)
            {
                percent = 1.0f;
            }

            // Zero is raised to 0.001; at width 480 that is a clip width of 0.96, which
            // UpdateProgress floors to 0.
            if (percent < 0.001f)
            {
                percent = 0.001f;
            }

            Hashtable args = new Hashtable();
            args.Add("name", "progress bar tween");
            args.Add("from", clip.baseClipRegion.z);
            args.Add("to", mWidth * percent * 2);
            args.Add("OnUpdate", "UpdateProgress");
            args.Add("speed", 3000f);
            iTween.ValueTo(gameObject, args);

            mProgress = percent;
            progress = percent;
        }

        private void UpdateProgress(float val)
        {
            // Flooring keeps the clip width on whole units.
            clip.baseClipRegion = new Vector4(0, 0, Mathf.Floor(val), height);
        }

        private void SetText(string newString)
        {
            // With no label nothing is stored, so labelText keeps differing from text.
            if (label == null)
            {
                return;
            }

            labelText = newString;
            label.text = newString;
        }

        private void SetWidth(int newWidth)
        {
            // Going through the width property calls SetWidth again with the minimum. Example:
            // barwidth 100 ends as 128.
            if (newWidth < safeZone)
            {
                width = safeZone;
                return;
            }

            overlay.width = newWidth;
            underlay.width = newWidth;
            progressbar.width = newWidth;

            if (GetComponent<Collider>() != null)
            {
                BoxCollider box = GetComponent<Collider>() as BoxCollider;
                box.size = new Vector3(newWidth, box.size.y, box.size.z);
            }

            mWidth = newWidth;
            barwidth = newWidth;

            // Reapplies the stored fraction so the clip scales to the new width.
            SetProgress(mProgress);
        }

        private void SetHeight(int newHeight)
        {
            if (newHeight < safeZone)
            {
                height = safeZone;
                return;
            }

            overlay.height = newHeight;
            underlay.height = newHeight;
            progressbar.height = newHeight;

            if (GetComponent<Collider>() != null)
            {
                BoxCollider box = GetComponent<Collider>() as BoxCollider;
                // The collider is made 1.5 times the bar height, so 128 gives 192.
                box.size = new Vector3(box.size.x, newHeight * 1.5f, box.size.z);
            }

            mHeight = newHeight;
            barheight = newHeight;
        }
    }
}
