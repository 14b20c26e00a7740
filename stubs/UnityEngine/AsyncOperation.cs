// The engine stand-in (UnityEngine): AsyncOperation and ResourceRequest, finished by the player loop.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public int priority { get; set; }

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
