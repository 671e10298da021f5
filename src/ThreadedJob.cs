/*
 * Runs ThreadFunction, which subclasses override, on a new thread. When join is true, Start blocks
 * until it finishes, so the results are ready as soon as Start returns.
 */
using UnityEngine;
using System.Threading;

public class ThreadedJob
{
    private bool m_IsDone = false;
    private System.Object m_Handle = new System.Object();
    private Thread m_Thread = null;
    public bool join = true;

    public virtual void Start()
    {
        m_Thread = new Thread(Run);
        m_Thread.Start();

       if (join) m_Thread.Join();
    }
    protected virtual void ThreadFunction() {  }
    private void Run()
    {
        ThreadFunction();
    }

}
