/// <summary>
/// Contracts for objects that can kill, switched by Active, and for objects that can die.
/// </summary>
public interface IKiller
{
    bool Active { get; set; }
}

public interface IKillable
{
    void Die();
}
