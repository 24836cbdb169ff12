namespace TsmRTE {
/// <summary>
/// A modelled transition: its index, its "( from ) => ( to )" text, and whether it was ever taken.
/// </summary>
public class TsmTransition
{
	public int Index;
	public string FromTo;
	public bool bVisit = false;

	public TsmTransition(int iIndex, string sFromTo) {
		Index = iIndex;
		FromTo = sFromTo;
	}
} // class TsmTransition

/// <summary>
/// Rendezvous state of a trigger: IDLE until a caller waits, WAIT while it waits, READY once
/// answered.
/// </summary>
public enum TsmRvState
{
	IDLE,
	WAIT,
	READY
} // enum TsmRvState
} // namespace
