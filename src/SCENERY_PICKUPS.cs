/// <summary>
/// The pickups the tutorial places itself, stored as a PickupSpawn's type; the values index an
/// array set in the inspector, so keep this order.
/// </summary>
public enum SCENERY_PICKUPS
{
    COFFEE,
    GRENADE
}
