using System.Collections.Generic;

namespace TsmRTE {
/// <summary>
/// Records what the model does: calls and natives as lines of the sequence file, and the faults
/// (unhandled triggers, unvisited states and transitions, rendezvous out of turn) with their counts
/// for the summary. While the supervisor replays a path it is muted, so each step counts once.
/// </summary>
public static class TsmRecorder
{
	internal static bool mbMute = false;
	internal static SortedDictionary<string, int> moUnhandled = new SortedDictionary<string, int>();
	internal static SortedDictionary<string, int> moUnvisitedStates = new SortedDictionary<string, int>();
	internal static SortedDictionary<string, int> moUnvisitedTransitions = new SortedDictionary<string, int>();
	internal static SortedDictionary<string, int> moSyncReturnErrors = new SortedDictionary<string, int>();

	internal static void Initialise() {
		mbMute = false;
		moUnhandled.Clear();
		moUnvisitedStates.Clear();
		moUnvisitedTransitions.Clear();
		moSyncReturnErrors.Clear();
	} // Initialise

	public static void AddCall(string sCall, TsmClass oSource, TsmPort oMessager) {
		if (mbMute) return;
		string sLine = "Call," + SeqId(oSource) + "," + SeqId(oMessager.Target) + "," + sCall;
		Tsm.Seq(sLine);
		Tsm.Log(3, sLine);
	} // AddCall

	/// <summary>
	/// A native runs within the class the supervisor fired it on, its source and target.
	/// </summary>
	public static void AddNative(string sNative) {
		if (mbMute) return;
		int iId = SeqId(TsmSupervisor.moCurrent);
		string sLine = "Native," + iId + "," + iId + "," + sNative;
		Tsm.Seq(sLine);
		Tsm.Log(3, sLine);
	} // AddNative

	public static void UnhandledFunction(string sFunction) {
		if (!mbMute) Count(moUnhandled, sFunction);
	}
	public static void UnvisitedState(string sState) {
		Count(moUnvisitedStates, sState);
	}
	public static void UnvisitedTransition(string sState, string sFromTo) {
		Count(moUnvisitedTransitions, sState + " " + sFromTo);
	}
	public static void SyncReturnError(string sError) {
		if (!mbMute) Count(moSyncReturnErrors, sError);
	}

	static int SeqId(TsmClass oClass) {
		return (null == oClass) ? 0 : oClass.SeqId;
	}
	static void Count(SortedDictionary<string, int> oCounts, string sKey) {
		lock (oCounts) {
			int iCount;
			oCounts.TryGetValue(sKey, out iCount);
			oCounts[sKey] = iCount + 1;
		}
	} // Count

	internal static void Summary() {
		Write("Unhandled triggers", moUnhandled);
		Write("Unvisited states", moUnvisitedStates);
		Write("Unvisited transitions", moUnvisitedTransitions);
		Write("Sync-return errors", moSyncReturnErrors);
	} // Summary

	static void Write(string sTitle, SortedDictionary<string, int> oCounts) {
		Tsm.Log(sTitle + ": " + oCounts.Count);
		foreach (KeyValuePair<string, int> oEntry in oCounts) {
			Tsm.Log("  " + oEntry.Value + " x " + oEntry.Key);
		}
	} // Write
} // class TsmRecorder
} // namespace
