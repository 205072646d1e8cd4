/*
 * Marks a pass target in the scene: it turns to face away from the ball's source, switches its
 * render layer, and owns helper objects that it destroys when pressed or when it is destroyed
 * itself.
 */
using DG.Tweening;
using UnityEngine;

public class PassTarget : MonoBehaviour
{
    public Material targetGlowMat;
    public Material buttonUpMat;
    public Material buttonDownMat;
    public Material mapMarkerMat;
    public Material mobileMapMarkerMat;
    public Material targetOutlineMat;
    public Material targetMat;

    public GameObject passButtonInst; //set in inspector...

    private GameObject _passButton;

    private Vector3 _cameraUp;

    public GameObject dragToMoveTemplate;
    private GameObject _dragToMoveInst;

    private bool _isMobile;

    public bool Intersects(Ray ray)
    {
        return false;
    }

    public void SetBallSource(Vector3 pos)
    {
        var dir = (transform.position - pos);

        // Skipped when the source lies within 0.1 units of the target, where the direction is too
        // short to give a stable angle.
        if (dir.sqrMagnitude > 0.01f)
        {
            // Atan2(x, y) measures the angle clockwise from +y, and negating it about z turns the
            // local up axis along dir; e.g. dir (1, 0) gives 90°, a rotation of -90°, so up points
            // along +x.
            transform.rotation = Mathq.QuaternionFromEuler(0, 0, -Mathf.Atan2(dir.x, dir.y) * 180 / Mathf.PI);
        }
    }

    public void ShowOnAllLayers()
    {
        // Layer 0 is Unity's Default layer.
        gameObject.layer = 0;
    }

    public void SetLayer(int layer)
    {
        gameObject.layer = layer;
    }

    private bool _isPressed;

    public void SetPressed(bool v)
    {
        _isPressed = v;
        // Pressing removes the drag hint for good; releasing does not bring it back.
        if (v && _dragToMoveInst != null)
        {
            Destroy(_dragToMoveInst);
            _dragToMoveInst = null;
        }
    }

    public void UpdateBillboard(Vector3 cameraDirection, Vector3 cameraUp, bool flip)
    {
    }

    public void PassStarted()
    {
    }

    public void FreezeLocation()
    {
        _isMobile = false;
    }

    public void IndicateFutureCompletion()
    {
    }

    public void IndicateFutureDeflection()
    {
    }

    public void IndicateFutureInterception()
    {
    }

    public void IndicateFutureIncomplete()
    {
    }

    void OnDestroy()
    {
        // Removes the helper objects this target created so they do not outlive it.
        if (_passButton != null)
        {
            Destroy(_passButton);
            _passButton = null;
        }
        if(_dragToMoveInst != null)
        {
            Destroy(_dragToMoveInst);
            _dragToMoveInst = null;
        }
    }

    

}
