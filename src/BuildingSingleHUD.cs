/*
 * Places a HUD over one building slot by choosing an anchor from the Arg's preferred mount and
 * projecting it to HUD space with the supplied provider. Init must run before SyncPosition. A slot
 * with no building leaves the HUD where it is.
 */
using UnityEngine;

public class BuildingSingleHUD : HUD
{
	public enum PreferedMount
	{
		UNKNOWN = -1,
		LEVEL_BOARD = 0,
		COLLIDER_CENTER = 1,
		ROOT_POSITION = 2,
		SPECIFIED_MOUNT_POINT = 3,
	}

	public class Arg {
		public CityBuildingSlot cbs;
		public Vector2 screenOffset;
		public PositionProvider provider;
		public PreferedMount preferedMount;
	}

	protected Arg arg;

	public override void Init(object obj)
	{
		arg = obj as Arg;
		Utils.AssertNotNull(arg);
	}

	public override void Cleanup()
	{
		arg = null;
	}

	public override void SetData(object data)
	{
	}

	public override void SyncPosition()
	{
		Utils.AssertNotNull(arg);

		CityBuilding building = arg.cbs.building;
		if (null == building) {
			return;
		}

		Vector3 pos = Vector3.zero;
		// Only the level-board and collider anchors apply screenOffset, while the mount-point and
		// root anchors use a zero offset. When the preferred anchor object is missing, or the
		// value is UNKNOWN, the final branch falls back to the building root.
		if (arg.preferedMount == PreferedMount.LEVEL_BOARD && null != building.lblLevel) {
			pos = arg.provider(building.lblLevel.transform.position, arg.screenOffset);
		}
		else if (arg.preferedMount == PreferedMount.COLLIDER_CENTER && null != building.collider) {
			pos = arg.provider(building.collider.transform.position, arg.screenOffset);
		}
		else if (arg.preferedMount == PreferedMount.SPECIFIED_MOUNT_POINT && null != building.HUDMountPoint) {
			pos = arg.provider(building.HUDMountPoint.transform.position, Vector2.zero);
		}
		else if (arg.preferedMount == PreferedMount.ROOT_POSITION) {
			pos = arg.provider(building.transform.position, Vector2.zero);
		}
		else {
			pos = arg.provider(building.transform.position, Vector2.zero);
		}

		gameObject.transform.position = pos;
		gameObject.transform.SetLocalZ(0);
	}
}
