/*
 * Client side of the oracle protocol, wrapping Fsm_0083_0085. It sends Ask through the required
 * port Port and receives replies on the provided port of the same name. TsmInitialise gives the
 * provided port id 84 and this class's TsmPCPort. TsmConnect aims that messager at this class and
 * the supplied queue, and TsmPrepare enters the machine. Id 84 is also the port the Asking state
 * tests for CbReply.
 */
namespace Twins
{
	public class Cla_0082_0083 : TsmRTE.TsmProtocolClass
	{
		private Fsm_0083_0085 oFsm_0083_0085;
		private TsmIPort_IOracle Port;
		private TsmIPort_ICbOracle TsmPI__Port;
		private TsmRTE.TsmPCPort mPCMessager;
		private string sAsk="Question";

		public Cla_0082_0083(TsmRTE.TsmBase oParent,string sInstanceName)
		{
			TsmName = sInstanceName;
			TsmParent = oParent;
			oFsm_0083_0085 = new Fsm_0083_0085(this);
			TsmPI__Port = new TsmIPort_ICbOracle(this);
			mPCMessager = new TsmRTE.TsmPCPort();
			oFsms = new TsmRTE.TsmFsm[1];
			oFsms[0] = oFsm_0083_0085;
		}

		public override TsmRTE.TsmInterfacePort GetProvidedInterface(string sPortName)
		{
			switch(sPortName)
			{
			case "Port":
				return TsmPI__Port;
			}
			throw new TsmRTE.TsmException("No port '"+sPortName+"' @ ( Xmi > Data > Protocols > OracleProtocol > OracleClient )");
		}

		public override void SetRequiredInterface(string sPortName,TsmRTE.TsmInterfacePort oProvidedInterface)
		{
			switch(sPortName)
			{
			case "Port":
				// The cast throws unless the port is a TsmIPort_IOracle. Setting Source makes Ask
				// triggers from here non-foreign.
				Port = (TsmIPort_IOracle)oProvidedInterface;
				Port.Source = this;
				return;
			}
			throw new TsmRTE.TsmException("No port '"+sPortName+"' @ ( Xmi > Data > Protocols > OracleProtocol > OracleClient )");
		}
		public override void ExecuteTrigger(TsmRTE.TsmTrigger oTrigger)
		{
			SnapCall = oTrigger.Snap();
			TsmRTE.TsmHandler oHandler = new TsmRTE.TsmHandler(this, oTrigger);
			oFsm_0083_0085.ExecuteTriggerFsm(oHandler);
			SnapCall="";
			SnapState=null;
		}

		public void Function_1009(TsmRTE.TsmHandler oHandler)
		{
			// Called from Reg_0085_0086 on the Idle to Asking transition; sends sAsk ("Question")
			// on Port, which must already be wired.
			Port.Ask(sAsk);
		}
		public override void TsmInitialise(object oObject)
		{
			// 84 must match the port id tested in Lea_0086_0089 and Reg_0085_0086, or CbReply
			// triggers are refused there.
			TsmPI__Port.PortId = 84;
			TsmPI__Port.Messager = mPCMessager;
		}
		public override void TsmConnect(object oObject)
		{
			mPCMessager.Target = this;
			mPCMessager.IntQueue = (TsmRTE.TsmIntQueue)oObject;
		}

		public override void TsmPrepare(object oObject)
		{
			TsmRTE.TsmHandler oHandler = new TsmRTE.TsmHandler(this);
			oHandler.Action = TsmRTE.TsmHandlerAction.ENTER;
			oFsm_0083_0085.ExecuteHandler(oHandler);
		}

	}
}
