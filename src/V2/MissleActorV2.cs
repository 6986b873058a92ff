/*
 * Places and rotates a missile object from a Missle's logic state. Init stores the coordinate
 * mapping and the rest rotation. SyncSpaceInfo maps the current position and turns the object
 * along its on-screen flight direction. CleanUp restores the rest rotation.
 */
using UnityEngine;

namespace V2
{
	public class MissleActorV2 : MonoBehaviour
	{
		public PositionTransform positionTransform;
		private Vector3 standardRotate;

		public delegate Vector3 PositionTransform(float x, float y);

		/// <summary>
		/// Must run before SyncSpaceInfo, which calls positionTransform.
		/// </summary>
		public void Init(Missle m, PositionTransform transformer) {
			positionTransform = transformer;
			standardRotate = gameObject.transform.localEulerAngles;
			this.SyncSpaceInfo(m);
		}

		public void CleanUp() {
			gameObject.transform.localRotation = Quaternion.Euler(standardRotate);
		}

		public void SyncSpaceInfo(Missle m) {
			var pot = gameObject.transform;
			var localPos = positionTransform(m.CurPosition.x, m.CurPosition.y);
			// Height becomes a negative z, e.g. a height of 100 gives z = -0.35.
			localPos.z = -m.CurPositionZ * 0.0035f;
			pot.localPosition = localPos;

			SyncOrientation(m);
		}

		private void SyncOrientation(Missle m) {
			var battleRoot = BattleView.Current.BattleActorRoot;

			var localPosA = positionTransform(m.LastPosition.x, m.LastPosition.y);
			localPosA.z = -m.LastPositionZ * 0.0035f;
			var worldPosA = battleRoot.transform.TransformPoint(localPosA);

			var cameraA =  SceneCameraMgr.Current.camera.WorldToScreenPoint(worldPosA);

			var localPosB = positionTransform(m.CurPosition.x, m.CurPosition.y);
			localPosB.z = -m.CurPositionZ * 0.0035f;
			var worldPosB = battleRoot.transform.TransformPoint(localPosB);

			var cameraB = SceneCameraMgr.Current.camera.WorldToScreenPoint(worldPosB);

			// The angle comes from the screen-space step between the last and current positions,
			// so camera perspective is included; it is added to the rest z rotation.
			var degree = SpaceInfo.AngleFromOffset(cameraB.x - cameraA.x, cameraB.y - cameraA.y);
			gameObject.transform.localRotation = Quaternion.Euler(standardRotate.x, standardRotate.y, standardRotate.z + Mathf.Rad2Deg * degree);
        }
    }
}
