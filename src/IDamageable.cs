/// <summary>
/// What a Damageable tells the other components on its object: it was hit, or it died.
/// </summary>
public interface IDamageable
{
    void TakenDamage();
    void Die();
}
