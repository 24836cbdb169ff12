/*
 * Carries one call as data: the target port and command, whether the sending port had no Source,
 * and a rendezvous state that Ready moves from WAIT to READY.
 */
namespace TsmRTE
{
	public class TsmTrigger
	{
		public int PortId;
		public int Command;
		public TsmRvState RvState=TsmRvState.IDLE;
		public bool IsForeign=false;
		public TsmTrigger(int iCmd)
		{
			Command=iCmd;
		}
		public void Ready()
		{
			// Only WAIT is a legal state before Ready; IDLE or READY is reported as an error and
			// left unchanged.
			switch(RvState)
			{
			case TsmRvState.IDLE:
				TsmRecorder.SyncReturnError("**** RENDEZ-VOUS IDLE ");
				break;
			case TsmRvState.WAIT:
				RvState=TsmRvState.READY;
				break;
			case TsmRvState.READY:
				TsmRecorder.SyncReturnError("**** RENDEZ-VOUS READY ");
				break;
			}
		}
		public string Snap()
		{
			// Example: PortId 84 and Command 4 give " 84.4".
			return " "+PortId+"."+Command;
		}
	}
}
