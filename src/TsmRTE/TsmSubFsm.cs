namespace TsmRTE {
/// <summary>
/// Sub-machine state: a state whose regions form a machine of their own; names of its children
/// are shown in braces, and a TACTRANSITION names it.
/// </summary>
public class TsmSubFsm: TsmCompound
{
} // class TsmSubFsm

/// <summary>
/// User of a proxy, handed through a port's messager to the class the port leads to.
/// </summary>
public class TsmProxyUser
{
} // class TsmProxyUser
} // namespace
