public enum HitType
{
    Bullet,
    Melee
}
