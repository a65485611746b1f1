/*
 * Orbits the camera pivot with drag input and snaps the main camera to fixed anchors for dialogs
 * and desk sitting. While at the desk, OnTweenFinished restarts the camera's TweenPosition. Start
 * registers OnTweenFinished as the tween's finish callback, so each finished tween starts another.
 * Leaving the desk disables the tween, and both dialog and desk modes turn drag input off.
 */
using UnityEngine;

public class TouchCamera : MonoBehaviour {

    private Camera mainCamera;
    private Transform cameraPivot;
    private Transform cameraAnchorTalk;
    private Transform cameraAnchorSitDesk;

    private TweenTransform tween;

    [SerializeField]
    private float dragSpeed = 0.005f;
    private bool isInputEnabled = true;



    private Vector3 initialPos;
    private Quaternion initialRot;

    private TweenPosition mainCameraTweenPos;

    private float shakeIntensity = 2f;

    public static TouchCamera Instance()
    {
        return GameObject.Find("TouchCamera").GetComponent<TouchCamera>();
    }

    void Start()
    {
        mainCamera = Camera.main;
        cameraPivot = GameObject.Find("CameraPivot").transform;
        cameraAnchorTalk = GameObject.Find("CameraAnchorTalk").transform;

        initialPos = cameraPivot.localPosition;
        initialRot = cameraPivot.localRotation;

        mainCameraTweenPos = mainCamera.GetComponent<TweenPosition>();
        mainCameraTweenPos.AddOnFinished(new EventDelegate(this, "OnTweenFinished"));
    }

    void OnDrag(Vector2 delta)
    {
        if(!isInputEnabled)
        {
            return;
        }
        // The pixel delta is divided by Screen.width * dragSpeed. Example: width 1000 and
        // dragSpeed 0.005 turn a 10-pixel drag into 2 degrees.
        Vector2 deltaNormalized = delta / (Screen.width * dragSpeed);

        // Parenting the camera to the pivot makes Rotate carry the camera around it. The camera is
        // then detached and the pivot's rotation matched to it, so the two stay aligned.
        mainCamera.transform.parent = cameraPivot;
        cameraPivot.Rotate(-deltaNormalized.y, deltaNormalized.x, 0);
        mainCamera.transform.parent = null;
        cameraPivot.rotation = mainCamera.transform.rotation;
    }

    public void SetCameraForDialog( bool value )
    {
        // With false, FancyCamera and input come back but the camera is not moved from the dialog
        // anchor.
        mainCamera.GetComponent<FancyCamera>().enabled = !value;
        isInputEnabled = !value;

        if(value)
        {
            mainCamera.transform.position = cameraAnchorTalk.position;
            mainCamera.transform.rotation = cameraAnchorTalk.rotation;
        }
    }

    public void SetCameraForDesk(bool value, Transform anchor)
    {
        isInputEnabled = !value;
        cameraAnchorSitDesk = anchor;

        if(value)
        {
            mainCamera.transform.position = cameraAnchorSitDesk.position;
            mainCamera.transform.rotation = cameraAnchorSitDesk.rotation;

            // from and to are both set to the current position, so this tween has no travel of its
            // own before OnTweenFinished supplies new values.
            mainCameraTweenPos.to =
            mainCameraTweenPos.from = mainCamera.transform.position;

            OnTweenFinished();
        }
        else
        {
            mainCameraTweenPos.enabled = false;
        }
    }

    void OnTweenFinished()
    {
        // Passes the desk anchor position, a random unit-sphere vector and shakeIntensity to
        // MainScreen.UpdateTween.
        MainScreen.UpdateTween(
            mainCamera.GetComponent<TweenPosition>(),
            cameraAnchorSitDesk.position,
            Random.insideUnitSphere,
            shakeIntensity
        );
    }
}
