/// <summary>
/// Holds a map gimmick controller together with a total damage value.
/// </summary>
internal class ShotGunHitGimick
{
	public MapGimmickController mapGimmickController;
	public float totalDamage; 
}
