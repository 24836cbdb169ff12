/*
 * Wraps the single state machine Fsm_0026_0029 as a model class, with provided port rp_In2 and
 * required port pp_Out2, both TsmIPort_ICbTwin. TsmInitialise gives rp_In2 port id 27 and this
 * class's TsmPCPort as messager. TsmConnect aims that messager at this class and the supplied
 * queue. TsmPrepare sends ENTER to the machine. Later triggers go through ExecuteTrigger.
 * Function_1007 and Function_1008 send a question and an answer out on pp_Out2.
 */
namespace Twins
{
	public class Cla_0024_0026 : TsmRTE.TsmClass
	{
		private Fsm_0026_0029 oFsm_0026_0029;
		private TsmIPort_ICbTwin TsmPI__rp_In2;
		private TsmIPort_ICbTwin pp_Out2;
		private TsmRTE.TsmPCPort mPCMessager;
		private string sQuestion;
		private string sAnswer;

		public Cla_0024_0026(TsmRTE.TsmBase oParent,string sInstanceName)
		{
			TsmName = sInstanceName;
			TsmParent = oParent;
			oFsm_0026_0029 = new Fsm_0026_0029(this);
			TsmPI__rp_In2 = new TsmIPort_ICbTwin(this);
			mPCMessager = new TsmRTE.TsmPCPort();
			// oFsms lists the machines of this class; here there is exactly one.
			oFsms = new TsmRTE.TsmFsm[1];
			oFsms[0] = oFsm_0026_0029;
		}

		public override TsmRTE.TsmInterfacePort GetProvidedInterface(string sPortName)
		{
			switch(sPortName)
			{
			case "rp_In2":
				return TsmPI__rp_In2;
			}
			// Any other port name is a wiring error and fails at once, with the model path in the
			// message.
			throw new TsmRTE.TsmException("No port '"+sPortName+"' @ ( Xmi > Data > Repository > Twin > TwinMock > TwinMockClass )");
		}

		public override void SetRequiredInterface(string sPortName,TsmRTE.TsmInterfacePort oProvidedInterface)
		{
			switch(sPortName)
			{
			case "pp_Out2":
				// The cast throws if the supplied port is not a TsmIPort_ICbTwin; Source then
				// records this class as the caller on that port.
				pp_Out2 = (TsmIPort_ICbTwin)oProvidedInterface;
				pp_Out2.Source = this;
				return;
			}
			throw new TsmRTE.TsmException("No port '"+sPortName+"' @ ( Xmi > Data > Repository > Twin > TwinMock > TwinMockClass )");
		}
		public override void ExecuteTrigger(TsmRTE.TsmTrigger oTrigger)
		{
			// SnapCall holds the trigger's " port.command" text only while the machine runs; both
			// snap fields are cleared afterwards.
			SnapCall = oTrigger.Snap();
			TsmRTE.TsmHandler oHandler = new TsmRTE.TsmHandler(this, oTrigger);
			oFsm_0026_0029.ExecuteTriggerFsm(oHandler);
			SnapCall="";
			SnapState=null;
		}

		public void Function_1007(TsmRTE.TsmHandler oHandler)
		{
			// Throws NullReferenceException if pp_Out2 was never wired through
			// SetRequiredInterface.
			pp_Out2.CbQuestion("My question?");
		}
		public void Function_1008(TsmRTE.TsmHandler oHandler)
		{
			pp_Out2.CbAnswer("My answer!");
		}
		public override void TsmInitialise(object oObject)
		{
			TsmPI__rp_In2.PortId = 27;
			TsmPI__rp_In2.Messager = mPCMessager;
		}
		public override void TsmConnect(object oObject)
		{
			mPCMessager.Target = this;
			// oObject must be a TsmIntQueue, or the cast throws.
			mPCMessager.IntQueue = (TsmRTE.TsmIntQueue)oObject;
		}

		public override void TsmPrepare(object oObject)
		{
			// A handler built without a trigger and set to ENTER asks the machine to enter its
			// initial configuration.
			TsmRTE.TsmHandler oHandler = new TsmRTE.TsmHandler(this);
			oHandler.Action = TsmRTE.TsmHandlerAction.ENTER;
			oFsm_0026_0029.ExecuteHandler(oHandler);
		}

	}
}
