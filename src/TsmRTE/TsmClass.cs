/*
 * Base class for a runtime object that owns an array of state machines and receives triggers. The
 * lifecycle hooks and port methods are virtual for subclasses to override. ExecuteNative wraps a
 * bare command in a trigger and passes it to ExecuteTrigger. TsmReset1 runs each machine's exit
 * and TsmReset2 re-runs its Initial, so Reset1 comes before Reset2. TsmSnap caches the state text
 * in SnapState until it is set back to null, then appends SnapCall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TsmRTE
{
	public class TsmClass					: TsmBase
	{
		/// <summary>
		/// Triggers built by ExecuteNative carry this port id so they can be told apart from calls
		/// arriving on an interface port.
		/// </summary>
		public const int						NativePortId	= -1;
		public				TsmFsm[]			oFsms			= null;
		public				int					SeqId;
		public				bool				IsMock			= false;
		public				string				SnapState		= null;
		public				string				SnapCall		= "";

		public		virtual	void				SetProxyUser	(TsmProxyUser oProxyUser)
		{
		}
		public		virtual	TsmInterfacePort	GetProvidedInterface
															(string sPortName)
		{
			// The base has no ports, so a subclass that exposes any must override this; otherwise
			// any lookup throws.
			throw new TsmException(String.Format("9500: GetProvidedInterface should be overridden for '{0}' @ '{1}", sPortName, this));
		}
		public		virtual	void				SetRequiredInterface
															(string sPortName,
															 TsmInterfacePort oProvidedInterface)
		{
			throw new TsmException(String.Format("9510: SetRequiredInterface should be overridden for '{0}' @ '{1}", sPortName, this));
		}
		public		virtual	void				ExecuteTrigger
															(TsmTrigger oTrigger)
		{
		}
		public					void			ExecuteNative	(int iCmd)
		{
			TsmTrigger				oTrigger		= new TsmTrigger(iCmd);
			oTrigger.PortId							= NativePortId;
			ExecuteTrigger(oTrigger);
		}
		public		virtual	void				TsmInitialise	(object oObject)
		{
		}
		public		virtual	void				TsmConnect		(object oObject)
		{
		}
		public		virtual	void				TsmPrepare		(object oObject)
		{
		}
		public		virtual	void				TsmRun			(object oObject)
		{
		}
		public		virtual	void				TsmHalt			(object oObject)
		{
		}
		public		virtual	void				TsmCease		(object oObject)
		{
		}
		public		virtual	void				TsmDisconnect	(object oObject)
		{
		}
		public		virtual	void				TsmTerminate	(object oObject)
		{
		}
		public					void				TsmMention		(object oObject)
		{
			// oObject must be a List<TsmClass>; any other type fails the cast before this object
			// is added.
			List<TsmClass>			oLst			= (List<TsmClass>)oObject;
			oLst.Add(this);
			SeqId				= Tsm.SeqClass(FullName());
		}
		public					void				TsmReset1()
		{
			// oFsms must already be set by the subclass constructor, because the loop reads its
			// length.
			for (int i=0; i<oFsms.Count(); i++)
			{
				oFsms[i].TsmReset1(new TsmHandler(this));
			}
			// Clearing the cache makes the next TsmSnap rebuild the text from the machines' reset
			// state.
			SnapState	= null;
		}
		public					void				TsmReset2()
		{
			for (int i=0; i<oFsms.Count(); i++)
			{
				oFsms[i].TsmReset2(new TsmHandler(this));
			}
		}
		public					string				TsmSnap()
		{
			// The cached text is reused until something sets SnapState to null. For example, name
			// "A" with one machine whose snap is ":[F:]" gives "{A/:[F:]}".
			if (SnapState == null)
			{
				StringBuilder			str				= new StringBuilder();
				str.Append("{" + TsmName);
				for (int i=0; i<oFsms.Count(); i++)
				{
					str.Append("/" + oFsms[i].TsmSnap());
				}
				SnapState		= str.ToString() + "}";
			}
			return SnapState + SnapCall;
		}
		public		virtual	void				TsmCheckVisit()
		{
			for (int i=0; i<oFsms.Count(); i++)
			{
				oFsms[i].TsmCheckVisit();
			}
		}
	}

}
