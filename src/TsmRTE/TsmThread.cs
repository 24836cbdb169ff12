using System;
using System.Collections.Generic;
using System.Threading;

namespace TsmRTE {
/// <summary>
/// Queue of triggers, each with the class it is for. Put may come from any thread; a trigger is
/// handed to its class by Deliver, called by the queue's thread or by the supervisor.
/// </summary>
public class TsmIntQueue
{
	Queue<KeyValuePair<TsmTrigger, TsmClass>> moItems = new Queue<KeyValuePair<TsmTrigger, TsmClass>>();
	bool mbHalt = false;

	internal void Put(TsmTrigger oTrigger, TsmClass oTarget) {
		lock (moItems) {
			moItems.Enqueue(new KeyValuePair<TsmTrigger, TsmClass>(oTrigger, oTarget));
			Monitor.PulseAll(moItems);
		}
	} // Put

	/// <summary>
	/// Hands the oldest trigger to its class; false when the queue is empty.
	/// </summary>
	internal bool Deliver() {
		KeyValuePair<TsmTrigger, TsmClass> oItem;
		lock (moItems) {
			if (0 == moItems.Count) return false;
			oItem = moItems.Dequeue();
		}
		oItem.Value.ExecuteTrigger(oItem.Key);
		return true;
	} // Deliver

	internal void Clear() {
		lock (moItems) moItems.Clear();
	} // Clear

	/// <summary>
	/// Blocks until a trigger waits or the queue is halted; false once halted.
	/// </summary>
	internal bool Wait() {
		lock (moItems) {
			while (0 == moItems.Count && !mbHalt) Monitor.Wait(moItems);
			return !mbHalt;
		}
	} // Wait

	internal void Halt() {
		lock (moItems) {
			mbHalt = true;
			Monitor.PulseAll(moItems);
		}
	} // Halt
} // class TsmIntQueue

/// <summary>
/// Thread of an active component with its own IntQueue. Prepare registers the queue with the
/// supervisor (its place there is mSequence), Run starts delivering, Halt stops it and Cease waits
/// for the end. A delivery holds the supervisor's lock, so while Verify drives the queues itself
/// the threads wait.
/// </summary>
public class TsmThread
{
	public int mSequence = 0;
	TsmIntQueue moIntQueue = new TsmIntQueue();
	Thread moThread = null;

	public TsmIntQueue IntQueue {
		get { return moIntQueue; }
	}
	public void Prepare(string sName) {
		mSequence = TsmSupervisor.AddIntQueue(moIntQueue);
		moThread = new Thread(Loop);
		moThread.Name = sName;
		moThread.IsBackground = true;
	} // Prepare

	public void Run() {
		moThread.Start();
	} // Run

	public void Halt() {
		moIntQueue.Halt();
	} // Halt

	public void Cease() {
		moThread.Join();
	} // Cease

	void Loop() {
		while (moIntQueue.Wait()) {
			lock (TsmSupervisor.moLock) {
				try {
					moIntQueue.Deliver();
				}
				catch (Exception x) {
					Tsm.Log("*** TsmThread " + moThread.Name + " Exception ***");
					Tsm.Log(x.Message);
					Tsm.Log(x.StackTrace);
				}
			}
		}
	} // Loop
} // class TsmThread
} // namespace
