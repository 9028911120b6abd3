using System;
using UnityEngine;

public class Health : MonoBehaviour
{
    public float CurrentHealth = 100;

    // 无敌: no damage while true
    public bool God;

    [NonSerialized] public Vector2 EndHitDirection;
    public Action OnStart;
    public Action OnHurt;
    public Action OnDie;
    private bool dead;

    private void Start()
    {
        OnStart?.Invoke();
    }

    public void Dodelta(float delta, Vector2 direction, Vector3 point, HitType hitType)
    {
        if (God)
        {
            return;
        }

        CurrentHealth += delta;
        EndHitDirection = direction;
        if (delta < 0)
        {
            OnHurt?.Invoke();
        }

        // Death fires once.
        if (CurrentHealth <= 0 && !dead)
        {
            dead = true;
            OnDie?.Invoke();
        }
    }
}
