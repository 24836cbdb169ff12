namespace TsmRTE {
/// <summary>
/// Messager of a port: hands the triggers of calls on the port to its Target class.
/// </summary>
public abstract class TsmPort
{
	TsmClass moTarget = null;

	public TsmClass Target {
		get { return moTarget; }
		set { moTarget = value; }
	}
	public abstract void Handle(TsmTrigger oTrigger);

	public void SetProxyUser(TsmProxyUser oProxyUser) {
		moTarget.SetProxyUser(oProxyUser);
	}
} // class TsmPort

/// <summary>
/// Port of a passive class: queues the trigger on the IntQueue it got at connection, that of its
/// component's thread or the supervisor's.
/// </summary>
public class TsmPCPort: TsmPort
{
	TsmIntQueue moIntQueue = null;

	public TsmIntQueue IntQueue {
		get { return moIntQueue; }
		set { moIntQueue = value; }
	}
	public override void Handle(TsmTrigger oTrigger) {
		moIntQueue.Put(oTrigger, Target);
	}
} // class TsmPCPort

/// <summary>
/// Port of an active component: queues the trigger on its thread's queue.
/// </summary>
public class TsmACPort: TsmPort
{
	TsmThread moThread = null;

	public TsmThread Thread {
		get { return moThread; }
		set { moThread = value; }
	}
	public override void Handle(TsmTrigger oTrigger) {
		moThread.IntQueue.Put(oTrigger, Target);
	}
} // class TsmACPort

/// <summary>
/// Synchronous port: the Target takes the trigger at once, within the caller's step.
/// </summary>
public class TsmPSPort: TsmPort
{
	public override void Handle(TsmTrigger oTrigger) {
		Target.ExecuteTrigger(oTrigger);
	}
} // class TsmPSPort
} // namespace
