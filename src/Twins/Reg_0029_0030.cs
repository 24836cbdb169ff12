/*
 * Sole region of TwinMockFsm, holding the pseudo-state Ini_0030_0031 and the composite state
 * Com_0030_0032. Initial clears the final flag and sends ENTER to the pseudo-state. Transition 47
 * then makes Com_0030_0032 current and hands it the same handler. GetProspect lists what the
 * region can accept: native commands 38 and 46, and commands 2 and 3 on port 27, the id
 * Cla_0024_0026 gives rp_In2.
 */
namespace Twins
{
	public class Reg_0029_0030 : TsmRTE.TsmRegion
	{
		private Ini_0030_0031 oIni_0030_0031;
		private Com_0030_0032 oCom_0030_0032;

		public Reg_0029_0030(TsmRTE.TsmBase oParent)
		{
			TsmName = "";
			TsmParent = oParent;
			oIni_0030_0031 = new Ini_0030_0031(this);
			oCom_0030_0032 = new Com_0030_0032(this);
			mNrStates = 2;
			mStates = new TsmRTE.TsmState[mNrStates];
			mStates[0] = oIni_0030_0031;
			mStates[1] = oCom_0030_0032;
		}

		public override void Initial(TsmRTE.TsmHandler oHandler)
		{
			// Reset on every start, so a region that finished earlier can be entered again.
			mbFinal=false;
			oHandler.Action = TsmRTE.TsmHandlerAction.ENTER;
			oIni_0030_0031.ExecuteHandler(oHandler);
		}

		public void Tra_0030_0047(TsmRTE.TsmHandler oHandler)
		{
			mCurrentState = oCom_0030_0032;
			// The same handler, still carrying index 47, reaches Com_0030_0032, whose
			// ExecuteTransition accepts 47.
			mCurrentState.ExecuteHandler(oHandler);
		}
		public override TsmRTE.TsmProspect GetProspect(int PortId, int Command)
		{
			switch(PortId) {
			case TsmRTE.TsmClass.NativePortId:
				switch(Command) {
				case 38:
					return TsmRTE.TsmProspect.OK;
				case 46:
					return TsmRTE.TsmProspect.OK;
				}
				break;
			case 27:
				switch(Command) {
				case 2:
					return TsmRTE.TsmProspect.OK;
				case 3:
					return TsmRTE.TsmProspect.OK;
				}
				break;
			}
			return TsmRTE.TsmProspect.NOK;
		}
		public override bool ExecuteTransition(TsmRTE.TsmHandler oHandler)
		{
			bool bLoopBreaker=false;
			switch(oHandler.Index)
			{
			case 47:
				Tra_0030_0047(oHandler);
				break;
			default:
				// Only index 47 leads anywhere in this region; any other index throws.
				throw new TsmRTE.TsmException("Unknown Index "+oHandler.Index);
			}
			return bLoopBreaker;
		}
	}
}
