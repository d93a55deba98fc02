using UnityEngine;

public class TargetCanonMonoBehavior : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Initialize is empty, so this behaviour does nothing.
        Initialize();

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Initialize()
    {
    }
}
