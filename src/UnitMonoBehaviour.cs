/*
 * Scene component whose Initialize builds its Unit through the subclass's CreateUnit and gives it
 * this GameObject and InitialLife. Each LateUpdate then moves the transform to Unit.Position,
 * unless UpdatePosition is false.
 */
using UnityEngine;

public abstract class UnitMonoBehaviour : MonoBehaviour
{
    public Unit Unit;
    protected abstract Unit CreateUnit();

    public bool UpdatePosition = true;

    [Header("Gameplay Design")]
    public int InitialLife = 1;

    public void Initialize()
    {
        Unit = CreateUnit();
        Unit.GameObject = gameObject;
        Unit.Life = InitialLife;
        Unit.InitialLife = InitialLife;
        transform.position = Unit.Position;
    }

    protected void Awake()
    {
        
    }

    private void LateUpdate()
    {
        if (!UpdatePosition)
        {
            return;
        }

        if (Unit != null)
        {
            transform.position = Unit.Position;
        }
    }
}
