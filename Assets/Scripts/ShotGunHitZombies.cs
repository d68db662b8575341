/// <summary>
/// Holds a zombie's move controller with its total damage, a head-shot flag and a score.
/// </summary>
internal class ShotGunHitZombies
{
	public ZombieMoveController zombieMoveController; 
	public float totalDamage; 
	public bool isHeadShot;
	public int score; 
}
