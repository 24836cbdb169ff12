using System;
using TsmRTE;

namespace Twins // startup
{
public class Twins
{
	/// <summary>
	/// Switches look like -l=N, -C+, -L-, -S+; other args, unknown letters and a non-numeric
	/// level are ignored.
	/// </summary>
	static void ArgsHandle(string [] args)
	{
		for(int i = 0; i < args.Length; i++)
		{
			char [] arg = args[i].ToCharArray();
			if (arg.Length < 2 || arg[0] != '-') continue;
			switch (arg[1])
			{
				case 'l':
					if (arg.Length >= 4 && arg[2] == '=')
					{
						if (int.TryParse(args[i].Substring(3), out int iLevel))
							Tsm.SetLogLevel(iLevel);
					}
					break;
				case 'C':
					if (arg.Length >=3)
						Tsm.SetLogConsole(arg[2] == '+');
					break;
				case 'L':
					if (arg.Length >= 3)
						Tsm.SetLogFile(arg[2] == '+');
					break;
				case 'S':
					if (arg.Length >= 3)
						Tsm.SetSeqFile(arg[2] == '+');
					break;		
			} // switch
		} // for
	} // ArgsHandle

		

	static void Main(string[] args)  //Main method is entry point of the application
	{
		ArgsHandle(args);
		
		// Exceptions are logged instead of escaping, so the process exits normally after a
		// failure.
		try
		{
			TsmSystem oSystem = new TsmSystem(null);
			oSystem.Activate();
			oSystem.Execute();
			oSystem.Deactivate();
		}
		catch (Exception x)
		{
			Tsm.Log("*** TsmSystem Exception ***");
			Tsm.Log(x.Message);
			Tsm.Log(x.StackTrace);
		} // try/catch
	} // Main

} // class
} // namespace
