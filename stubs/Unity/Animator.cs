// Stand-in for Unity's Animator (UnityEngine), written for PeakSuite's callers: a Behaviour that animates nothing here.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
    }
}
