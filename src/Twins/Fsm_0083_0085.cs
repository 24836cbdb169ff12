/*
 * Top machine OracleClientPsm with the single region Reg_0085_0086; its AtEntry only sets the
 * visit flag.
 */
namespace Twins
{
	public class Fsm_0083_0085 : TsmRTE.TsmFsm
	{
		private Reg_0085_0086 oReg_0085_0086;

		public Fsm_0083_0085(TsmRTE.TsmBase oParent)
		{
			TsmName = "OracleClientPsm";
			TsmParent = oParent;
			oReg_0085_0086 = new Reg_0085_0086(this);
			mRegions.Add(oReg_0085_0086);
			mNrTransitions=0;
		}

		public override void AtEntry(TsmRTE.TsmHandler oHandler)
		{
			bVisit=true;
		}
	}
}
