/// <summary>
/// Anything a shot can hurt; Shotgun calls TakeDamage on what its rays hit.
/// </summary>
public interface IDamageable
{
    void TakeDamage();
}
