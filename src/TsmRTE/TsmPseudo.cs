namespace TsmRTE {
/// <summary>
/// Marker type for initial and choice states; it adds no behaviour.
/// </summary>
public class TsmPseudo: TsmState
{
} // class TsmPseudo
} // namespace
