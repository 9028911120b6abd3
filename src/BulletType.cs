/// <summary>
/// 子弹类型, one for each weapon ID
/// </summary>
public enum BulletType
{
    ShotGun = 1,
    Rifle,
    Sniper
}
