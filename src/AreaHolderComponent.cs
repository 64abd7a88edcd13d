/*
 * Creates a child object on wake-up with a kinematic, gravity-free Rigidbody and a DragSnapScript.
 * The public methods then show or hide that child, move it along x, and pass sizing and area
 * navigation requests on to the script.
 */
using UnityEngine;


public class AreaHolderComponent : MonoBehaviour
{
	private GameObject mDragCollider;
	private UIDragObject mDragComponent;
	private DragSnapScript mDragSnap;
	private bool mColliderSet;

	void Awake()
    {
        mDragCollider = new GameObject("DragCollider");
        mDragCollider.layer = 18;

        mDragCollider.transform.parent = transform;
        mDragCollider.AddComponent<Rigidbody>();
        mDragCollider.GetComponent<Rigidbody>().useGravity = false;
        mDragCollider.GetComponent<Rigidbody>().isKinematic = true;

        mDragSnap = mDragCollider.AddComponent<DragSnapScript>();

        SetDragColliderPosition();
	}

    public void ToggleDragCollider(bool _state)
    {
        mDragCollider.SetActive(_state);
    }

    public void SetDragColliderPosition(float _xPos = 0.0f)
    {
        Vector3 pos = mDragCollider.transform.localPosition;
        pos.x = _xPos;
        // Only x comes from the argument. y keeps its current value and z is always forced to 10.
        pos.z = 10.0f;
        mDragCollider.transform.localPosition = pos;
    }

    public void SetDragCollider(float _xSize, int _counter, int _focusAreaId)
    {
        mDragSnap.SetDragCollider(transform, _xSize, _counter, _focusAreaId);
    }

    public void NavigateToArea(int _areaId)
    {
        mDragSnap.MoveTo(_areaId);
    }
}
