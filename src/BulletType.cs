// 子弹类型, one for each weapon ID
public enum BulletType
{
    ShotGun = 1,
    Rifle,
    Sniper
}
