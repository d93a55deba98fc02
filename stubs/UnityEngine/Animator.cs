// Stand-in for UnityEngine (engine): Animator, a Mecanim state machine player; here only its enabled flag.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
    }
}
