using System;
using System.Collections.Generic;
using UnityEngine;

// 一把武器的贴图
[Serializable]
public class GunSprite
{
    public List<GameObject> spirte = new List<GameObject>();
}

public class Gun : MonoBehaviour
{
    public float Damage = -20;
    public int BulletCount = 1;
    public int BulletThrough;
    public float AdditiveMeleeDamage = -30;

    // 武器贴图: weapon ID n is entry n - 1
    public List<GunSprite> AllGunSprite = new List<GunSprite>();

    [NonSerialized] public BulletType bullet_type = BulletType.ShotGun;
    [NonSerialized] public bool Reloading;
    [NonSerialized] public float MeleeValue;
    public Transform TrailFx;
    public GameObject PrepareLight;
    public Animator MyAnimator;
    public float ShootDistance = 20;
    public float MeleeRadius = 1.5f;

    private float MeleeDamageMutiple = 1;
    private List<Health> AttackedAimes = new List<Health>();

    public void PlayAnimation(string animationname)
    {
        MyAnimator.Play(animationname);
        if (animationname == "Reload")
        {
            Reloading = true;
        }
    }

    // 换弹动画结束的事件
    public void ReloadOver()
    {
        Reloading = false;
    }

    public void ShootBullet()
    {
        // The barrel points along the aim, opposite the body bone's up.
        Vector2 dire = -transform.up;
        var hits = Physics2D.RaycastAll(transform.position, dire, ShootDistance, 1 << 7 | 1 << 10);
        for (int i = 0; i < BulletCount; i++)
        {
            int struck = 0;
            foreach (var hit in hits)
            {
                var health = hit.collider.GetComponent<Health>();
                if (!health)
                {
                    continue;
                }

                health.Dodelta(Damage, dire, hit.point, HitType.Bullet);
                // A shot passes through BulletThrough targets and stops in the next.
                if (++struck > BulletThrough)
                {
                    break;
                }
            }
        }
    }

    public void ShowPrepareLight()
    {
        PrepareLight.SetActive(true);
    }

    public void PhysicsAttackBegin()
    {
        TrailFx.gameObject.SetActive(true);
        AttackedAimes.Clear();
    }

    public void PhysicsAttack(float multiple)
    {
        // Each target near the gun is struck once per swing.
        foreach (var col in Physics2D.OverlapCircleAll(transform.position, MeleeRadius, 1 << 7 | 1 << 10))
        {
            var health = col.GetComponent<Health>();
            if (!health || AttackedAimes.Contains(health))
            {
                continue;
            }

            health.Dodelta(AdditiveMeleeDamage * multiple * MeleeDamageMutiple,
                (col.transform.position - transform.position).normalized, transform.position, HitType.Melee);
            AttackedAimes.Add(health);
        }
    }

    // 蓄力倍数, for the next swing
    public void SetMeleeDamageMutiple(float multiple)
    {
        MeleeDamageMutiple = multiple;
    }

    public void PhysicsAttackOver()
    {
        PrepareLight.SetActive(false);
        MeleeDamageMutiple = 1;
    }
}
