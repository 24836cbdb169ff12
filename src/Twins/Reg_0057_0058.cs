/*
 * The only region of ActorFsm, holding an initial pseudo-state and compound state CS_60. Initial
 * clears the final flag and enters the pseudo-state. Transition 79 makes CS_60 current and runs
 * the handler on it. GetProspect accepts the port ids that Cla_0051_0053 assigns in TsmInitialise.
 */
using System;
using System.Linq;
using TsmRTE;

namespace Twins
{
	public class Reg_0057_0058				: TsmRegion
	{
		public				Reg_0057_0058 (TsmBase oParent)
		{
			TsmName			= "";
			TsmParent		= oParent;
			oIni_0058_0059	= new Ini_0058_0059(this);
			oCom_0058_0060	= new Com_0058_0060(this);
			mNrStates		= 2;
			mStates			= new TsmState[mNrStates];
			mStates[0]		= oIni_0058_0059;
			mStates[1]		= oCom_0058_0060;
		}

		public				override void	Initial			(TsmHandler oHandler)
		{
			// The final flag is cleared on every entry, so a re-entered region starts out not
			// final.
			mbFinal				= false;
			oHandler.Action		= TsmHandlerAction.ENTER;
			oIni_0058_0059.ExecuteHandler(oHandler);
		}

		public				void Tra_0058_0079			(TsmHandler oHandler)
		{
			// CS_60 becomes current before its handler runs.
			mCurrentState	= oCom_0058_0060;
			mCurrentState.ExecuteHandler(oHandler);
		}

		public				override TsmProspect	GetProspect(int PortId, int Command)
		{
			switch (PortId)
			{
			// Port 54 accepts commands 2 and 3, and port 56 accepts command 4; every other pair is
			// NOK.
			case 54:
				switch (Command)
				{
				case 2:
					return TsmProspect.OK;
				case 3:
					return TsmProspect.OK;
				}
				break;
			case 56:
				switch (Command)
				{
				case 4:
					return TsmProspect.OK;
				}
				break;
			}
			return TsmProspect.NOK;
		}

		public				override bool	ExecuteTransition	(TsmHandler oHandler)
		{
			bool						bReact			= false;

			switch (oHandler.Index)
			{
			case 79:
				Tra_0058_0079(oHandler);
				break;
			default:
				throw new TsmException("Unknown Index " + oHandler.Index);
			}
			return bReact;
		}
		private							Ini_0058_0059	oIni_0058_0059;
		private							Com_0058_0060	oCom_0058_0060;
	}
}
