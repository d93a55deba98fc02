/// <summary>
/// Outcome of the attack in progress, kept across the scenes of one attack.
/// </summary>
public class AttackState
{
    private static AttackState s_instance;

    public bool Victory;

    public static AttackState Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new AttackState();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Starts a new attack with no outcome.
    /// </summary>
    public static void Reset()
    {
        s_instance = new AttackState();
    }
}
