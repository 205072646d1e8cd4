using UnityEngine;

/// <summary>
/// Keeps its object turned the way billBoardCamera looks, so a flat marker placed on the tilted map
/// always faces the viewer. Turned in LateUpdate, after the camera has moved for the frame; with no
/// camera set the object keeps its rotation.
/// </summary>
public class Billboard : MonoBehaviour {
  public Camera billBoardCamera;

  private void LateUpdate() {
    if (billBoardCamera == null) return;
    transform.rotation = billBoardCamera.transform.rotation;
  }
}
