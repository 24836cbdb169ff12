/*
 * Top machine TwinMockFsm with the single region Reg_0029_0030; its AtEntry only sets the visit
 * flag.
 */
namespace Twins
{
	public class Fsm_0026_0029 : TsmRTE.TsmFsm
	{
		private Reg_0029_0030 oReg_0029_0030;

		public Fsm_0026_0029(TsmRTE.TsmBase oParent)
		{
			TsmName = "TwinMockFsm";
			TsmParent = oParent;
			oReg_0029_0030 = new Reg_0029_0030(this);
			mRegions.Add(oReg_0029_0030);
			mNrTransitions=0;
		}

		public override void AtEntry(TsmRTE.TsmHandler oHandler)
		{
			bVisit=true;
		}
	}
}
