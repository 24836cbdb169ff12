/*
 * The initial pseudo-state of OracleFsm. Initial at once requests transition 21 to Idle and marks
 * that transition visited. ExecuteTransition accepts only that index.
 */
using System;
using System.Linq;
using TsmRTE;

namespace Twins
{
	public						class			Ini_0017_0018			: TsmPseudo
	{
		public							Ini_0017_0018	(TsmBase oParent)
		{
			TsmName					= "InitialState";
			TsmParent				= oParent;
			mNrTransitions			= 1;
			mTransitions			= new TsmTransition[1];
			mTransitions[0]			= new TsmTransition(21, "( OracleFsm >> InitialState ) => ( OracleFsm >> Idle )");
		}

		public		override 			void		Initial					(TsmHandler oHandler)
		{
			oHandler.Action				= TsmHandlerAction.TRANSITION;
			oHandler.Index				= 21 /* OracleFsm::InitialState => Idle */;
			mTransitions[0].bVisit		= true;

		}

		public		override 			void		AtEntry					(TsmHandler oHandler)
		{
			bVisit						= true;
		}

		public		override			bool		ExecuteTransition		(TsmHandler oHandler)
		{
			bool		bReact			= false;

			switch (oHandler.Index)
			{
			case 21 /* OracleFsm::InitialState => Idle */:
				// As the source of 21, this state only reports that it reacted; Lea_0017_0019
				// enters Idle for the same index.
				bReact			= true;
				break;
			default:
				throw new TsmException("Unknown Index " + oHandler.Index);
			}
			return bReact;
		}
		
	}
}
