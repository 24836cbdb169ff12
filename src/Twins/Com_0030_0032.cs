/*
 * Composite state CS_32 holding the regions Reg_0032_0033 and Reg_0032_0040. It accepts only
 * transition index 47; on that index it marks itself visited and then runs Initial.
 */
namespace Twins
{
	public class Com_0030_0032 : TsmRTE.TsmCompound
	{
		private Reg_0032_0033 oReg_0032_0033;
		private Reg_0032_0040 oReg_0032_0040;

		public Com_0030_0032(TsmRTE.TsmBase oParent)
		{
			TsmName = "CS_32";
			TsmParent = oParent;
			oReg_0032_0033 = new Reg_0032_0033(this);
			oReg_0032_0040 = new Reg_0032_0040(this);
			mRegions.Add(oReg_0032_0033);
			mRegions.Add(oReg_0032_0040);
			mNrTransitions=0;
		}

		public void Tra_0030_0047(TsmRTE.TsmHandler oHandler)
		{
			// Entry comes first so the visit flag is set before Initial runs.
			AtEntry(oHandler);
			Initial(oHandler);
		}

		public override void AtEntry(TsmRTE.TsmHandler oHandler)
		{
			bVisit=true;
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
				// Any index other than 47 is not a transition into this state and throws.
				throw new TsmRTE.TsmException("Unknown Index "+oHandler.Index);
			}
			return bLoopBreaker;
		}
	}
}
