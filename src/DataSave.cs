using System;

// 存档, with the starting values of a fresh save
[Serializable]
public class DataSave
{
    public static DataSave DataSaveCenter = new DataSave();

    public int AllSun;
    public float GunDamage = -20;
    public int BulletCount = 2;
    public int BulletThrough;
    public float MeleeDamage = -30;
    public int Rush_Id = 2;
    public int WeaponID = 1;
}
