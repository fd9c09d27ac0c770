/*
 * Makes an enemy that walks sideways each physics step until any damage kills it at once, freezing
 * it, playing its death and awarding its score.
 */
using UnityEngine;
using Skill.Framework;



public class Goomba : Enemy
{
    public override void OnDamage(float damage)
    {
        // This guard means repeated hits award score and count the kill only once.
        if (IsDead) return;
        IsDead = true;
        DisableColliders();
        Rigidbody.isKinematic = true;
        _Animator.SetTrigger("IsDead");
        GetComponent<DelayDead>().Die();
        SaveGame.AddScore(Score);
        SaveGame.AddEnemy(Type);

        ScoreHud.ShowScore(transform.position, Score, 0.5f);
	
    }

    protected override void FixedUpdate()
    {
        if (Global.IsGamePaused) return;
        if (!IsDead)
        {
            Rigidbody.MovePosition(transform.position + new Vector3(_FaceDirectionX * Time.deltaTime * Speed, 0, 0));
        }
    }

    public override int Score
    {
        get
        {
            return ScoreValues.Goomba;
        }
    }
}
