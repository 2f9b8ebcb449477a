/*
 * Runs actions queued from any thread on Unity's main thread: callers enqueue into one static
 * queue, and Update dequeues and invokes them each frame, with both sides locking the queue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DoOnMainThread : MonoBehaviour
{
    private static readonly Queue<System.Action> tasks = new Queue<System.Action>();
    public static DoOnMainThread instans = null;

    void Start()
    {
        instans = this;
    }

    void Update()
    {
        HandleTasks();
    }

    private void HandleTasks(){
        // The loop runs until the queue is empty, so tasks queued while it runs also run in the
        // same frame.
        while(tasks.Count > 0)
        {
            Action task = null;
            lock(tasks)
            {
                if(tasks.Count > 0)
                {
                    task = tasks.Dequeue();
                }
            }
            task();
        }
    }

    public void QueueOnMainThread(Action task)
    {
        lock(tasks)
        {
            tasks.Enqueue(task);
        }
    }
}
