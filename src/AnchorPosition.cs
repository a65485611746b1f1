using UnityEngine;

/// <summary>
/// Where on a draggable limb the drag joint holds it, in the limb's own space.
/// </summary>
public class AnchorPosition : MonoBehaviour {
    public Vector3 anchorPos;
}
