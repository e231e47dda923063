/*
 * Base for enemy states: each holds its Enemy and, for jump states, an Animator, while
 * Enemy.ChangeState drives OnExit and OnEnter and the owner ticks Update.
 */
using UnityEngine;

public abstract class EnemyState
{
    protected Enemy enemy;
    protected Animator anim;

    public EnemyState(Enemy enemy) => this.enemy = enemy;

    public EnemyState(Enemy enemy, Animator anim)
    {
        this.enemy = enemy;
        this.anim = anim;
    }

    public abstract void OnEnter(EnemyState oldState);
    public abstract void Update();
    public abstract void OnExit();
}
