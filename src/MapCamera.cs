/*
 * Places a map camera over a UnitedStates region at a fixed upward tilt, backed off along its view
 * direction by a distance scaled to the region's bounds. In edit mode Update snaps it each frame
 * to the selected region. In play mode FocusOnArea uses DOTween in one of two ways: it swoops in
 * from a point beyond the full map, or it slides sideways and re-enters from the opposite side.
 */
using UnityEngine;
using System.Linq;
using DG.Tweening;

[ExecuteInEditMode]
public class MapCamera : MonoBehaviour {

	public UnitedStates UnitedStates;

    public float RegionCameraDistance(StateRegion region)
    {
        return RegionCameraDistance(UnitedStates.RegionDefinition(region));
    }

    public float RegionCameraDistance(StateRegionDefinition region) {
		// Width counts at three quarters against height. For example, bounds of 100 by 60 give
		// max(75, 60) * 0.8 + 5 = 65.
		return Mathf.Max(region.Bounds.width * 0.75f,region.Bounds.height) * 0.8f + 5;
	}

    public void FocusOnArea(StateRegionDefinition region, float time, MapCameraFocusModeEnum focusMode)
    {
        // Killing running tweens first keeps an earlier focus from fighting this one.
        transform.DOKill();
        if (focusMode == MapCameraFocusModeEnum.Direct)
        {
            transform.rotation = CameraRotation;
            var inverseDirectionFromFullCenterToSelectedCenter = (UnitedStates.FullRegion.Bounds.center - UnitedStates.SelectedRegionDefinition.Bounds.center);
            // When the selected center nearly matches the full map's center (squared distance
            // under 0.01), a fixed diagonal stands in, since that offset would otherwise normalize
            // to zero.
            Vector2 directionFromFullCenterToSelectedCenter = inverseDirectionFromFullCenterToSelectedCenter.sqrMagnitude < 0.01f ? new Vector2(-1f, -1f).normalized :
                Vector2.Scale(new Vector2(1f, 1f), inverseDirectionFromFullCenterToSelectedCenter).normalized;

            transform.position = CameraPosition(UnitedStates.FullRegion, UnitedStates.FullRegion.Bounds.center + directionFromFullCenterToSelectedCenter * 200f);
            transform.DOLocalMove(CameraPosition(region, region.Bounds.center), time);

        }else if (focusMode == MapCameraFocusModeEnum.Direct)
        {
            transform.DOLocalMove(CameraPosition(region, region.Bounds.center), time / 2);

        }
        else
        {
            // The slide away takes the first half of time with a cubic ease-in. The callback then
            // jumps to the opposite side and moves in over a third of time.
            var cameraTargetPos = transform.localPosition.X(focusMode == MapCameraFocusModeEnum.MoveLeft ? -300f : 300f);
            var itermediatePosition2 = transform.localPosition.X(focusMode == MapCameraFocusModeEnum.MoveLeft ? 300f : -300f);
            DOTween.Sequence().Append(transform.DOLocalMove(cameraTargetPos, time / 2).SetEase(Ease.InCubic)).AppendCallback(() =>
            {
                transform.localPosition = itermediatePosition2;
                transform.DOLocalMove(CameraPosition(region,region.Bounds.center), time / 3);
            });
        }

		transform.DORotate (CameraRotation.eulerAngles, time).SetEase(Ease.InOutQuad);

	}

    Quaternion CameraRotation { get
        {
            return Quaternion.FromToRotation(new Vector3(0f, 0f, 1f), new Vector3(0f, 0.7f, 1f).normalized);
        }
    }

    Vector3 CameraPosition(StateRegionDefinition region, Vector2 cameraCenter)
    {
        return cameraCenter.ToVector3() - CameraRotation * new Vector3(0f, 0.02f, 1f) * RegionCameraDistance(region);
    }

    public void Update() {
 		if(!Application.isPlaying) {
			transform.localPosition = CameraPosition(UnitedStates.SelectedRegionDefinition, UnitedStates.SelectedRegionDefinition.Bounds.center) ;
			transform.rotation = CameraRotation;
		}
	}

}
