using com.norvira.gop_tt.client.worldnav.view;
using UnityEngine;

/*-------------------------------
 * SelectableMapIcon
 * Attach this script as a custom event listener to buttons that don't have a UIButton
 * script attached.
 * -------------------------------
*/

namespace com.norvira.gop_tt.client.worldnav.view
{
    /// <summary>
    /// Icon that tweens its scale on hover, press and visibility changes, and raises Clicked,
    /// MouseOut or Released only for the one trigger set in the inspector.
    /// </summary>
    public class SelectableMapIcon : MonoBehaviour
    {
        private bool mStarted = false;
        private bool mHighlighted = false;

        /// <summary>
        /// Create a function pointer for the events
        /// 
        /// </summary>
        public delegate void SelectableMapIconEvent( SelectableMapIcon source );

        // Invoke this event on associated button's OnClick
        public event SelectableMapIconEvent Clicked;

        // Invoke this event on associated button's OnMouseOut
        public event SelectableMapIconEvent MouseOut;

        // Invoke this event on associated button's OnPress
        public event SelectableMapIconEvent Released;

        public enum Trigger {
            OnClick,
            OnMouseOver,
            OnMouseOut,
            OnPress,
            OnRelease,
            OnDoubleClick,
        }
    
        /// <summary>
        /// Event that fires the callbacks
        /// </summary>
        public Trigger trigger = Trigger.OnRelease;
    
        /// <summary>
        /// Scaling effect
        /// </summary>
        private Vector3 mOriginalScale;
        /// <summary>
        /// Hover and press scales multiply the scale captured in OnEnable, so an icon at 2 shows
        /// 2.2 hovered and 2.5 pressed.
        /// </summary>
        private Vector3 hoverScale = new Vector3(1.1f, 1.1f, 1.1f);
        private Vector3 pressedScale = new Vector3(1.25f, 1.25f, 1.25f);
        private float selectTweenScaleDuration = 0.2f;
        private float becomeVisibleTweenScaleDuration = 0.4f;
        private float becomeInisibleTweenScaleDuration = 0.2f;

        /// <summary>
        /// Static flag shared by every icon: once one icon is clicked, all OnClick calls are
        /// ignored until some icon becomes visible again.
        /// </summary>
        private static bool CLICKED = false;
    
        void OnEnable() {

            // Used for Scaling effect
            if (!mStarted)
                mOriginalScale = this.transform.localScale;
            // The icon starts at zero scale and grows back to the captured scale in
            // OnBecameVisible.
            this.transform.localScale = Vector3.zero;

            //  Need the renderer for ON Mouse over
            if (gameObject.GetComponent<SpriteRenderer>() == null)
                gameObject.AddComponent<SpriteRenderer>();

            if (this.gameObject.GetComponent<Collider>() == null) 
            {
                BoxCollider boxcollider = this.gameObject.AddComponent<BoxCollider>();
                // A 300-unit cube is added only when no collider exists; an existing collider
                // keeps its own size.
                boxcollider.size = Vector3.one * 300f;
            }
            
            mStarted = true;
            
            if (mStarted && mHighlighted)
                OnHover(UICamera.IsHighlighted(this.gameObject));
        }
    
        /// <summary>
        /// The same MouseOut event is raised for both the OnMouseOver and OnMouseOut triggers.
        /// </summary>
        void OnHover (bool isOver)
        {
            if (enabled)
            {      
                // Only send the events that were requested.
                if ((isOver && trigger == Trigger.OnMouseOver) ||
                    (!isOver && trigger == Trigger.OnMouseOut) )
                    MouseOut(this);
    
                mHighlighted = isOver;
            }
        }
        
        void OnPress (bool isPressed)
        {
            // Only the left mouse button (ID -1) and the first touch (ID 0) are handled.
            if (UICamera.currentTouchID != -1 && UICamera.currentTouchID != 0) { return;  } // Ignore multi-touch

            if (enabled)
            {
                // On release the icon goes back to the hover scale if the pointer is still over
                // it, otherwise to the original scale.
                TweenScale ts = TweenScale.Begin(this.gameObject, selectTweenScaleDuration, 
                    (!isPressed ? (!UICamera.IsHighlighted(this.gameObject) ? mOriginalScale : Vector3.Scale(mOriginalScale, hoverScale))
                                : Vector3.Scale(mOriginalScale, pressedScale)) );
                
                ts.method = UITweener.Method.EaseInOut;

                if ((isPressed && trigger == Trigger.OnPress) ||
                    (!isPressed && trigger == Trigger.OnRelease) )
                    Released(this);  
            }
        }
    
        public virtual void OnClick()
        {
            // Only the left mouse button (ID -1) and the first touch (ID 0) pass, as in OnPress.
            if (UICamera.currentTouchID != -1 && UICamera.currentTouchID != 0) { return; } // Only allow left click control
            if (SelectableMapIcon.CLICKED) { return; }

            if ( enabled && trigger == Trigger.OnClick )
            {
                SelectableMapIcon.CLICKED = true;
                Clicked(this);
            }

            // The click sound plays even when the click raised no event.
            Singleton<com.norvira.utility.SoundEngine>.Instance.PlayAudioFromResource("click", 1.0f, 0.0f);
        }

        void OnBecameVisible() {
            // Showing any icon re-arms clicks for all icons.
            SelectableMapIcon.CLICKED = false;

            TweenScale ts = TweenScale.Begin (this.gameObject, becomeVisibleTweenScaleDuration, mOriginalScale);
            ts.method = UITweener.Method.EaseInOut;
        }

        void OnBecameInvisible () {
            // Scale down to zero with animation
            TweenScale ts = TweenScale.Begin (this.gameObject, becomeInisibleTweenScaleDuration, Vector3.zero);
            ts.method = UITweener.Method.EaseInOut;
        }
    }   // End Class
}
