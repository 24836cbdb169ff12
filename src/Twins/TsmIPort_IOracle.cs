/*
 * Sending side of IOracle. Ask packs its text in a command-1 trigger and stamps this port's id. It
 * flags the trigger foreign when no Source was set, records the call, and passes it to Messager.
 */
namespace Twins
{
	public class TsmIPort_IOracle : TsmRTE.TsmInterfacePort, IOracle
	{
		public TsmIPort_IOracle(TsmRTE.TsmBase oParent)
		{
			TsmName = "IOracle";
			TsmParent = oParent;
		}
		public virtual void Ask(string sAsk)
		{
			TsmRTE.TsmTrigger oTrigger=new TsmTrigger_IOracle___Ask(sAsk );
			TsmRTE.TsmRecorder.AddCall("Ask",Source,Messager);
			oTrigger.PortId=PortId;
			oTrigger.IsForeign=(Source==null);
			Messager.Handle(oTrigger);
		}
	}
}
