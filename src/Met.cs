/*
 * Runs a walking enemy that moves horizontally at Speed each physics step. Stomping it swaps it
 * for a shell facing the other way and awards the head score. Other deaths spawn a falling corpse
 * through Kill.
 */
using Skill.Framework;
using Skill.Framework.Managers;
using UnityEngine;

public class Met : Enemy
{
    public GameObject ShellPrefab;
    public GameObject DeadPrefab;

    protected bool _IsGrounded;

    public override int Score { get { return ScoreValues.Met; } }

    public override void OnDamage(float damage)
    {
        if (ShellPrefab != null)
        {
            DisableColliders();
            var go = CacheManager.Spawn(ShellPrefab, transform.position, transform.rotation);
            Enemy enemy = go.GetComponent<Enemy>();
            go.GetComponent<Rigidbody>().velocity = Vector3.zero;
            enemy.SetFaceDirection(-_FaceDirectionX, true);

            // The award uses ScoreValues.Head, not this enemy's own Score.
            SaveGame.AddScore(ScoreValues.Head);
            SaveGame.AddEnemy(Type);
            ScoreHud.ShowScore(transform.position, ScoreValues.Head, 0.5f);
        }
        DestroySelf();
    }

    public override void OnDie(int scoreFactor = 1)
    {
        // The IsDead guard keeps a second call from scoring again or spawning another corpse.
        if (IsDead)
        {
            return;
        }

        base.OnDie(scoreFactor);

        if (DeadPrefab != null)
        {
            var go = CacheManager.Spawn(DeadPrefab, transform.position, DeadPrefab.transform.rotation);
            Kill kill = go.GetComponent<Kill>();
            kill.Die();
        }

        DestroySelf();
    }

    protected override void Update()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        base.Update();
    }

    protected override void FixedUpdate()
    {
        if (Global.IsGamePaused)
        {
            return;
        }

        if (!IsDead)
        {
            if (!_IsGrounded)
            {
                // Once set true, this flag is never cleared here, so ground is checked only until
                // the first landing.
                _IsGrounded = CheckIsGrounded();
            }

            Rigidbody.MovePosition(transform.position + new Vector3(_FaceDirectionX * Time.deltaTime * Speed, 0, 0));
        }
    }
}
