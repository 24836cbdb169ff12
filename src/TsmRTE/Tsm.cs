using System;
using System.IO;
using System.Reflection;

namespace TsmRTE {
/// <summary>
/// Log and sequence output. The log goes to the console (-C+, the default) and to NAME.log (-L+);
/// the sequence lines go to NAME.seq (-S+). NAME is the program's name and both files are written
/// in the current directory. Level 0 logs nothing, 1 (the default) the summary and errors, 2 each
/// state reached, 3 each call and native.
/// </summary>
public static class Tsm
{
	static int miLogLevel = 1;
	static bool mbLogConsole = true;
	static StreamWriter moLogFile = null;
	static StreamWriter moSeqFile = null;
	static int miSeqClass = 0;
	static readonly object moLock = new object();

	public static void SetLogLevel(int iLevel) {
		miLogLevel = iLevel;
	}
	public static void SetLogConsole(bool bOn) {
		mbLogConsole = bOn;
	}
	public static void SetLogFile(bool bOn) {
		moLogFile = Open(moLogFile, bOn, ".log");
	}
	/// <summary>
	/// A new sequence file numbers its classes from 1.
	/// </summary>
	public static void SetSeqFile(bool bOn) {
		moSeqFile = Open(moSeqFile, bOn, ".seq");
		miSeqClass = 0;
	}

	static StreamWriter Open(StreamWriter oFile, bool bOn, string sExtension) {
		lock (moLock) {
			if (null != oFile) oFile.Dispose();
			if (!bOn) return null;
			Assembly oProgram = Assembly.GetEntryAssembly();
			string sName = (null == oProgram) ? "Tsm" : oProgram.GetName().Name;
			StreamWriter oNew = new StreamWriter(sName + sExtension);
			oNew.AutoFlush = true;
			return oNew;
		}
	} // Open

	public static void Log(string sText) {
		Log(1, sText);
	}
	public static void Log(int iLevel, string sText) {
		if (iLevel > miLogLevel) return;
		lock (moLock) {
			if (mbLogConsole) Console.WriteLine(sText);
			if (null != moLogFile) moLogFile.WriteLine(sText);
		}
	} // Log

	public static void Seq(string sLine) {
		lock (moLock) {
			if (null != moSeqFile) moSeqFile.WriteLine(sLine);
		}
	} // Seq

	/// <summary>
	/// Numbers a class for the sequence file, where calls and natives name it by this number.
	/// </summary>
	public static int SeqClass(string sName) {
		int iId;
		lock (moLock) iId = ++miSeqClass;
		Seq("Class," + iId + "," + sName);
		return iId;
	} // SeqClass
} // class Tsm
} // namespace
