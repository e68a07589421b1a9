/*
 * Reveals rooms, traps, hostages and special items on the current floor, controlled by four pairs
 * of flags. In each pair, the ForWholeJob flag also sets the matching building-wide map flag. The
 * room block always plays the generic sound. The trap, hostage and item blocks play it only while
 * DidSomething is still unset.
 */
using UnityEngine;

public class PickupEffect_ShowMap : PickupEffect
{
    [Tooltip("Reveal the whole map")]
    public bool ShowAllMapRooms;
	public bool ShowAllMapRoomsForWholeJob;

    [Space(5f)]
    [Tooltip("Reveal all traps")]
    public bool ShowAllTrapRooms;
	public bool ShowAllTrapRoomsForWholeJob;

    [Space(5f)]
    [Tooltip("Reveal all hostages")]
    public bool ShowAllHostages;
	public bool ShowAllHostagesForWholeJob;

    [Space(5f)]
    [Tooltip("Reveal all items")]
    public bool ShowAllItems;
	public bool ShowAllItemsForWholeJob;

    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        // Either flag in the pair reveals the current floor's rooms. The ForWholeJob variant also
        // sets Building.MapShowsAllRooms.
        if (ShowAllMapRooms || ShowAllMapRoomsForWholeJob)
        {
	        GameGlobals.Instance.Building.CurrentFloor.RevealRooms();
            AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
            pickup.DidSomething = true;

	        if (ShowAllMapRoomsForWholeJob)
	        {
		        GameGlobals.Instance.Building.MapShowsAllRooms = true;
			}
		}

        if (ShowAllTrapRooms || ShowAllTrapRoomsForWholeJob)
		{
			GameGlobals.Instance.Building.CurrentFloor.RevealTraps();
	        // This check stops the sound from repeating after an earlier block has already played
	        // it and set DidSomething.
	        if (!pickup.DidSomething)
	        {
		        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
		        pickup.DidSomething = true;
	        }

			if (ShowAllTrapRoomsForWholeJob)
			{
				GameGlobals.Instance.Building.MapShowsTraps = true;
			}
		}

        if (ShowAllHostages || ShowAllHostagesForWholeJob)
        {
	        GameGlobals.Instance.Building.CurrentFloor.RevealHostages();
	        if (!pickup.DidSomething)
	        {
		        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
		        pickup.DidSomething = true;
	        }

			if (ShowAllHostagesForWholeJob)
			{
				GameGlobals.Instance.Building.MapShowsHostages = true;
			}
        }

        // If all eight flags are false, nothing is revealed, no sound plays and DidSomething is
        // left as it was.
        if (ShowAllItems || ShowAllItemsForWholeJob)
        {
	        GameGlobals.Instance.Building.CurrentFloor.RevealSpecialItems();
	        if (!pickup.DidSomething)
	        {
		        AudioManager.Instance.PlayUseGenericItem(playerTransform.position);
		        pickup.DidSomething = true;
	        }

			if (ShowAllItemsForWholeJob)
			{
				GameGlobals.Instance.Building.MapShowsItems = true;
			}
        }
    }
}
