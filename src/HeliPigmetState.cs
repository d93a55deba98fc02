/// <summary>
/// Base for the helicopter states: it stores the helicopter, its tower and the behaviour settings,
/// which Flying and Reloading read.
/// </summary>
public class HeliPigmetState
{
    protected HeliPigmentMonoBehavior m_helicopterBehavior;
    protected HeliPigment m_helicopter;
    protected HeliTower m_ruche;

    public HeliPigmetState(HeliPigment helicopter, HeliTower ruche, HeliPigmentMonoBehavior helicopterBehavior)
    {
        m_helicopter = helicopter;
        m_ruche = ruche;
        m_helicopterBehavior = helicopterBehavior;
    }
}
