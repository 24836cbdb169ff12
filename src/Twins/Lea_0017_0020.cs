/*
 * The Asked leaf of OracleFsm. It is entered by transition 22, and its Initial at once requests
 * transition 23 back to Idle. An Ask therefore goes Idle, then Asked, then Idle. It does not
 * override trigger handling.
 */
using System;
using System.Linq;
using TsmRTE;

namespace Twins
{
	public					class			Lea_0017_0020					: TsmLeaf
	{
		public							Lea_0017_0020					(TsmBase oParent)
		{
			TsmName						= "Asked";
			TsmParent					= oParent;
			mNrTransitions				= 1;
			mTransitions				= new TsmTransition[1];
			mTransitions[0]				= new TsmTransition(23, "( OracleFsm >> Asked ) => ( OracleFsm >> Idle )");
		}
		public		override 			void		Initial							(TsmHandler oHandler)
		{
			oHandler.Action				= TsmHandlerAction.TRANSITION;
			oHandler.Index				= 23 /* Asked => Idle */;
			mTransitions[0].bVisit		= true;

		}
		public					void Tra_0017_0022					(TsmHandler oHandler)
		{
			AtEntry(oHandler);
			Initial(oHandler);
		}
		public		override 			void		AtEntry							(TsmHandler oHandler)
		{
			bVisit						= true;
		}

		public		override			bool		ExecuteTransition				(TsmHandler oHandler)
		{
			bool		bReact			= false;

			switch (oHandler.Index)
			{
			// As the source of 23, this state only reports that it reacted; Idle does the entry.
			case 23 /* Asked => Idle */:
				bReact			= true;
				break;
			case 22 /* Idle => Asked : Pythia->Ask */:
				Tra_0017_0022(oHandler);
				break;
			default:
				throw new TsmException("Unknown Index " + oHandler.Index);
			}
			return bReact;
		}
	}
}
