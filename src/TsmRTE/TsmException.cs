using System;

namespace TsmRTE {
/// <summary>
/// Error of the runtime or of a generated model, such as an unknown port or transition index.
/// </summary>
public class TsmException: Exception
{
	public TsmException(string sMessage) : base(sMessage) {
	}
} // class TsmException
} // namespace
