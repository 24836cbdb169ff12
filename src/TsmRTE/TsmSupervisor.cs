using System;
using System.Collections.Generic;
using System.Text;

namespace TsmRTE {
/// <summary>
/// Supervises a system: its own IntQueue and those of the threads, the classes, and the natives
/// that the current states have registered. Verify explores every state the system can reach.
/// </summary>
public static class TsmSupervisor
{
	internal static readonly object moLock = new object();
	static List<TsmClass> moClasses = new List<TsmClass>();
	static List<TsmIntQueue> moQueues = new List<TsmIntQueue>();
	internal static List<KeyValuePair<TsmClass, int>> moNatives = new List<KeyValuePair<TsmClass, int>>();
	/// <summary>
	/// The class whose native is being fired, null otherwise.
	/// </summary>
	internal static TsmClass moCurrent = null;
	internal static int miStates = 0;
	internal static int miNatives = 0;
	internal static int miTriggers = 0;
	static bool mbAbandon = false;

	public static List<TsmClass> Classes {
		get { return moClasses; }
	}

	public static void Initialise() {
		lock (moLock) {
			moClasses = new List<TsmClass>();
			moQueues = new List<TsmIntQueue>();
			moQueues.Add(new TsmIntQueue());
			moNatives.Clear();
			miStates = 0;
			miNatives = 0;
			miTriggers = 0;
			mbAbandon = false;
			TsmRecorder.Initialise();
		}
	} // Initialise

	public static TsmIntQueue GetIntQueue() {
		return moQueues[0];
	}

	/// <summary>
	/// Adds a thread's queue; its place after the supervisor's own is the thread's sequence number.
	/// </summary>
	internal static int AddIntQueue(TsmIntQueue oQueue) {
		lock (moLock) {
			moQueues.Add(oQueue);
			return moQueues.Count - 1;
		}
	} // AddIntQueue

	/// <summary>
	/// A state registers its natives on entry and withdraws them on exit; a negative id names the
	/// native of its absolute value.
	/// </summary>
	public static void NativeEntry(TsmClass oOwner, int[] aNatives) {
		lock (moLock) {
			foreach (int iNative in aNatives) moNatives.Add(new KeyValuePair<TsmClass, int>(oOwner, iNative));
		}
	} // NativeEntry

	public static void NativeExit(TsmClass oOwner, int[] aNatives) {
		lock (moLock) {
			foreach (int iNative in aNatives) moNatives.Remove(new KeyValuePair<TsmClass, int>(oOwner, iNative));
		}
	} // NativeExit

	/// <summary>
	/// Ends the current run: the state it reaches is counted but not explored further.
	/// </summary>
	public static void Abandon() {
		mbAbandon = true;
		Tsm.Log(2, "Run abandoned");
	} // Abandon

	/// <summary>
	/// Delivers every queued trigger first, so the start is a resting state. From each state
	/// reached it fires each registered native, delivers the queued triggers until all queues are
	/// empty and names the state reached by the classes' snapshots; a state not seen before is
	/// explored in turn. The way back to a state is a reset of every class and a replay of the
	/// natives that led there.
	/// </summary>
	public static void Verify() {
		lock (moLock) {
			Deliver();
			HashSet<string> oSeen = new HashSet<string>();
			Queue<List<KeyValuePair<TsmClass, int>>> oTodo = new Queue<List<KeyValuePair<TsmClass, int>>>();
			string sRoot = Snap();
			oSeen.Add(sRoot);
			miStates = 1;
			Tsm.Log(2, "State 1: " + sRoot);
			if (!mbAbandon) oTodo.Enqueue(new List<KeyValuePair<TsmClass, int>>());
			bool bThere = true;
			while (0 < oTodo.Count) {
				List<KeyValuePair<TsmClass, int>> oPath = oTodo.Dequeue();
				if (!bThere) Replay(oPath);
				KeyValuePair<TsmClass, int>[] aNatives = moNatives.ToArray();
				for (int i = 0; i < aNatives.Length; i++) {
					if (0 < i) Replay(oPath);
					mbAbandon = false;
					Fire(aNatives[i]);
					Deliver();
					string sState = Snap();
					if (oSeen.Add(sState)) {
						miStates++;
						Tsm.Log(2, "State " + miStates + ": " + sState);
						if (!mbAbandon) {
							List<KeyValuePair<TsmClass, int>> oNext = new List<KeyValuePair<TsmClass, int>>(oPath);
							oNext.Add(aNatives[i]);
							oTodo.Enqueue(oNext);
						}
					}
				}
				bThere = false;
			}
			foreach (TsmIntQueue oQueue in moQueues) oQueue.Clear();
		}
	} // Verify

	/// <summary>
	/// Back to the start (every class reset, the queues emptied), then the natives of the path
	/// again, with the recorder muted.
	/// </summary>
	static void Replay(List<KeyValuePair<TsmClass, int>> oPath) {
		TsmRecorder.mbMute = true;
		mbAbandon = false;
		foreach (TsmIntQueue oQueue in moQueues) oQueue.Clear();
		foreach (TsmClass oClass in moClasses) oClass.TsmReset1();
		moNatives.Clear();
		foreach (TsmClass oClass in moClasses) oClass.TsmReset2();
		Deliver();
		foreach (KeyValuePair<TsmClass, int> oNative in oPath) {
			Fire(oNative);
			Deliver();
		}
		TsmRecorder.mbMute = false;
	} // Replay

	static void Fire(KeyValuePair<TsmClass, int> oNative) {
		if (!TsmRecorder.mbMute) miNatives++;
		moCurrent = oNative.Key;
		oNative.Key.ExecuteNative(Math.Abs(oNative.Value));
		moCurrent = null;
	} // Fire

	/// <summary>
	/// Delivers the queued triggers, the supervisor's queue first, then each thread's, until all
	/// are empty or the run is abandoned.
	/// </summary>
	static void Deliver() {
		bool bAny = true;
		while (bAny && !mbAbandon) {
			bAny = false;
			foreach (TsmIntQueue oQueue in moQueues) {
				while (!mbAbandon && oQueue.Deliver()) {
					bAny = true;
					if (!TsmRecorder.mbMute) miTriggers++;
				}
			}
		}
	} // Deliver

	static string Snap() {
		StringBuilder str = new StringBuilder();
		foreach (TsmClass oClass in moClasses) str.Append(oClass.TsmSnap());
		return str.ToString();
	} // Snap

	public static void Summary() {
		Tsm.Log("*** Summary ***");
		Tsm.Log("States: " + miStates);
		Tsm.Log("Natives fired: " + miNatives);
		Tsm.Log("Triggers delivered: " + miTriggers);
		TsmRecorder.Summary();
	} // Summary

	public static void Terminate() {
		lock (moLock) {
			foreach (TsmIntQueue oQueue in moQueues) oQueue.Clear();
			moNatives.Clear();
		}
	} // Terminate
} // class TsmSupervisor
} // namespace
