namespace TsmRTE {
/// <summary>
/// Outcome of a step, one bit each, so that the results of parallel regions can be OR-ed into one.
/// A new handler holds none.
/// </summary>
public static class TsmHandlerAction
{
	public const int NOK			= 0x0001;
	public const int OK				= 0x0002;
	public const int GUARD			= 0x0004;
	public const int FINAL			= 0x0008;
	public const int TRANSITION		= 0x0010;
	public const int TACTRANSITION	= 0x0020;
	public const int ENTER			= 0x0040;
	public const int INITIAL		= 0x0080;
	public const int ENTRYPOINT		= 0x0100;
	public const int EXITPOINT		= 0x0200;
	public const int QUIT			= 0x0400;
} // class TsmHandlerAction

/// <summary>
/// Whether a state can take a trigger: NOK refuses it, OK takes it, ANY takes it only when no other
/// region has claimed it with OK. Prospects merge with |=.
/// </summary>
[System.Flags]
public enum TsmProspect
{
	NOK		= 0,
	OK		= 1,
	ANY		= 2
} // enum TsmProspect

/// <summary>
/// Carries one step through the states: the class that owns the machine, the trigger (none for
/// entry), the action asked for and the transition index it names.
/// </summary>
public class TsmHandler
{
	public TsmClass Owner = null;
	public TsmTrigger Trigger = null;
	public int Action = 0;
	public int Index = 0;
	public bool bTaken = false;
	public TsmProspect Prospect = TsmProspect.NOK;
	public TsmSubFsm TacSubFsm = null;

	public TsmHandler() {
	}
	public TsmHandler(TsmClass oOwner) {
		Owner = oOwner;
	}
	public TsmHandler(TsmClass oOwner, TsmTrigger oTrigger) {
		Owner = oOwner;
		Trigger = oTrigger;
	}
} // class TsmHandler
} // namespace
