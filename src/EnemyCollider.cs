/*
 * Extra hit volume of a larger enemy: it is worth no score, forwards all damage to Owner, and
 * switches its DeadDistance off every physics step.
 */
using UnityEngine;

public class EnemyCollider : Enemy
{
    public Enemy Owner;

    public override int Score
    {
        get { return 0; }
    }

    private DeadDistance _DeadDistance;

    protected override void Awake()
    {
        base.Awake();
        _DeadDistance = GetComponent<DeadDistance>();
    }

    protected override void FixedUpdate()
    {
        _DeadDistance.enabled = false;
    }

    public override void OnDamage(float damage)
    {
        if (this.Owner != null)
            this.Owner.OnDamage(damage);
    }
}
