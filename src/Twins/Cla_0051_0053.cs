/*
 * An actor class with one state machine. It provides the ports rp_In and rp_Oracle and requires
 * pp_Out and rp_Oracle. Calls are delivered as triggers to ExecuteTrigger, which runs them through
 * the machine. The public Function_ and Guard_ methods hold the actions and the guard, which keep
 * a question counter, send questions and answers on pp_Out and forward questions to the oracle.
 * Setup is TsmInitialise, which sets port ids and the messager, then TsmConnect, which sets the
 * target and queue, then TsmPrepare, which enters the machine.
 */
using System;
using TsmRTE;
#pragma warning disable 165,162,109

namespace Twins
{
	public class Cla_0051_0053		: TsmClass
	{
		public							Cla_0051_0053	(TsmBase oParent, string sInstanceName)
		{
			TsmName					= sInstanceName;
			TsmParent				= oParent;
			oFsm_0053_0057			= new Fsm_0053_0057(this);
			// Both provided ports are later given the same messager in TsmInitialise.
			TsmPI__rp_In			= new TsmIPort_ICbTwin							(this);
			TsmPI__rp_Oracle		= new TsmIPort_ICbOracle						(this);
			mPCMessager				= new TsmPCPort();
			oFsms					= new TsmFsm[1];
			oFsms[0]				= oFsm_0053_0057;
		}

		public		override TsmInterfacePort	GetProvidedInterface
															(string sPortName)
		{
			string						sMsg;
			switch (sPortName)
			{
			case "rp_In":
				return TsmPI__rp_In;
			case "rp_Oracle":
				return TsmPI__rp_Oracle;
			}
			sMsg					= "No port '" + sPortName +
										"' @ ( Xmi > Data > Repository > Twin > ActorComponent > ActorClass )";
			throw new TsmException(sMsg);
		}
		public		override void				SetRequiredInterface
															(string sPortName,
															 TsmInterfacePort oProvidedInterface)
		{
			string						sMsg;
			switch (sPortName)
			{
			case "pp_Out":
				pp_Out							= (TsmIPort_ICbTwin)oProvidedInterface;
				pp_Out.Source					= this;
				return;
			// The name rp_Oracle exists on both sides: the provided port is an ICbOracle port and
			// the required one is an IOracle port.
			case "rp_Oracle":
				rp_Oracle						= (TsmIPort_IOracle)oProvidedInterface;
				rp_Oracle.Source				= this;
				return;
			}
			sMsg					= "No port '" + sPortName +
										"' @ ( Xmi > Data > Repository > Twin > ActorComponent > ActorClass )";
			throw new TsmException(sMsg);
		}

		public		override void				ExecuteTrigger			(TsmTrigger oTrigger)
		{
			// SnapCall holds the current call only while the trigger runs, so a snapshot taken
			// meanwhile shows it.
			SnapCall			= oTrigger.Snap();
			TsmHandler			oHandler		= new TsmHandler(this, oTrigger);
			oFsm_0053_0057.ExecuteTriggerFsm(oHandler);
			SnapCall				= "";
			// The state may have changed, so the cached snapshot is dropped.
			SnapState			= null;
		}

		public					void	Function_1002		(TsmHandler oHandler)
		{
			NumQuestion			= 0;
		}

		public					bool	Guard_1003			()
		{
			// With the maximum of 10, this passes for 0 through 10 and fails at 11.
			return NumQuestion <= MaxNumQuestion;
		}

		public					void	Function_1004		(TsmHandler oHandler)
		{
			// For example, NumQuestion 3 gives "My question '3' ?".
			string			sQuestion		= "My question '" + NumQuestion + "' ?";
			pp_Out.CbQuestion(sQuestion);
		}

		public					void	Function_1005		(TsmHandler oHandler)
		{
			TsmSupervisor.Abandon();
		}

		public					void	Function_1006		(TsmHandler oHandler)
		{
			NumQuestion++;
		}

		public					void	Function_1014		(TsmHandler oHandler)
		{
			TsmTrigger_ICbTwin___CbQuestion
									oT				= (TsmTrigger_ICbTwin___CbQuestion)oHandler.Trigger;
			string					sQuestion		= oT.sQuestion;
			rp_Oracle.Ask(sQuestion);
		}

		public					void	Function_1015		(TsmHandler oHandler)
		{
			TsmTrigger_ICbTwin___CbAnswer
									oT				= (TsmTrigger_ICbTwin___CbAnswer)oHandler.Trigger;
			string					sAnswer			= oT.sAnswer;
			string					sMsg			= "Received answer: " + sAnswer;
			Tsm.Log(sMsg);
		}

		public					void	Function_1016		(TsmHandler oHandler)
		{
			TsmTrigger_ICbOracle___CbReply
									oT				= (TsmTrigger_ICbOracle___CbReply)oHandler.Trigger;
			string					sReply			= oT.sReply;
			pp_Out.CbAnswer(sReply);
		}

		public		override void				TsmInitialise		(object oObject)
		{
			// These ids match the ports that Reg_0057_0058.GetProspect accepts: 54 with commands 2
			// and 3, and 56 with command 4.
			TsmPI__rp_In.PortId			= 54;
			TsmPI__rp_In.Messager		= mPCMessager;
			TsmPI__rp_Oracle.PortId		= 56;
			TsmPI__rp_Oracle.Messager	= mPCMessager;
		}
		public		override void				TsmConnect			(object oObject)
		{
			mPCMessager.Target	= this;
			// oObject must be a TsmIntQueue.
			mPCMessager.IntQueue 	= (TsmIntQueue)oObject;
		}
		public		override void				TsmPrepare			(object oObject)
		{
			TsmHandler			
									oHandler		= new TsmHandler(this);
			// The machine is entered with an ENTER handler, not through a trigger.
			oHandler.Action							= TsmHandlerAction.ENTER;
			oFsm_0053_0057.ExecuteHandler(oHandler);
		}
		private							Fsm_0053_0057	oFsm_0053_0057;
		private							TsmIPort_ICbTwin					TsmPI__rp_In	;
		private							TsmIPort_ICbTwin					pp_Out			;
		private							TsmIPort_IOracle					rp_Oracle		;
		private							TsmIPort_ICbOracle					TsmPI__rp_Oracle;
		private							TsmPCPort		mPCMessager;
		private							int				NumQuestion			= 0;
		private							int				MaxNumQuestion						 = 10;
	}
}
