/*
 * Holds the wiring of one interface port: the numeric id stamped on outgoing triggers, the TsmPort
 * messager that delivers them, and the class recorded as the calling side.
 */
namespace TsmRTE
{
	public class TsmInterfacePort : TsmBase
	{
		private int mPortId = -1;

		public int PortId
		{
			get
			{
				return mPortId;
			}
			set
			{
				mPortId = value;
			}
		}
		private TsmPort mMessager = null;

		public TsmPort Messager
		{
			get
			{
				return mMessager;
			}
			set
			{
				mMessager = value;
			}
		}
		private TsmClass mSource = null;

		public TsmClass Source
		{
			get
			{
				return mSource;
			}
			set
			{
				mSource = value;
			}
		}

		/// <summary>
		/// Forwards to the messager, so Messager must be set before this is called.
		/// </summary>
		public void SetProxyUser(TsmProxyUser oProxyUser)
		{
			mMessager.SetProxyUser(oProxyUser);
		}
	}
}
