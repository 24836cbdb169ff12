/*
 * Sending side of ICbOracle. CbReply wraps its text in a command-4 trigger and stamps it with this
 * port's id. It flags the trigger foreign when no Source was set, records the call, and hands the
 * trigger to Messager.
 */
namespace Twins
{
	public class TsmIPort_ICbOracle : TsmRTE.TsmInterfacePort, ICbOracle
	{
		public TsmIPort_ICbOracle(TsmRTE.TsmBase oParent)
		{
			TsmName = "ICbOracle";
			TsmParent = oParent;
		}
		public virtual void CbReply(string sReply)
		{
			TsmRTE.TsmTrigger oTrigger=new TsmTrigger_ICbOracle___CbReply(sReply );
			TsmRTE.TsmRecorder.AddCall("CbReply",Source,Messager);
			oTrigger.PortId=PortId;
			oTrigger.IsForeign=(Source==null);
			// Messager and PortId must already be set by the owning class's TsmInitialise; a null
			// Messager throws here.
			Messager.Handle(oTrigger);
		}
	}
}
