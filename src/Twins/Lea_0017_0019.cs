/*
 * The Idle leaf of OracleFsm. It reacts only to Ask on port 15 with command 1, which requests
 * transition 22 to Asked and marks the trigger taken. As the target of transitions 21 and 23, it
 * runs its entry and Initial. As the source of 22, it only reports that it reacted. Its Initial
 * answers OK, so the machine rests here.
 */
using System;
using System.Linq;
using TsmRTE;

namespace Twins
{
	public					class			Lea_0017_0019					: TsmLeaf
	{
		public							Lea_0017_0019					(TsmBase oParent)
		{
			TsmName						= "Idle";
			TsmParent					= oParent;
			mNrTransitions				= 1;
			mTransitions				= new TsmTransition[1];
			mTransitions[0]				= new TsmTransition(22, "( OracleFsm >> Idle ) => ( OracleFsm >> Asked ) : Pythia->Ask");
		}
		public		override 			void		Initial							(TsmHandler oHandler)
		{
			// OK means the machine stays in Idle, unlike Asked, whose Initial moves straight on.
			oHandler.Action		= TsmHandlerAction.OK;

		}
		public					void Tra_0017_0021					(TsmHandler oHandler)
		{
			AtEntry(oHandler);
			Initial(oHandler);
		}
		public					void Tra_0017_0023					(TsmHandler oHandler)
		{
			AtEntry(oHandler);
			Initial(oHandler);
		}
		public					void Pythia___Ask					(string		sAsk,
																	 TsmHandler	oHandler)
		{
			oHandler.Action				= TsmHandlerAction.TRANSITION;
			oHandler.Index				= 22;
			// Setting bTaken stops TsmCompound from running its fallback and TsmFsm from recording
			// the trigger as unhandled.
			oHandler.bTaken				= true;
			mTransitions[0].bVisit		= true;
		}
		public		override 			void		AtEntry							(TsmHandler oHandler)
		{
			bVisit						= true;
		}
		public		override			TsmProspect	GetProspect						(int PortId,
																						 int Command)
		{
			// This matches ExecuteTrigger: only port 15 with command 1 is OK, and everything else
			// is NOK.
			switch (PortId)
			{
			case 15:
				switch (Command)
				{
				case 1 /* Pythia::Ask */:
					return TsmProspect.OK;
				}
				break;
			}
			return TsmProspect.NOK;
		}
		public		override 			void		ExecuteTrigger					(TsmHandler oHandler)
		{
			switch (oHandler.Trigger.PortId)
			{
			case 15:
				switch (oHandler.Trigger.Command)
				{
				case 1 /* Pythia::Ask */:
				{
					// Port 15 with command 1 is expected to carry an Ask trigger; another type
					// fails the cast.
					TsmTrigger_IOracle___Ask oT = (TsmTrigger_IOracle___Ask)oHandler.Trigger;
					Pythia___Ask(oT.sAsk, oHandler);
					break;
				}
				default:
					// The trigger is not taken, so bTaken stays as it was.
					oHandler.Action				= TsmHandlerAction.NOK;
					break;
				}
				break;
			default:
				oHandler.Action					= TsmHandlerAction.NOK;
				break;
			}
		}
		public		override			bool		ExecuteTransition				(TsmHandler oHandler)
		{
			bool		bReact			= false;

			switch (oHandler.Index)
			{
			case 21 /* InitialState => Idle */:
				Tra_0017_0021(oHandler);
				break;
			case 23 /* Asked => Idle */:
				Tra_0017_0023(oHandler);
				break;
			case 22 /* Idle => Asked : Pythia->Ask */:
				bReact			= true;
				break;
			default:
				throw new TsmException("Unknown Index " + oHandler.Index);
			}
			return bReact;
		}
	}
}
