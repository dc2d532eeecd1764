/*
 * Puts a dedicated thread named "Push Thread" behind IThread. Initialize must run before Start,
 * because Start and Kill do nothing while no thread exists.
 */
using System.Threading;
using EvviRel.Push;

namespace Platform_WPF.ObvaVo;

public class ObvaVoThread : IThread
{
    private Thread _thread;
    public void Initialize(ThreadProc proc)
    {
        _thread = new Thread((obj) => {
            proc(obj);
        }) {
            Name = "Push Thread"
        };
    }

    public void Start(object userData)
    {
        if (_thread != null)
        {
            _thread.Start(userData);
        }
    }

    public void Kill()
    {
        if (_thread != null)
        {
            _thread.Abort();
        }
    }

    public bool Join(int timeoutMs)
    {
        // Join reports true when no thread was ever created, so callers can treat that case as
        // already finished.
        return _thread == null || _thread.Join(timeoutMs);
    }
}
