/*
 * Lets the player drag a row of map pages sideways and snap to one page on release.
 * SetDragCollider must run first: it stores the camera, drag target and limits, sizes the box
 * collider and counts the areas. Update starts a drag on press and follows the pointer's x while
 * the button is held. On release it snaps to the page chosen by getPosNr, and a short movement
 * also counts as a tap on the area. LateUpdate keeps the target within the page range plus a
 * margin.
 */
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.client.worldnav.view;
using Holoville.HOTween;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class DragSnapScript : MonoBehaviour
{
	public bool Snap = true;
	/// <summary>
	/// The minimum x movement, in local units, that counts as a swipe rather than a tap.
	/// </summary>
	private float mSensitivity = 100f;
	/// <summary>
	/// The overscroll margin that LateUpdate allows past the first and last page.
	/// </summary>
	private float mExtraWidth = 200f;
	private BoxCollider mCollider;
	private Vector3 mPos;
	private Vector3 mSnapPos;
	private Vector3 mStartPos;
	private Transform mDragTarget;
	private LayerMask mMask = -2049;
	private bool mInited;
	private bool mColliderSet;
	private bool mDragging;
	private float mLimitLeft;
	private float mLimitRight;
	private float mXSize;
	private float mCurrentX;
	private int mPosNr;
	private int mSelectedAreaId;
	private int mAreaCount;
	private Ray mRay;
	private RaycastHit mHit;
	private Camera mCamera;
	private Vector3 mDragNewPos;
	private Vector3 mDragPos;

	private void Awake()
	{
		this.mCollider = base.gameObject.GetComponent<BoxCollider>();
	}

	private void OnDisable()
	{
		this.mDragging = false;
	}

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			this.mRay = this.mCamera.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(this.mRay, out this.mHit, float.PositiveInfinity) && this.mHit.collider != null)
			{
				// A drag only begins when NGUI's selected object exists and is on layer 18.
				if (UICamera.selectedObject != null)
				{
					if (UICamera.selectedObject.layer != 18)
					{
						return;
					}
				}
				else
				{
					return;
				}
				this.mDragging = true;
				this.mDragPos = this.mCamera.ScreenToWorldPoint(Input.mousePosition);
				this.mStartPos = this.mDragTarget.localPosition;
			}
		}
		if (Input.GetMouseButtonUp(0) && this.mDragging)
		{
			this.mDragging = false;
			if (this.Snap)
			{
				this.mPosNr = this.getPosNr();
				this.MoveTo(this.mPosNr);
			}
			// Uses the hit from the press, so a tap is credited to the area under the starting
			// point.
			if (Mathf.Abs(this.mDragTarget.localPosition.x - this.mStartPos.x) < this.mSensitivity && this.mHit.collider.transform.parent.GetComponent<AreaMapLocationComponent>() != null)
			{
				this.mHit.collider.transform.parent.GetComponent<AreaMapLocationComponent>().AreaPressed();
			}
		}
		if (this.mDragging)
		{
			this.mDragNewPos = this.mCamera.ScreenToWorldPoint(Input.mousePosition);
			float deltaX = this.mDragNewPos.x - this.mDragPos.x;
			this.mDragPos = this.mDragNewPos;
			this.mDragTarget.position = new Vector3(this.mDragTarget.position.x + deltaX, this.mDragTarget.position.y, this.mDragTarget.position.z);
		}
	}

	private int getPosNr()
	{
		// Pages sit at x = 0, -1920, -3840 and so on, matching the snap points in MoveTo.
		float exactPage = Mathf.Abs(this.mDragTarget.localPosition.x) / 1920f;
		int page = Mathf.RoundToInt(exactPage);
		// Example: start at -1920, now at -2300. The delta of -380 passes the threshold, and
		// exactPage 1.2 floors to 1, giving page 2, or staying at 1 if mAreaCount is 2. Moves
		// under 100 units just round to the nearest page.
		if (this.mDragTarget.localPosition.x - this.mStartPos.x <= -this.mSensitivity)
		{
			page = Mathf.FloorToInt(exactPage);
			page++;
			if (page == this.mAreaCount)
			{
				page--;
			}
		}
		else if (this.mDragTarget.localPosition.x - this.mStartPos.x >= this.mSensitivity)
		{
			// Example: start at -1920, now at -1500. exactPage 0.78 ceils to 1, giving page 0, and
			// the result never drops below 0.
			page = Mathf.CeilToInt(exactPage);
			page--;
			if (page < 0)
			{
				page++;
			}
		}
		return page;
	}

	private void LateUpdate()
	{
		if (!this.mColliderSet)
		{
			return;
		}
		if (this.mDragTarget.localPosition.x > this.mLimitLeft + this.mExtraWidth)
		{
			this.mPos = this.mDragTarget.localPosition;
			this.mPos.x = this.mLimitLeft + this.mExtraWidth;
			this.mDragTarget.localPosition = this.mPos;
		}
		if (this.mDragTarget.localPosition.x < this.mLimitRight - this.mExtraWidth)
		{
			this.mPos = this.mDragTarget.localPosition;
			this.mPos.x = this.mLimitRight - this.mExtraWidth;
			this.mDragTarget.localPosition = this.mPos;
		}
	}

	public void MoveTo(int _posNr)
	{
		this.mDragging = false;
		this.mSnapPos = new Vector3((float)(-(1920 * _posNr)), this.mDragTarget.localPosition.y, this.mDragTarget.localPosition.z);
		// The tween moves to the snap point over 0.25 seconds, while the navigation controller is
		// told at once.
		HOTween.To(this.mDragTarget, 0.25f, new TweenParms().Prop("localPosition", this.mSnapPos).Ease(EaseType.Linear));
		this.mSelectedAreaId = Mathf.Abs(_posNr);
		Singleton<PlayerNavigationController>.Instance.SetFocusOnArea(_posNr, "DragAndSnap");
	}

	public void SetDragCollider(Transform _target, float _xSize, int _counter, int _selectedAreaId)
	{
		if (!this.mInited)
		{
			if (this.mCamera == null)
			{
				this.mCamera = NGUITools.FindCameraForLayer(21);
			}
			this.mDragTarget = _target;
			this.mXSize = _xSize;
			this.mSelectedAreaId = _selectedAreaId;
			// Example: 3 pages of 1920 give a 5760 by 1080 box centred at x 1920.
			this.mCollider.size = new Vector3(this.mXSize * (float)_counter, 1080f, 1f);
			this.mCollider.center = new Vector3(this.mXSize / 2f * (float)(_counter - 1), 0f, 0f);
			this.mLimitLeft = 0f;
			this.mLimitRight = (float)(_counter - 1) * -_xSize;
			this.mColliderSet = true;
			for (int i = 0; i < PlayerNavigationController.worldMap.navData.regions.Length; i++)
			{
				// mAreaCount sums the areas of every region and caps the page index in getPosNr.
				this.mAreaCount += PlayerNavigationController.worldMap.navData.regions[i].areas.Length;
			}
			this.mPosNr = Mathf.FloorToInt(Mathf.Abs(this.mDragTarget.localPosition.x) / 1920f);
			// Because of this guard, later calls change nothing.
			this.mInited = true;
		}
	}
}
