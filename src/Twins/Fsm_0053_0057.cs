/*
 * The actor's top machine "ActorFsm", with one region; its entry only marks it visited.
 */
using TsmRTE;

namespace Twins
{
	public class Fsm_0053_0057				: TsmFsm
	{
		public				Fsm_0053_0057	(TsmBase oParent)
		{
			TsmName				= "ActorFsm";
			TsmParent			= oParent;
			oReg_0057_0058		= new Reg_0057_0058(this);
			mRegions.Add(oReg_0057_0058);
			mNrTransitions		= 0;
		}
		public				override void	AtEntry				(TsmHandler oHandler)
		{
			bVisit				= true;
		}
		private							Reg_0057_0058	oReg_0057_0058;
	}
}
